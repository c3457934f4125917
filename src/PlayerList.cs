/*
 * Manages match entry rows under this object. Purge destroys every MatchInfoEntry child except the
 * prototype row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PlayerList : MonoBehaviour
{
    public bool populateOnEnable;
    public MatchInfoEntry entryProto;

    private void OnEnable()
    {
        if(populateOnEnable)
        {
            List<ScoreboardEntry> scores = MatchManager.Instance().ScoresList();
        }
    }

    public void Purge()
    {
        // true includes inactive children, so hidden rows are removed too.
        MatchInfoEntry[] list = GetComponentsInChildren<MatchInfoEntry>(true);

        foreach(MatchInfoEntry mie in list)
        {
            if(mie != entryProto)
            {
                Destroy(mie.gameObject);
            }
        }
    }
}
