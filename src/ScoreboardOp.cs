/// <summary>
/// The operation of an UpdateMatchScoreboard RPC (sent as an int).
/// </summary>
public enum ScoreboardOp
{
    UpdateScores,
    Remove
}
