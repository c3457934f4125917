using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The kill feed of the match screen: each reported death becomes a KillReport row under this
/// object, newest last. A row leaves after reportDuration seconds, and the oldest row leaves early
/// when more than maxReports are showing.
/// </summary>
public class DeathMessageQueue : MonoBehaviour
{
    public KillReport reportPrefab;
    public float reportDuration = 4f;
    public int maxReports = 4;

    private List<KillReport> reports = new List<KillReport>();

    /// <summary>
    /// A player killed by another player.
    /// </summary>
    public void Enqueue(string killerName, string killeeName)
    {
        Add(killerName, killeeName, KillType.KILL);
    }

    /// <summary>
    /// A player who died outside the play area; nobody killed them. KillReport labels the victim
    /// of a zone death "AI", so the player's name goes in the first slot.
    /// </summary>
    public void EnqueueBoundsDeath(string playerName)
    {
        Add(playerName, string.Empty, KillType.ZONE);
    }

    private void Add(string killerName, string killeeName, KillType killType)
    {
        if (reportPrefab == null)
        {
            return;
        }

        KillReport report = Instantiate(reportPrefab, transform);
        report.SetContents(killerName, killeeName, killType);
        reports.Add(report);

        while (reports.Count > maxReports)
        {
            Remove(reports[0]);
        }

        StartCoroutine(WaitThenRemove(report));
    }

    private IEnumerator WaitThenRemove(KillReport report)
    {
        yield return new WaitForSeconds(reportDuration);
        Remove(report);
    }

    private void Remove(KillReport report)
    {
        if (reports.Remove(report) && report != null)
        {
            Destroy(report.gameObject);
        }
    }
}
