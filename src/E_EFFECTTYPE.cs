/// <summary>
/// The shot, projectile or impact effect of a weapon. The default value is the standard bullet
/// tracer (the only one that shows a muzzle flash).
/// </summary>
public enum E_EFFECTTYPE
{
    BULLET_STANDARD,
    BULLET_LONG,
    BULLET_SHORT,
    PROJECTILE_LASERSHORT,
    MELEE_IMP_BLUNT
}
