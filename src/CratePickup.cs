using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Crate pickup.
/// </summary>
public partial class CratePickup : WorldPickup {
	/// <summary>
	/// Pickups held by this crate. AddPickup refuses duplicates, so replaying it to a joining
	/// player never adds an entry twice.
	/// </summary>
	public List<WorldPickup> contents;
	public bool lightAmmo;
	public bool mediumAmmo;
	public bool heavyAmmo;
	public int lightAmmoDrop = 15;

	public CratePickup () {
		contents = new List <WorldPickup> ();
	}

	/// <summary>
	/// Create this instance (static call to spawn the prefab in multiplayer, runs at editor setup for solo mode).
	/// </summary>
	public static CratePickup Create () {
		// Only the master client may spawn a scene object. Every other client gets null, so
		// callers must handle a null result.
		if (!PhotonNetwork.isMasterClient) {
			return null;
		}

		// The crate spawns 10 units below the ground and hidden. It only becomes visible once
		// something drops it at a real position.
		CratePickup crate = PhotonNetwork.InstantiateSceneObject ("Prefabs/CratePickup", Vector3.down * 10f, Quaternion.identity, 0, new object[0]).GetComponent <CratePickup>();
		if (crate != null) {
			crate.isHidden = true;
		}
		return crate;
	}

	/// <summary>
	/// Auto add this to the arena crate pickups when starting (we will be destroying our contents later).
	/// </summary>
	void Start () {
		// A crate has no descriptor to wait for, so it counts as set up as soon as it starts.
		isSetUp = true;
		Arena.Current ().RegisterCratePickup (this);
		foreach (MeshRenderer ren in GetComponentsInChildren <MeshRenderer> ()) {
			ren.sharedMaterial = PrefabFactory.Instance.ItemMaterial (ren.sharedMaterial);
		}

		DisableShadows ();
		MaximizeBoundsForAR ();
	}

	/// <summary>
	/// Represent our crate pickup contents with RPC calls for a newly joining player.
	/// </summary>
	/// <param name="newPlayer">New player.</param>
	public override void OnPhotonPlayerConnected (PhotonPlayer newPlayer) {
		// Only the owner replays the contents, and only to the new player, with one AddPickup RPC
		// per held pickup.
		if (photonView.isMine) {
			foreach (WorldPickup pickup in contents) {
				photonView.RPC ("AddPickup", newPlayer, pickup.photonView.viewID);
			}
		}
	}

	/// <summary>
	/// Sets the ammo for all client crate instances.
	/// </summary>
	/// <param name="light">If set to <c>true</c> light.</param>
	/// <param name="medium">If set to <c>true</c> medium.</param>
	/// <param name="heavy">If set to <c>true</c> heavy.</param>
	[PunRPC]
	protected void SetAmmo (bool light, bool medium, bool heavy) {
		lightAmmo = light;
		mediumAmmo = medium;
		heavyAmmo = heavy;
	}

	/// <summary>
	/// Respond to a player requesting ammo from this crate by handing them ammo of the requested type.
	/// </summary>
	/// <param name="recipientId">Recipient identifier.</param>
	/// <param name="ammoType">Ammo type.</param>
	[PunRPC]
	protected void RequestAmmo (int recipientId, Weapon.Type ammoType) {
		// Only the master hands out ammo. Each type is given at most once: after a grant, SetAmmo
		// broadcasts that flag as false, so later requests for the same type do nothing.
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		PhotonView view = PhotonView.Find (recipientId);
		if (view == null) {
			return;
		}

		// Light gives lightAmmoDrop (15 by default), medium gives 8 and heavy gives 5. Any other
		// type, such as MELEE, gives nothing.
		switch (ammoType) {
		case Weapon.Type.LIGHT:
			if (lightAmmo) {
				view.RPC ("GiveAmmo", PhotonTargets.All, (int) ammoType, lightAmmoDrop, transform.position, -1);
				photonView.RPC ("SetAmmo", PhotonTargets.All, false, mediumAmmo, heavyAmmo);
			}
			break;
		case Weapon.Type.MEDIUM:
			if (mediumAmmo) {
				view.RPC ("GiveAmmo", PhotonTargets.All, (int) ammoType, 8, transform.position, -1);
				photonView.RPC ("SetAmmo", PhotonTargets.All, lightAmmo, false, heavyAmmo);
			}
			break;
		case Weapon.Type.HEAVY:
			if (heavyAmmo) {
				view.RPC ("GiveAmmo", PhotonTargets.All, (int) ammoType, 5, transform.position, -1);
				photonView.RPC ("SetAmmo", PhotonTargets.All, lightAmmo, mediumAmmo, false);
			}
			break;
		}
	}

	/// <summary>
	/// Adds the pickup to the crate's contents and notify the picked-up object's crateId property that it is now
	/// contained in a crate.
	/// </summary>
	/// <param name="photonViewId">Picked-up object's Photon View Id property.</param>
	[PunRPC]
	public void AddPickup (int photonViewId) {
		PhotonView view = PhotonView.Find (photonViewId);
		if (view != null) {
			WorldPickup pickup = view.GetComponent <WorldPickup> ();
			// This check makes the RPC idempotent. The pickup's crateId is then pointed at this
			// crate so Uncrate can find it again.
			if (pickup != null && !contents.Contains (pickup)) {
				contents.Add (pickup);
				pickup.crateId = photonView.viewID;
			}
		}
	}

	/// <summary>
	/// Removes the pickup from crate contents.
	/// </summary>
	[PunRPC]
	public void RemovePickup (int photonViewId) {
		PhotonView view = PhotonView.Find (photonViewId);
		if (view != null) {
			WorldPickup pickup = view.GetComponent <WorldPickup> ();
			if (pickup != null && contents.Contains (pickup)) {
				// Deregister from the local player before removal, so no comparison entry outlives
				// membership in the crate.
				pickup.DeregisterWithPlayer (NetworkedPlayer.myPlayer);
				contents.Remove (pickup);
			}
		}
	}

	/// <summary>
	/// Loads all pickups in the crate to the provided player (deprecated).
	/// </summary>
	/// <param name="player">Player.</param>
	public override void RegisterWithPlayer (NetworkedPlayer player) {
		// Only the local player is handled. Ammo is granted through TryGetAmmo, so AmmoPickup
		// entries are skipped in the loop below.
		if (player != null && player == NetworkedPlayer.myPlayer) {
			player.TryGetAmmo (this);
			foreach (WorldPickup pickup in contents) {
				if (pickup is AmmoPickup) {
					continue;
				}
				pickup.RegisterWithPlayer (player);
			}
		}
	}

	/// <summary>
	/// Deregisters all crate pickups with the player (deprecated).
	/// </summary>
	/// <param name="player">Player.</param>
	public override void DeregisterWithPlayer (NetworkedPlayer player) {
		if (player != null && player == NetworkedPlayer.myPlayer) {
			foreach (WorldPickup pickup in contents) {
				if (pickup is AmmoPickup) {
					continue;
				}
				pickup.DeregisterWithPlayer (player);
			}
		}
	}

	/// <summary>
	/// Returns true if the crate is found to have a non-melee gun.
	/// </summary>
	public bool HasGun () {
		foreach (WorldPickup pickup in contents) {
			// A weapon with a null descriptor, or a MELEE one, does not count as a gun.
			if (pickup is WeaponPickup && ((WeaponPickup) pickup).gunDescriptor != null && ((WeaponPickup) pickup).gunDescriptor.type != Weapon.Type.MELEE) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Hides the crate pickup (does not hide contents).
	/// </summary>
	public new void Hide () {
		// This hides the base Hide with 'new' rather than overriding it. A call through a
		// WorldPickup reference runs WorldPickup.Hide instead. Only the master sets the flag;
		// other clients follow through serialization.
		if (PhotonNetwork.isMasterClient) {
			isHidden = true;
		}
	}

	/// <summary>
	/// Drop the specified position and orientation, and drops all contained ammo (ammo is not hidden and re-contained
	/// on drop, but the crate will remove this definition when looking for players).
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="orientation">Orientation.</param>
	/// <param name="isHidden">If set to <c>true</c> is hidden.</param>
	public override void Drop (Vector3 position, Quaternion orientation, bool isHidden = false) {
		base.Drop (position, orientation, isHidden);
		// isHidden here is the parameter, which shadows the field. A hidden drop leaves the
		// contained ammo where it is.
		if (!PhotonNetwork.isMasterClient || isHidden) {
			return;
		}
		foreach (WorldPickup content in contents) {
			if (!(content is AmmoPickup)) {
				continue;
			}
			// The ammo lands at the crate's position and stays listed in contents.
			content.Drop (position, orientation, false);	//	don't destroy the ammo, let it fly!
		}
	}
}
