/*
 * Handles ammo, health and gear pickups for a networked player, and compares pickups and players
 * for sorting. TryGetAmmo runs on the owning client and only checks whether a pickup can be taken
 * before calling DoPickup with this player's view id. The GiveAmmo and GiveHealthPickup RPCs are
 * where counts actually rise: they clamp to capacity, refresh the UI, and record the pickup's view
 * id in per-type id lists. IsPickupWorthwhile weighs a pickup against the equipped descriptors,
 * current counts and a desperation value, recursing into crate contents. The comparison methods
 * order players, or order pickups and dinosaurs by squared distance from this player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class NetworkedPlayer : Photon.PunBehaviour {
	/// <summary>
	/// Resets the shared static state, including the view-to-player and radius dictionaries, once
	/// per type before any instance uses them.
	/// </summary>
	static NetworkedPlayer() {
		leaderPhotonPlayer = null;
		leaderAiPhotonViewId = -2;
		staticHeadId = string.Empty;
		myTeam = -1;
		photonViewDictionary = new Dictionary<PhotonView, NetworkedPlayer>();
		radii = new Dictionary<NetworkedPlayer, float>();
	}

	/// <summary>
	/// Counts are not changed here. Ammo is accepted only while the matching weapon slot holds a
	/// descriptor and the count is below capacity plus bonus capacity. Denial feedback is shown
	/// only when AiPhotonViewId() is negative.
	/// </summary>
	public void TryGetAmmo(AmmoPickup ammoPickup) {
		if (!photonView.isMine)
			return;
		if (ammoPickup == null || ammoPickup.IsHidden())
			return;
		if (IsOnDino())
			return;

		switch (ammoPickup.ammoType) {
			case Weapon.Type.LIGHT:
				if (lightDescriptor != null) {
					// Strict less-than: with capacity 60 and bonus 30, a pickup is taken at 89
					// rounds but denied at 90.
					if (lightAmmo < smgCapacity + (smgBonusCapacity )) {
						ammoPickup.DoPickup(photonView.viewID);
					}
					else if (AiPhotonViewId() < 0) {
						UIManager.Instance().DidDenyAmmo(Weapon.Type.LIGHT);
					}
				}
				else if (AiPhotonViewId() < 0) {
					UIManager.Instance().DidDenyAmmoNoWeapon(Weapon.Type.LIGHT);
				}
				break;
			case Weapon.Type.MEDIUM:
				if (mediumDescriptor != null) {
					if (mediumAmmo < shotgunCapacity + (shotgunBonusCapacity)) {
						ammoPickup.DoPickup(photonView.viewID);
					}
					else if (AiPhotonViewId() < 0) {
						UIManager.Instance().DidDenyAmmo(Weapon.Type.MEDIUM);
					}
				}
				else if (AiPhotonViewId() < 0) {
					UIManager.Instance().DidDenyAmmoNoWeapon(Weapon.Type.MEDIUM);
				}
				break;
			case Weapon.Type.HEAVY:
				if (heavyDescriptor != null) {
					if (heavyAmmo < rifleCapacity + (rifleBonusCapacity)) {
						ammoPickup.DoPickup(photonView.viewID);
					}
					else if (AiPhotonViewId() < 0) {
						UIManager.Instance().DidDenyAmmo(Weapon.Type.HEAVY);
					}
				}
				else if (AiPhotonViewId() < 0) {
					UIManager.Instance().DidDenyAmmoNoWeapon(Weapon.Type.HEAVY);
				}
				break;
		}
	}

	[PunRPC]
	protected void GiveAmmo(int ammoType, int ammoAmount, Vector3 position, int pickupViewId) {
		if (!photonView.isMine)
			return;
		switch ((Weapon.Type)ammoType) {
			case Weapon.Type.LIGHT:
				int oldLightAmmo = lightAmmo;
				// Adds the full amount, then clamps to capacity plus bonus. ammoAmount is then
				// rewritten to the amount actually gained. For example, 80 rounds plus 25 with a
				// limit of 90 clamps to 90, and the indicator shows 10. When already full, the
				// gain is 0, so no indicator or DidGetAmmo follows.
				lightAmmo += ammoAmount;
				if (lightAmmo > smgCapacity + (smgBonusCapacity)) {
					lightAmmo = smgCapacity + (smgBonusCapacity);
				}
				ammoAmount = lightAmmo - oldLightAmmo;
				// The consumable object on the held weapon is shown again only when that weapon
				// uses this ammo type and the count is above zero.
				if (lightAmmo > 0 && weapon != null && weapon.type == Weapon.Type.LIGHT) {
					ShowConsumableWeapon();
				}
				if (AiPhotonViewId() < 0) {
					UIManager.Instance().UpdateAmmo(Weapon.Type.LIGHT, lightAmmo, smgCapacity, smgBonusCapacity);
					if (ammoAmount > 0) {
						PrefabFactory.Instance.CreatePickupUI(AmmoPickupUI.IndicatorType.SMG, ammoAmount, position);
						UIManager.Instance().DidGetAmmo(Weapon.Type.LIGHT);
					}
				}
				// Negative ids are not recorded, and an id already in the list is not added again.
				if (pickupViewId >= 0 && !smgAmmoPickupIds.Contains(pickupViewId))
					smgAmmoPickupIds.Add(pickupViewId);
				break;
			case Weapon.Type.MEDIUM:
				int oldMediumAmmo = mediumAmmo;
				mediumAmmo += ammoAmount;
				if (mediumAmmo > shotgunCapacity + (shotgunBonusCapacity)) {
					mediumAmmo = shotgunCapacity + (shotgunBonusCapacity);
				}
				ammoAmount = mediumAmmo - oldMediumAmmo;
				if (mediumAmmo > 0 && weapon != null && weapon.type == Weapon.Type.MEDIUM) {
					ShowConsumableWeapon();
				}
				if (AiPhotonViewId() < 0) {
					UIManager.Instance().UpdateAmmo(Weapon.Type.MEDIUM, mediumAmmo, shotgunCapacity, shotgunBonusCapacity);
					if (ammoAmount > 0) {
						PrefabFactory.Instance.CreatePickupUI(AmmoPickupUI.IndicatorType.SHOTGUN, ammoAmount, position);
						UIManager.Instance().DidGetAmmo(Weapon.Type.MEDIUM);
					}
				}
				if (pickupViewId >= 0 && !shotgunAmmoPickupIds.Contains(pickupViewId))
					shotgunAmmoPickupIds.Add(pickupViewId);
				break;
			case Weapon.Type.HEAVY:
				int oldHeavyAmmo = heavyAmmo;
				heavyAmmo += ammoAmount;
				if (heavyAmmo > rifleCapacity + (rifleBonusCapacity)) {
					heavyAmmo = rifleCapacity + (rifleBonusCapacity);
				}
				ammoAmount = heavyAmmo - oldHeavyAmmo;
				if (heavyAmmo > 0 && weapon != null && weapon.type == Weapon.Type.HEAVY) {
					ShowConsumableWeapon();
				}
				if (AiPhotonViewId() < 0) {
					UIManager.Instance().UpdateAmmo(Weapon.Type.HEAVY, heavyAmmo, rifleCapacity, rifleBonusCapacity);
					if (ammoAmount > 0) {
						PrefabFactory.Instance.CreatePickupUI(AmmoPickupUI.IndicatorType.RIFLE, ammoAmount, position);
						UIManager.Instance().DidGetAmmo(Weapon.Type.HEAVY);
					}
				}
				if (pickupViewId >= 0 && !rifleAmmoPickupIds.Contains(pickupViewId))
					rifleAmmoPickupIds.Add(pickupViewId);
				break;
		}
	}

	[PunRPC]
	protected void GiveHealthPickup(int pickupViewId) {
		// A full inventory ignores the pickup entirely. Because packs rise by one only while below
		// capacity, the count never exceeds healthPackCapacity. The pickup id is recorded without
		// the non-negative check used for ammo.
		if (photonView.isMine && healthPacks < healthPackCapacity) {
			healthPacks++;

			if (AiPhotonViewId() < 0) {
				UIManager.Instance().UpdateHealthPacks(healthPacks, healthPackCapacity);
				UIManager.Instance().DidChangeHealthPickups(healthPacks);

				MissionsManager.Instance().EquippedItem(MissionGoal.EQUIP_HEALTH, Rarity.COMMON, pickupViewId);
			}

			if (!healthPickupIds.Contains(pickupViewId))
				healthPickupIds.Add(pickupViewId);
		}
	}

	[PunRPC]
	protected void GiveGrenadePickup(int pickupViewId) {
	}

	/// <summary>
	/// Fixed order: head, body, legs, feet. Slots with nothing equipped appear as null entries.
	/// </summary>
	public Clothing.ClothingComboDescriptor[] ClothingDescriptors() {
		return new Clothing.ClothingComboDescriptor[] {
		    headDescriptor,
		    bodyDescriptor,
		    legsDescriptor,
		    feetDescriptor
		};
	}

	/// <summary>
	/// Fixed order: melee, light, medium, heavy. Empty slots are null.
	/// </summary>
	public Weapon.WeaponDescriptor[] GunDescriptors() {
		return new Weapon.WeaponDescriptor[] {
		    meleeDescriptor,
		    lightDescriptor,
		    mediumDescriptor,
		    heavyDescriptor
		};
	}

	public bool HasHealthPackSpace() {
		return healthPacks < healthPackCapacity;
	}

	/// <summary>
	/// A higher desperation makes the player accept more pickups. A dinosaur is always worthwhile,
	/// and a null pickup never is.
	/// </summary>
	public bool IsPickupWorthwhile(IWorldPickup iPickup, float desperation) {
		if (iPickup == null)
			return false;
		// Always target dinosaurs.
		if (iPickup.GetWorldDinosaur() != null)
			return true;

		WorldPickup pickup = iPickup.GetWorldPickup();

		if (pickup == null)
			return false;
		else if (pickup is WeaponPickup) {
			WeaponPickup weaponPickup = (WeaponPickup)pickup;
			// Rarity.COUNT marks "nothing equipped in this slot". It stays COUNT if the slot is
			// empty or the type matches no case, and then any pickup of that kind is wanted.
			Rarity equippedRarity = Rarity.COUNT;

			if (weaponPickup.gunDescriptor == null)
				return false;
			else {
				switch (weaponPickup.gunDescriptor.type) {
					case Weapon.Type.MELEE:
						if (meleeDescriptor != null)
							equippedRarity = meleeDescriptor.rarity;
						break;
					case Weapon.Type.LIGHT:
						if (lightDescriptor != null)
							equippedRarity = lightDescriptor.rarity;
						break;
					case Weapon.Type.MEDIUM:
						if (mediumDescriptor != null)
							equippedRarity = mediumDescriptor.rarity;
						break;
					case Weapon.Type.HEAVY:
						if (heavyDescriptor != null)
							equippedRarity = heavyDescriptor.rarity;
						break;
				}

				if (equippedRarity == Rarity.COUNT)
					return true;

				// Above 0.7, any rarer weapon is wanted. Above footstepDivisor, it must be at
				// least two rarity steps higher than the equipped one, because the test is rarity
				// > equipped + 1. Otherwise, nothing replaces equipped gear.
				if (desperation > 0.7f)
					return weaponPickup.gunDescriptor.rarity > equippedRarity;
				else if (desperation > footstepDivisor)
					return weaponPickup.gunDescriptor.rarity > equippedRarity + 1;
				else
					return false;
			}
		}
		else if (pickup is ClothingPickup) {
			ClothingPickup clothingPickup = (ClothingPickup)pickup;
			Rarity equippedRarity = Rarity.COUNT;

			if (clothingPickup.descriptor == null)
				return false;
			else {
				switch (clothingPickup.descriptor.type) {
					case Clothing.Type.HEAD_ARMOR:
						if (headDescriptor != null)
							equippedRarity = headDescriptor.rarity;
						break;
					case Clothing.Type.BODY_ARMOR:
						if (bodyDescriptor != null)
							equippedRarity = bodyDescriptor.rarity;
						break;
					case Clothing.Type.LEG_ARMOR:
						if (legsDescriptor != null)
							equippedRarity = legsDescriptor.rarity;
						break;
					case Clothing.Type.SHOES:
						if (feetDescriptor != null)
							equippedRarity = feetDescriptor.rarity;
						break;
				}

				if (equippedRarity == Rarity.COUNT)
					return true;

				if (desperation > 0.7f)
					return clothingPickup.descriptor.rarity > equippedRarity;
				else if (desperation > footstepDivisor)
					return clothingPickup.descriptor.rarity > equippedRarity + 1;
				else
					return false;
			}
		}
		else if (pickup is AmmoPickup) {
			// Only the ammo count against capacity plus bonus is checked here, not whether a
			// matching weapon is held. An ammo type matching no case falls through to false.
			switch (((AmmoPickup)pickup).ammoType) {
				case Weapon.Type.LIGHT:
					return lightAmmo < (smgCapacity + (smgBonusCapacity ));
				case Weapon.Type.MEDIUM:
					return mediumAmmo < (shotgunCapacity + (shotgunBonusCapacity));
				case Weapon.Type.HEAVY:
					return heavyAmmo < (rifleCapacity + (rifleBonusCapacity));
			}
		}
		else if (pickup is HealthPickup) {
			// The wanted count scales with desperation. With capacity 3 and desperation 0.4,
			// RoundToInt(1.2) is 1, so a pack is wanted only when none are held. At desperation 1,
			// packs are wanted up to full capacity.
			return healthPacks < Mathf.RoundToInt(desperation * healthPackCapacity);
		}
		else if (pickup is GrenadePickup) {
			return grenades < Mathf.RoundToInt(desperation * grenadeCapacity);
		}
		else if (pickup is CratePickup) {
			CratePickup cratePickup = (CratePickup)pickup;

			// A crate is worthwhile if any of its contents is, checked recursively. An empty crate
			// returns false.
			foreach (WorldPickup contentPickup in cratePickup.contents) {
				if (IsPickupWorthwhile(contentPickup, desperation))
					return true;
			}
		}
		return false;
	}

	public void HideConsumableWeapon() {
		if (weapon != null) {
			weapon.ShowConsumableObject(false);
		}
	}

	public void ShowConsumableWeapon() {
		if (weapon != null) {
			weapon.ShowConsumableObject(true);
		}
	}

	[Serializable]
	public partial class PlayerSetupInfo {
		/// <summary>
		/// PlayerSetupInfo is serializable, so these fields can be stored or sent as a unit.
		/// </summary>
		public int emoteType;
		public int emblemId;
		public string headId;
		public string name;

		/// <summary>
		/// Sets emoteType and emblemId to -1. headId and name remain null until assigned.
		/// </summary>
		public PlayerSetupInfo() {
			emoteType = -1;
			emblemId = -1;
		}
	}

	public class LastingEffect {
	}

	public bool MovementLocked() {
		// The global freeze locks movement regardless of this player's own state.
		if (ArMatchManager.freeze)
			return true;
		return (_mounting || _lunging || _emoting);
	}

	public void ShowTeammateMarker() {
		// Fires the animator trigger "HitTeam" on the teammate marker.
		teammateMarkerAnimator.SetTrigger("HitTeam");
	}

	public int Trophies() {
		return trophies;
	}

	public int Level() {
		return level;
	}

	/// <summary>
	/// Usable as a Comparison for sorting. Players without a PhotonView come first, ordered by
	/// Unity instance id. Among players with views, non-AIPlayer instances come before AIPlayer
	/// ones, and ties are broken by ascending viewID.
	/// </summary>
	private static int ComparePlayers(NetworkedPlayer p1, NetworkedPlayer p2) {
		bool hasView1 = p1.photonView != null;
		bool hasView2 = p2.photonView != null;

		if (!hasView1 && hasView2)
			return -1;
		if (hasView1 && !hasView2)
			return 1;
		if (!hasView1 && !hasView2)
			return p1.GetInstanceID().CompareTo(p2.GetInstanceID());

		bool isAi1 = p1 is AIPlayer;
		bool isAi2 = p2 is AIPlayer;

		if (!isAi1 && isAi2)
			return -1;
		if (isAi1 && !isAi2)
			return 1;
		return p1.photonView.viewID.CompareTo(p2.photonView.viewID);
	}

	private int CompareDinosaurDistance(WorldDinosaur d1, WorldDinosaur d2) {
		// Uses squared distance to avoid a square root. The ordering is the same as with true
		// distance because squaring is monotonic for non-negative lengths.
		float distance1 = (d1.transform.position - transform.position).sqrMagnitude;
		float distance2 = (d2.transform.position - transform.position).sqrMagnitude;
		return distance1.CompareTo(distance2);
	}

	/// <summary>
	/// Same nearest-first ordering as CompareDinosaurDistance.
	/// </summary>
	private int CompareDinosaurDistanceAlt(WorldDinosaur d1, WorldDinosaur d2) {
		float distance1 = (d1.transform.position - transform.position).sqrMagnitude;
		float distance2 = (d2.transform.position - transform.position).sqrMagnitude;
		return distance1.CompareTo(distance2);
	}

	/// <summary>
	/// Orders clothing pickups nearest-first from this player by squared distance.
	/// </summary>
	private int CompareClothingDistance(ClothingPickup p1, ClothingPickup p2) {
		float distance1 = (p1.transform.position - transform.position).sqrMagnitude;
		float distance2 = (p2.transform.position - transform.position).sqrMagnitude;
		return distance1.CompareTo(distance2);
	}

	/// <summary>
	/// Same ordering as CompareClothingDistance.
	/// </summary>
	private int CompareClothingDistanceAlt(ClothingPickup p1, ClothingPickup p2) {
		float distance1 = (p1.transform.position - transform.position).sqrMagnitude;
		float distance2 = (p2.transform.position - transform.position).sqrMagnitude;
		return distance1.CompareTo(distance2);
	}

	/// <summary>
	/// Orders weapon pickups nearest-first from this player by squared distance.
	/// </summary>
	private int CompareWeaponDistance(WeaponPickup p1, WeaponPickup p2) {
		float distance1 = (p1.transform.position - transform.position).sqrMagnitude;
		float distance2 = (p2.transform.position - transform.position).sqrMagnitude;
		return distance1.CompareTo(distance2);
	}

	/// <summary>
	/// Same ordering as CompareWeaponDistance.
	/// </summary>
	private int CompareWeaponDistanceAlt(WeaponPickup p1, WeaponPickup p2) {
		float distance1 = (p1.transform.position - transform.position).sqrMagnitude;
		float distance2 = (p2.transform.position - transform.position).sqrMagnitude;
		return distance1.CompareTo(distance2);
	}

	/// <summary>
	/// Orders health pickups nearest-first from this player by squared distance.
	/// </summary>
	private int CompareHealthDistance(HealthPickup p1, HealthPickup p2) {
		float distance1 = (p1.transform.position - transform.position).sqrMagnitude;
		float distance2 = (p2.transform.position - transform.position).sqrMagnitude;
		return distance1.CompareTo(distance2);
	}

	/// <summary>
	/// Same ordering as CompareHealthDistance.
	/// </summary>
	private int CompareHealthDistanceAlt(HealthPickup p1, HealthPickup p2) {
		float distance1 = (p1.transform.position - transform.position).sqrMagnitude;
		float distance2 = (p2.transform.position - transform.position).sqrMagnitude;
		return distance1.CompareTo(distance2);
	}
}
