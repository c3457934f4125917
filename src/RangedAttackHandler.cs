using UnityEngine;

/// <summary>
/// An arena dinosaur that a player mounts through NetworkedPlayer.MountingDino. It is a world
/// dinosaur in every respect the rider uses (its basePrefab, currentHealth and MatchAnimations), so
/// the rider can also hold it as its current dinosaur.
/// </summary>
public partial class RangedAttackHandler : WorldDinosaur
{
}
