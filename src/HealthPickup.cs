/*
 * A networked health pickup with the same lifecycle as the grenade pickup. Creation is
 * master-only, as a scene object. A SetUp broadcast registers it with the arena and applies item
 * materials. PickUp on the master client gives it to the picker via RPC.
 */
using UnityEngine;

public class HealthPickup : WorldPickup
{
	public static HealthPickup Create()
	{
		if (!PhotonNetwork.isMasterClient) { return null; }

		var newPickup = PhotonNetwork.InstantiateSceneObject(
					"Prefabs/HealthPickup",
					Vector3.down * 10.0f,
					Quaternion.identity,
					0,
					new object[0]).GetComponent<HealthPickup>();

		if (newPickup != null)
		{
			newPickup.photonView.RPC("SetUp", PhotonTargets.All);
			newPickup.isHidden = false;
		}
		return newPickup;
	}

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
		Arena.Current().RegisterHealthPickup(this);

		isSetUp = true;

		// Replaces each child renderer's shared material with the item version; this runs on every
		// SetUp call, including repeats sent to joining players.
		foreach (var r in GetComponentsInChildren<MeshRenderer>())
		{
			r.sharedMaterial = PrefabFactory.Instance.ItemMaterial(r.sharedMaterial);
		}

		DisableShadows();
		MaximizeBoundsForAR();
	}

	[PunRPC]
	void PickUp(int pickerId, string descriptorJson) // called on MasterClient
	{
		if (!PhotonNetwork.isMasterClient) { return; }
		// A hidden pickup can still be taken while crateId is not -1.
		if (isHidden && crateId == -1) { return; }

		var viewer = PhotonView.Find(pickerId);
		NetworkedPlayer player;
		if (viewer != null)
		{
			if (NetworkedPlayer.TryGetFromPhotonView(viewer, out player) && player != null)
			{
				player.photonView.RPC("GiveHealthPickup", PhotonTargets.All, photonView.viewID);

				isHidden = true;
				Uncrate();
			}
		}
	}

	public override void RegisterWithPlayer(NetworkedPlayer player)
	{
		// Only the local player tracks the pickup for comparison; other players are ignored.
		if (player != null)
		{
			if (player == NetworkedPlayer.myPlayer)
			{
				player.RegisterHealthPickupForComparison(this);
			}
		}
	}

	public override void DeregisterWithPlayer(NetworkedPlayer player)
	{
		if (player != null)
		{
			if (player == NetworkedPlayer.myPlayer)
			{
				player.DeregisterHealthPickupForComparison(this);
			}
		}
	}

	public override void RecoverSetup()
	{
		if (photonView.isMine && !isSetUp)
		{
			photonView.RPC("SetUp", PhotonTargets.All);
			Drop(NonZeroScenePosition(), sceneOrientation, false);
		}
	}
}
