/// <summary>
/// The statistic an achievement counts.
/// </summary>
public enum E_ACH_GOAL
{
    KILLS,
    WIN,
    NO_WEAPON_WIN,
    NO_ARMOR_WIN,
    OFFLINE_MATCHES,
    ONLINE_MATCHES,
    OFFLINE_WINS,
    ONLINE_WINS,
    RED_ZONE,
    LEAGUE,
    UNLOCK_CHARACTERS,
    UNLOCK_EMOTES,
    DIAMOND_MEM,
    SPEND_GEMS,
    FULL_GEAR_SCORE,
    USE_EMOTE
}
