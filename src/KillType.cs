/// <summary>
/// How a player died (sent as an int with ReportKill). KILL is a kill by another player; the
/// others have no player victim name to show.
/// </summary>
public enum KillType
{
    KILL,
    ZONE,
    ZONE_BALL,
    DRONE
}
