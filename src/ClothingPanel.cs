/*
 * Builds a scrolling grid of clothing entries, one for each item in the prefab factory's clothing
 * list, and spreads their creation over several frames in a job started when the panel is enabled.
 * It tears the entries down again when the panel is disabled. The populated flag is set only when
 * the job finishes, so OnEnable restarts population until then, and Depopulate acts only after
 * that point. Entries call back into ScrollToIndex when they are selected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Clothing;

public partial class ClothingPanel : MonoBehaviour {
    private Job populateJob;
    private bool populated;
    public Transform entryParent;
    public ClothingPanelEntry entryProto;
    public ScrollRect scrollRect;
    public Transform removeButton;
    private int totalIndices;


    private void Awake() {
        entryProto.gameObject.SetActive( false );
    }

    public void OnEnable() {
        if(!populated) {
            if(populateJob != null) {
                populateJob.Kill();
            }
            // Any earlier unfinished job is killed first, so two jobs never add entries at the
            // same time.
            populateJob = new Job( Populate(), true );
        }
    }

    public void OnDisable() {
        Depopulate();
    }

    // One entry a clothing item of the prefab factory, as CharacterPanel.Populate does for heads.
    IEnumerator Populate() {
        var entries = PrefabFactory.Instance.clothingEntries;
        totalIndices = entries.Length;

        for(int i = 0; i < entries.Length; i++) {
            var entry = Instantiate( entryProto, entryParent );
            entry.gameObject.SetActive( true );
            entry.Populate( entries[i].id, i );
            // Yields after entries 0, 2, 4 and so on, so about two entries are created per frame.
            if(i % 2 == 0) yield return null;
        }

        yield return null;

        ScrollToIndex( 0 );

        populated = true;
    }

    public void ScrollToIndex(int index) {
        // Rows hold three entries. With 30 items (10 rows), index 14 becomes 15, giving row 5,
        // InverseLerp(1, 8, 5) ≈ 0.571 and a position of about 0.9 − 0.8 × 0.571 ≈ 0.443. Index 0
        // gives row 0 and the top (1), and index 29 gives row 10 and the bottom (0).
        index = index + 1;
        int row = index/3;
        int totalRows = Mathf.CeilToInt( totalIndices/3f );

        if( row <= 0 ) {
            scrollRect.verticalNormalizedPosition = 1;
        } else if( row >= totalIndices/3 ) {
            scrollRect.verticalNormalizedPosition = 0;
        } else {
            scrollRect.verticalNormalizedPosition = Mathf.Lerp( 1f-(1f/totalRows),(1f/totalRows), Mathf.InverseLerp( 1, totalRows-2, row ) );
        }

        scrollRect.velocity = Vector2.zero;
    }


    public void Depopulate() {
        if(populated){
            if(populateJob != null) {
                populateJob.Kill();
            }
            populateJob = null;

            foreach(Transform child in entryParent) {
                // Keeps the hidden prototype and the remove button, which sit under the same
                // parent as the entries.
                if(child != entryProto.transform && child != entryParent && child != removeButton ) {
                    Destroy( child.gameObject );
                }
            }
            populated = false;
        }
        
    }

    public float HorizontalNormalizedPosition() {
        return scrollRect.horizontalNormalizedPosition;
    }
}
