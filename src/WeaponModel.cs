using UnityEngine;

/// <summary>
/// The model of a gun held by a player: its attach points and the weapon it shows.
/// </summary>
public partial class WeaponModel : MonoBehaviour
{
    public Transform forwardFacingTransform;
    public Transform gunEmitTransform;
    public Transform magazineAttachTransform;

    private Weapon.WeaponDescriptor descriptor;
    private NetworkedPlayer shooter;

    public Transform GetForwardFacingTransform()
    {
        return forwardFacingTransform;
    }

    /// <summary>
    /// Where shots leave the barrel; the model itself when no emit point is set.
    /// </summary>
    public Transform GetGunEmitTransform()
    {
        return gunEmitTransform != null ? gunEmitTransform : transform;
    }

    /// <summary>
    /// Null when the model has no magazine attach point.
    /// </summary>
    public Transform GetMagazineAttachTransform()
    {
        return magazineAttachTransform;
    }

    public void SetDescriptor(Weapon.WeaponDescriptor descriptor)
    {
        this.descriptor = descriptor;
    }

    public void SetShooter(NetworkedPlayer shooter)
    {
        this.shooter = shooter;
    }
}
