using UnityEngine;

/// <summary>
/// A box of ammo for one gun type. Picking it up hides it and hands its rounds to the player, who
/// keeps its view id so the same box can be dropped again when the ammo no longer fits.
/// </summary>
public partial class AmmoPickup : WorldPickup
{
	public Weapon.Type ammoType = Weapon.Type.LIGHT;

	/// <summary>
	/// Only the master client creates scene objects; other clients get null. The new pickup is
	/// spawned below the arena until Drop or Crate places it.
	/// </summary>
	public static AmmoPickup Create(Weapon.Type ofType, bool isHidden)
	{
		if (!PhotonNetwork.isMasterClient) { return null; }

		var newPickup = PhotonNetwork.InstantiateSceneObject(
					"Prefabs/AmmoPickup",
					Vector3.down * 10.0f,
					Quaternion.identity,
					0,
					new object[0]).GetComponent<AmmoPickup>();

		if (newPickup != null)
		{
			newPickup.photonView.RPC("SetUp", PhotonTargets.All, (int)ofType);
			newPickup.isHidden = isHidden;
		}
		return newPickup;
	}

	/// <summary>
	/// Rounds in one box of the given type; melee weapons take no ammo.
	/// </summary>
	public static int AmmoAmount(Weapon.Type ofType)
	{
		switch (ofType)
		{
			case Weapon.Type.LIGHT:
				return 15;
			case Weapon.Type.MEDIUM:
				return 8;
			case Weapon.Type.HEAVY:
				return 5;
		}
		return 0;
	}

	/// <summary>
	/// The box's own triggers report to it when a player walks in.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		foreach (AmmoPickupTrigger trigger in GetComponentsInChildren<AmmoPickupTrigger>(true))
		{
			if (trigger.ammoPickup == null)
			{
				trigger.ammoPickup = this;
			}
		}
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (photonView.isMine)
		{
			if (isSetUp)
			{
				photonView.RPC("SetUp", newPlayer, (int)ammoType);
			}
			else if (ServerSideSettings.CurrentSettings().lootSetupRecovery_onJoin)
			{
				photonView.RPC("SetUp", PhotonTargets.All, (int)ammoType);
			}
		}
	}

	[PunRPC]
	public void SetUp(int ofType)
	{
		ammoType = (Weapon.Type)ofType;
		Arena.Current().RegisterAmmoPickup(this);

		isSetUp = true;

		MaximizeBoundsForAR();
	}

	/// <summary>
	/// Master client only. Puts the hidden box at the crate's position and adds it to that crate's
	/// contents; it comes out again when the crate is dropped.
	/// </summary>
	public void Crate(int crateId, Vector3 position)
	{
		if (!PhotonNetwork.isMasterClient) { return; }

		Drop(position, transform.rotation, true);

		PhotonView crate = PhotonView.Find(crateId);
		if (crate != null)
		{
			crate.RPC("AddPickup", PhotonTargets.All, photonView.viewID);
		}
	}

	[PunRPC]
	void PickUp(int pickerId, string descriptorJson) // called on MasterClient
	{
		if (!PhotonNetwork.isMasterClient) { return; }
		if (isHidden && crateId == -1) { return; }

		var viewer = PhotonView.Find(pickerId);
		NetworkedPlayer player;
		if (viewer != null)
		{
			if (NetworkedPlayer.TryGetFromPhotonView(viewer, out player) && player != null)
			{
				player.photonView.RPC("GiveAmmo", PhotonTargets.All, (int)ammoType, AmmoAmount(ammoType), transform.position, photonView.viewID);

				isHidden = true;
				Uncrate();
			}
		}
	}

	public override void RegisterWithPlayer(NetworkedPlayer player)
	{
	}

	public override void DeregisterWithPlayer(NetworkedPlayer player)
	{
	}

	public override void RecoverSetup()
	{
		if (photonView.isMine && !isSetUp)
		{
			photonView.RPC("SetUp", PhotonTargets.All, (int)ammoType);
		}
	}
}
