/*
 * Fills a horizontal scroll list with one entry per head from the prefab factory when the panel is
 * enabled, and clears it when disabled. Population runs as a coroutine inside a Job. While it
 * runs, a loading cover and progress bar are shown and the dismiss button is off. At the end the
 * list scrolls to the selected head. The populated flag stops re-enabling from rebuilding a
 * finished list.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public partial class CharacterPanel : MonoBehaviour
{
    private Job populateJob;
    private bool populated;
    private int totalIndices;
    public Transform entryParent;
    public CharacterPanelEntry entryProto;
    public ScrollRect scrollRect;
    public GameObject loadingCover;
    public Image loadingBar;
    public Button dismissButton;

    void Awake()
    {
        // The prototype stays inactive; each clone is activated on its own after instantiation.
        entryProto.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        if (!populated)
        {
            // Stops an unfinished earlier run so it does not keep adding entries alongside the new
            // one.
            if (populateJob != null) populateJob.Kill();
            populateJob = new Job(Populate(), true);
        }
    }

    private void OnDisable()
    {
        Depopulate();
    }

    IEnumerator Populate()
    {
        loadingCover.SetActive(true);
        loadingBar.fillAmount = 0f;
        dismissButton.enabled = false;

        var entries = PrefabFactory.Instance.headEntries;
        int selectedIndex = 0;

        // Set before the loop because entries call ScrollToIndex while it is still running.
        totalIndices = entries.Length;

        for (int i = 0; i < entries.Length; i++)
        {
            var entry = Instantiate(entryProto, entryParent);
            entry.gameObject.SetActive(true);

            entry.Populate(entries[i].id, i);
            if (string.Equals(Head.SelectedHeadId(), entries[i].id))
            {
                selectedIndex = i;
            }
            // Progress goes from 0 at the first entry to 1 at the last; with 5 entries, i = 2
            // gives 2 / 4 = 0.5.
            loadingBar.fillAmount = (float)i / (float)(entries.Length - 1);
            // Yields on even indices, so creation is spread over frames at about two entries each.
            if (i % 2 == 0) yield return null;
        }

        yield return null;

        ScrollToIndex(selectedIndex);

        yield return null;

        loadingCover.SetActive(false);

        dismissButton.enabled = true;

        populated = true;
    }

    public void ScrollToIndex(int index)
    {
        // The first two and last two indices pin to the ends; between them the position grows
        // linearly from index 2 to totalIndices - 3, e.g. 10 entries and index 5 give
        // InverseLerp(2, 7, 5) = 0.6.
        if (index <= 1)
        {
            scrollRect.horizontalNormalizedPosition = 0f;
        }
        else if (index >= totalIndices - 2)
        {
            scrollRect.horizontalNormalizedPosition = 1f;
        }
        else
        {
            scrollRect.horizontalNormalizedPosition = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(2, totalIndices - 3, index));
        }
        // Clears leftover scroll inertia so the list stays where it was set.
        scrollRect.velocity = Vector2.zero;
    }

    public void Depopulate()
    {
        // Only a finished population is cleared; otherwise this does nothing.
        if (populated)
        {
            if (populateJob != null) populateJob.Kill();
            populateJob = null;
            foreach (Transform t in entryParent)
            {
                if ((t != entryProto.transform) && (t != entryParent))
                {
                    Destroy(t.gameObject);
                }
            }
            populated = false;
        }
    }

    public float HorizontalNormalizedPosition()
    {
        return scrollRect.horizontalNormalizedPosition;
    }

}
