/// <summary>
/// A modifier on an achievement statistic: the character, weapon or dino involved. NONE is the
/// default for unmodified statistics.
/// </summary>
public enum E_ACH_MOD
{
    NONE,
    KILLED_DINO,
    CHARACTER_PLAGUE,
    CHARACTER_KOMAN,
    CHARACTER_VIC,
    CHARACTER_MAVERICK,
    CHARACTER_ROBOT,
    WEAPON_UNARMED,
    WEAPON_REVOLVER,
    WEAPON_ACID_GUN,
    WEAPON_FLAIL,
    WEAPON_SNIPER,
    WEAPON_MINIGUN,
    DINO_RAP,
    DINO_TRI,
    DINO_REX
}
