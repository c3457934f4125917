/*
 * Rebuilds a child list from the given clients: it destroys old entries, clones the prototype once
 * per client, and then places the searching placeholder last.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class ArPlayerList : MonoBehaviour {
    public ArPlayerEntry entry_proto;
    public ArPlayerEntry searchingEntry;

    public void Repopulate(List<ArClient> arClients) {
        foreach (ArPlayerEntry entry in GetComponentsInChildren<ArPlayerEntry>(true)) {
            // The prototype and placeholder are children too, so they are skipped to keep them for
            // later calls.
            if (entry == entry_proto || entry == searchingEntry)
                continue;
            Destroy(entry.gameObject);
        }
        foreach (ArClient arClient in arClients) {
            ArPlayerEntry instantiated = Instantiate(entry_proto.gameObject, transform).GetComponent<ArPlayerEntry>();
            instantiated.gameObject.SetActive(true);
            instantiated.Populate(arClient);
        }
        if (searchingEntry != null) {
            // A count of 0 or 1 shows the placeholder; a count of 2 hides it.
            searchingEntry.gameObject.SetActive(arClients.Count <= 1);
            // Clones are appended last, so this moves the placeholder back below them.
            searchingEntry.transform.SetAsLastSibling();
        }
    }
}
