/*
 * Hides a set of roof panels while the observer player is inside this trigger and shows them again
 * when it leaves. RegisterRoofPanels builds the panel array by overlapping each child box collider
 * with the Roof layer. It must run before any trigger event, since Show and Hide walk that array.
 * Only colliders that ColliderDictionaryManager maps to NetworkedPlayer.observerPlayer are
 * counted.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class RoofTrigger : MonoBehaviour
{
    /// <summary>
    /// Number of observer colliders currently inside; several colliders of that player keep the
    /// roof hidden until the last one exits.
    /// </summary>
    public int contacts;
    private GameObject[] roofPanels;
    private NetworkedPlayer contactPlayer;

    void Start()
    {
        Destroy(gameObject);
    }
    
    public void OnTriggerEnter(Collider other) {
        if(ColliderDictionaryManager.Instance.TryGet<NetworkedPlayer>(other, out contactPlayer)
        && contactPlayer != null
        && contactPlayer == NetworkedPlayer.observerPlayer) {
            contacts++;
        }

        // Checked after every entry, so the roof hides on the first observer contact.
        if (contacts == 1) {
            Hide();
        }
    }
    
    public void OnTriggerExit(Collider other) {
        if(ColliderDictionaryManager.Instance.TryGet<NetworkedPlayer>(other, out contactPlayer)
        && contactPlayer != null
        && contactPlayer == NetworkedPlayer.observerPlayer) {
            contacts--;
        }
        
        // Clamped at zero so that extra exits cannot drive the count negative, and the panels show
        // again.
        if(contacts <= 0) {
            contacts = 0;
            Show();
        }
    }

    private void Show(){
        for (int i = 0; i < roofPanels.Length; i++) {
            roofPanels[i].gameObject.SetActive(true);
        }
    }
    private void Hide() {
        for (int i = 0; i < roofPanels.Length; i++) {
            roofPanels[i].gameObject.SetActive(false);
        }
    }

    public void RegisterRoofPanels()
    {
        Util.LogFormat("Registering roof panels");
        List<GameObject> roofObjects = new List<GameObject>();
        BoxCollider[] childColliders = GetComponentsInChildren<BoxCollider>();
        foreach(BoxCollider collider in childColliders)
        {
            // Each child box is tested at its centre in world space with half its size as extents
            // and this object's rotation, against the Roof layer only, including trigger
            // colliders.
            Collider[] roofColliders = Physics.OverlapBox(transform.TransformPoint(collider.center), collider.size / 2, transform.rotation, (1 << LayerMask.NameToLayer("Roof")), QueryTriggerInteraction.Collide);
            foreach(Collider c in roofColliders)
            {
                // A panel overlapping several child boxes is added only once.
                if(!roofObjects.Contains(c.gameObject))
                {
                    roofObjects.Add(c.gameObject);
                    Util.LogFormat("Adding {0}", c.gameObject.name);
                }
            }
        }
        Util.LogFormat("Found {0} roof panels", roofObjects.Count);
        roofPanels = roofObjects.ToArray();
    }
}
