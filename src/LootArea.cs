/*
 * Spawns one random loot item around this area's position on each SpawnLoot call, and draws the
 * radius as editor gizmos. About one call in five first tries a dinosaur sized by the reach flags,
 * and if its spawn position is found nothing else spawns. Otherwise a weighted roll skewed by the
 * area's rarity picks the item rarity. The loot type then places clothing, a weapon with ammo
 * clips, or ammo or health on the human nav mesh within radius.
 */
using UnityEngine;
using UnityEngine.AI;

public partial class LootArea : MonoBehaviour
{
	public float radius;
	public bool reachesSmall;
	public bool reachesMedium;
	public bool reachesLarge;
	public Rarity rarity;

	public void SpawnLoot(LootType ofType)
	{
		// Unity's overloaded equality makes this true for a destroyed component, so a call on a
		// destroyed area does nothing.
		if (this == null) { return; }

		// The int overload excludes the max, so values 0 to 4 give a 1-in-5 chance.
		if (Random.Range(0, 5) == 0)
		{
			var dinoType = WorldDinosaur.GetDinosaurTypeForSpawn(reachesSmall, reachesMedium, reachesLarge);
			if (dinoType != E_DINO_TYPE.NONE)
			{
				var navGroup = E_NAV_GROUP.LARGE;
				if (dinoType == E_DINO_TYPE.RAPTOR) { navGroup = E_NAV_GROUP.SMALL; }
				else if (dinoType == E_DINO_TYPE.TRI) { navGroup = E_NAV_GROUP.MEDIUM; }
				NavMeshHit hit;
				// A successful sample returns even if Create gives null; a failed sample falls
				// through to ordinary loot.
				if (NavMeshHandler.SamplePosition(this.transform.position, out hit, float.PositiveInfinity, navGroup))
				{
					var newDino = WorldDinosaur.Create(dinoType);
					if (newDino != null)
					{
						newDino.Drop(hit.position + Vector3.up * 0.8f, Quaternion.Euler(Vector3.up * Random.Range(0.0f, 360.0f)), newDino.basePrefab.startingHealth, false);
					}
					return;
				}
			}
		}

		Rarity usedRarity;
		// Weights are in RARE, UNCOMMON, COMMON order. A RARE area weighs rare highest, an
		// UNCOMMON area weighs uncommon highest, and any other rarity weighs common highest.
		switch (rarity)
		{
			case Rarity.RARE:
				{
					usedRarity = Util.WeightedChoice(new float[] { 3.0f, 2.0f, 1.0f }, new Rarity[] { Rarity.RARE, Rarity.UNCOMMON, Rarity.COMMON });
				}
				break;
			case Rarity.UNCOMMON:
				{
					usedRarity = Util.WeightedChoice(new float[] { 0.5f, 3.0f, 1.0f }, new Rarity[] { Rarity.RARE, Rarity.UNCOMMON, Rarity.COMMON });
				}
				break;
			default:
				{
					usedRarity = Util.WeightedChoice(new float[] { 1.0f, 2.5f, 6.0f }, new Rarity[] { Rarity.RARE, Rarity.UNCOMMON, Rarity.COMMON });
				}
				break;
		}

		// Gives 0, 1 or 2 clips, with 1 weighted four times the others; it is rolled for every
		// loot type but used only for ammo drops.
		int clipCount = Util.WeightedChoice(new float[] { 1.0f, 4.0f, 1.0f }, new int[] { 0, 1, 2 });
		switch (ofType)
		{
			case LootType.CLOTHING:
				{
					NavMeshHit hit;
					// A random yaw turns forward, scaled by a distance from 0 to radius, and the
					// point is snapped to the human nav mesh with no distance limit.
					if (NavMeshHandler.SamplePosition(this.transform.position + Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0) * Vector3.forward * Random.Range(0, radius), out hit, float.PositiveInfinity, E_NAV_GROUP.HUMAN))
					{
						var newArmorPickup = ClothingPickup.CreateRandom(usedRarity, Clothing.Type.COUNT);
						if (newArmorPickup != null)
						{
							newArmorPickup.Drop(hit.position + Vector3.up * 0.5f, Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0), false);
						}
					}
				}
				break;
			case LootType.WEAPONS:
				{
					NavMeshHit hit;
					if (NavMeshHandler.SamplePosition(this.transform.position + Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0) * Vector3.forward * Random.Range(0, radius), out hit, float.PositiveInfinity, E_NAV_GROUP.HUMAN))
					{
						var newWeaponPickup = WeaponPickup.CreateRandom(usedRarity);
						if (newWeaponPickup != null)
						{
							newWeaponPickup.Drop(hit.position + Vector3.up * 0.5f, Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0), false);
							if (newWeaponPickup.GetGunType() != Weapon.Type.MELEE)
							{
								for (int i = 0; i < clipCount; i++)
								{
									// Each clip lands 0.7 to 1.5 units from the weapon in a random
									// direction.
									Vector3 pos = hit.position + Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0) * Vector3.forward * Random.Range(0.7f, 1.5f);
									AmmoPickup newAmmoPickup = AmmoPickup.Create(newWeaponPickup.GetGunType(), false);
									// A clip is dropped only when NavMesh.Raycast finds no edge
									// between the weapon spot and the clip spot.
									if (!NavMesh.Raycast(hit.position, pos, out hit, -1))
									{
										newAmmoPickup.Drop(pos + Vector3.up * 0.25f, Quaternion.Euler(Vector3.up * Random.Range(0.0f, 360.0f)), false);
									}
								}
							}
						}
					}
				}
				break;
			case LootType.CONSUMABLES:
				{
					NavMeshHit hit;
					if (NavMeshHandler.SamplePosition(this.transform.position + Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0) * Vector3.forward * Random.Range(0, radius), out hit, float.PositiveInfinity, E_NAV_GROUP.HUMAN))
					{
						// Chooses ammo (0) or health (1), weighted by the server-side drop rates.
						var spawnMode = Util.WeightedChoice(new float[] { ServerSideSettings.CurrentSettings().ammoDropRate, ServerSideSettings.CurrentSettings().healthDropRate }, new int[] { 0, 1 });
						switch (spawnMode)
						{
							case 0:
								{
									// Ammo type is weighted by the smg, shotgun and rifle drop
									// rates in LIGHT, MEDIUM, HEAVY order; a clipCount of 0 spawns
									// nothing.
									var type = Util.WeightedChoice(new float[] { ServerSideSettings.CurrentSettings().smgDropRate,
																				 ServerSideSettings.CurrentSettings().shotgunDropRate,
																				 ServerSideSettings.CurrentSettings().rifleDropRate },
																   new Weapon.Type[] { Weapon.Type.LIGHT, Weapon.Type.MEDIUM, Weapon.Type.HEAVY });
									for (int i = 0; i < clipCount; i++)
									{
										Vector3 pos = hit.position + Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0) * Vector3.forward * Random.Range(0.7f, 1.5f);
										AmmoPickup newAmmoPickup = AmmoPickup.Create(type, false);
										if (newAmmoPickup != null)
										{
											if (!NavMesh.Raycast(hit.position, pos, out hit, -1))
											{
												newAmmoPickup.Drop(pos + Vector3.up * 0.25f, Quaternion.Euler(Vector3.up * Random.Range(0.0f, 360.0f)), false);
											}
										}
									}
								}
								break;
							case 1:
								{
									var newHealthPickup = HealthPickup.Create();
									if (newHealthPickup != null)
									{
										newHealthPickup.Drop(hit.position + Vector3.up * 0.8f, Quaternion.Euler(Vector3.up * Random.Range(0.0f, 360.0f)), false);
									}
								}
								break;
						}
					}
				}
				break;
		}
	}

	void OnDrawGizmos()
	{
		// Draws the area 15 units above its position, colored by rarity; a rarity outside the
		// three cases keeps the previous Gizmos color.
		switch (rarity)
		{
			case Rarity.COMMON:
				Gizmos.color = new Color32(229, 229, 229, 255);
				break;
			case Rarity.UNCOMMON:
				Gizmos.color = new Color32(127, 127, 255, 255);
				break;
			case Rarity.RARE:
				Gizmos.color = new Color32(170, 140, 197, 255);
				break;
		}
		Gizmos.DrawSphere(transform.position + Vector3.up * 15.0f, radius);
	}

	void OnDrawGizmosSelected()
	{
		switch (rarity)
		{
			case Rarity.COMMON:
				Gizmos.color = new Color32(229, 229, 229, 255);
				break;
			case Rarity.UNCOMMON:
				Gizmos.color = new Color32(127, 127, 255, 255);
				break;
			case Rarity.RARE:
				Gizmos.color = new Color32(170, 140, 197, 255);
				break;
		}
		Gizmos.DrawSphere(transform.position + Vector3.up * 15.0f, radius);
		// When selected, adds three slightly smaller spheres at 95%, 90% and 85% of radius.
		Gizmos.DrawSphere(transform.position + Vector3.up * 15.0f, radius * 0.95f);
		Gizmos.DrawSphere(transform.position + Vector3.up * 15.0f, radius * 0.9f);
		Gizmos.DrawSphere(transform.position + Vector3.up * 15.0f, radius * 0.85f);
	}

	/// <summary>
	/// The kind of loot an area spawns.
	/// </summary>
	public enum LootType
	{
		WEAPONS,
		CLOTHING,
		CONSUMABLES
	}
}
