/*
 * A networked grenade pickup with no descriptor. The master client instantiates it as a scene
 * object, SetUp registers it with the arena on every client, and PickUp on the master client gives
 * it to the picker and hides it.
 */
using UnityEngine;

public class GrenadePickup : WorldPickup
{
	public static GrenadePickup Create()
	{
		if (!PhotonNetwork.isMasterClient) { return null; }

		// Spawned 10 units below the origin rather than at a loot position.
		var newPickup = PhotonNetwork.InstantiateSceneObject(
					"Prefabs/GrenadePickup",
					Vector3.down * 10.0f,
					Quaternion.identity,
					0,
					new object[0]).GetComponent<GrenadePickup>();

		if (newPickup != null)
		{
			newPickup.photonView.RPC("SetUp", PhotonTargets.All);
			newPickup.isHidden = false;
		}
		return newPickup;
	}

	/// <summary>
	/// The owner resends SetUp to a joining player; an unset pickup is set up for everyone only if
	/// the server setting allows it.
	/// </summary>
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (photonView.isMine)
		{
			if (isSetUp)
			{
				photonView.RPC("SetUp", newPlayer);
			}
			else if (ServerSideSettings.CurrentSettings().lootSetupRecovery_onJoin)
			{
				photonView.RPC("SetUp", PhotonTargets.All);
			}
		}
	}

	[PunRPC]
	public void SetUp()
	{
		Arena.Current().RegisterGrenadePickup(this);

		isSetUp = true;

		MaximizeBoundsForAR();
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
				player.photonView.RPC("GiveGrenadePickup", PhotonTargets.All, photonView.viewID);

				isHidden = true;
				Uncrate();
			}
		}
	}

	/// <summary>
	/// Grenades take no part in player comparison, so both hooks do nothing.
	/// </summary>
	public override void RegisterWithPlayer(NetworkedPlayer player)
	{
	}

	public override void DeregisterWithPlayer(NetworkedPlayer player)
	{
	}

	/// <summary>
	/// Recovery here only re-broadcasts SetUp and does not call Drop, unlike the clothing and
	/// health pickups.
	/// </summary>
	public override void RecoverSetup()
	{
		if (photonView.isMine && !isSetUp)
		{
			photonView.RPC("SetUp", PhotonTargets.All);
		}
	}
}
