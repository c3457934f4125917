/*
 * Grants ammo from the linked AmmoPickup when the locally owned player first touches this trigger.
 * It counts that player's overlapping colliders, so extra contacts grant nothing until every
 * collider has left. Its enter and exit handlers replace the base pickup trigger's handlers
 * without calling them, so no register or deregister call reaches the parent pickup.
 */
using Photon;
using System.Collections.Generic;
using UnityEngine;

public partial class AmmoPickupTrigger : WorldPickupTrigger {
	/// <summary>
	/// Number of this player's colliders inside the trigger. An entry exists only while the count
	/// is at least one; for example, two colliders entering give 1 then 2, with one ammo request.
	/// </summary>
	private System.Collections.Generic.Dictionary<NetworkedPlayer, int> playerContacts;
	public AmmoPickup ammoPickup;


	public AmmoPickupTrigger() {

		playerContacts = new Dictionary<NetworkedPlayer, int>();
	}

	protected override void OnTriggerEnter(Collider other) {
		NetworkedPlayer player;
		if (ColliderDictionaryManager.Instance.TryGet(other, out player) && player != null && player.photonView.isMine) {
			if (playerContacts.ContainsKey(player)) {
				playerContacts[player] = playerContacts[player] + 1;
			}
			else {
				playerContacts.Add(player, 1);
				player.TryGetAmmo(ammoPickup);
			}
		}
	}

	protected override void OnTriggerExit(Collider other) {
		NetworkedPlayer player;
		if (ColliderDictionaryManager.Instance.TryGet(other, out player) && player != null && player.photonView.isMine) {
			// Exit decrements the count and removes the entry only when the last collider leaves,
			// so a later overlap grants ammo again only after a full exit.
			int count;
			if (playerContacts.TryGetValue(player, out count)) {
				if (count > 1) {
					playerContacts[player] = count - 1;
				}
				else {
					playerContacts.Remove(player);
				}
			}
		}
	}

	public void Enable() {
		transform.localPosition = Vector3.zero;
	}

	public void Disable() {
		transform.localPosition = Vector3.one * 1000f;
	}
}
