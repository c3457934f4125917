/// <summary>
/// What a mission asks the player to do; saved as an int inside each stored mission.
/// </summary>
public enum MissionGoal
{
    KILLS,
    PISTOL_KILLS,
    SMG_KILLS,
    SHOTGUN_KILLS,
    RIFLE_KILLS,
    GRENADE_KILLS,
    HEALS,
    OPEN_LOOT,
    PLAY_TUTORIAL,
    COINS,
    XP,
    GEAR_SCORE,
    WIN_EASY,
    WIN_MEDIUM,
    WIN_HARD,
    WIN_PRO,
    WIN_ONLINE,
    EQUIP_HEALTH,
    EQUIP_GRENADE,
    EQUIP_RARE,
    EQUIP_PISTOL,
    EQUIP_SMG,
    EQUIP_SHOTGUN,
    EQUIP_RIFLE,
    EQUIP_HEAD,
    EQUIP_FACE,
    EQUIP_CHEST,
    EQUIP_LEGS,
    EQUIP_FEET,
    EQUIP_BACKPACK
}
