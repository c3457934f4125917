using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs an AR match: it lives in the AR scene, so while it exists the game is in AR mode. It keeps
/// the AR clients of the room (shown in the AR player lists), holds the players frozen until the
/// play surface is placed, and then has the master client spawn every player.
/// </summary>
public partial class ArMatchManager : MonoBehaviour
{
	public static bool inArMode;
	// Locks every player's movement while set (see NetworkedPlayer.MovementLocked).
	public static bool freeze;

	private static ArMatchManager _instance;

	private List<ArClient> clients = new List<ArClient>();
	private bool spawnedPlayers;

	public static ArMatchManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ArMatchManager>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
		inArMode = true;
		freeze = true;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
			inArMode = false;
			freeze = false;
		}
	}

	public void RegisterClient(ArClient client)
	{
		if (client != null && !clients.Contains(client))
		{
			clients.Add(client);
			RefreshPlayerLists();
		}
	}

	public void UnregisterClient(ArClient client)
	{
		if (clients.Remove(client))
		{
			RefreshPlayerLists();
		}
	}

	/// <summary>
	/// The clients still in the room; true when there is at least one and every one is ready.
	/// </summary>
	public bool AllClientsReady()
	{
		clients.RemoveAll(c => c == null);
		if (clients.Count == 0)
		{
			return false;
		}
		foreach (ArClient client in clients)
		{
			if (!client.ready)
			{
				return false;
			}
		}
		return true;
	}

	private void RefreshPlayerLists()
	{
		clients.RemoveAll(c => c == null);
		foreach (ArPlayerList list in FindObjectsOfType<ArPlayerList>())
		{
			list.Repopulate(clients);
		}
	}

	/// <summary>
	/// Runs once, when the play surface is placed: the players are unfrozen and the master client
	/// asks each player's owner (the master client for bots) to spawn it.
	/// </summary>
	public void SpawnPlayers()
	{
		if (spawnedPlayers)
		{
			return;
		}
		spawnedPlayers = true;
		freeze = false;

		if (!PhotonNetwork.isMasterClient || MatchManager.Instance() == null)
		{
			return;
		}
		foreach (NetworkedPlayer np in MatchManager.Instance().NetworkedPlayers())
		{
			if (np != null && np.photonView != null && !np.hasSpawned)
			{
				np.photonView.RPC("DoSpawn", (np is AIPlayer) ? PhotonNetwork.masterClient : np.photonView.owner);
			}
		}
	}
}
