/// <summary>
/// Whether a mission's progress runs over all play (GLOBAL) or restarts each match (MATCH);
/// picked as Random.Range(0, 2).
/// </summary>
public enum MissionScope
{
    GLOBAL,
    MATCH
}
