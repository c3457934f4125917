/// <summary>
/// One row of the match scoreboard: a human player (aiPhotonViewId &lt; 0) or a bot (the bot's
/// view id, with the master client as player).
/// </summary>
public class ScoreboardEntry
{
    public PhotonPlayer player;
    public int aiPhotonViewId;
    public string name;
    public int team;
    public int kills;
    public int deaths;
    public int ping;
    public int performanceRating;
}
