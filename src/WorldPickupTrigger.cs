/*
 * Forwards trigger overlaps to the IWorldPickup found on this object or a parent: a player
 * entering registers with it and a player leaving deregisters. Enable and Disable move the trigger
 * between the parent's origin and a far offset.
 */
using UnityEngine;

public partial class WorldPickupTrigger : MonoBehaviour {
	private IWorldPickup wp;


	private void Awake() {
		wp = GetComponentInParent<IWorldPickup>();
	}

	protected virtual void OnTriggerEnter(Collider other) {
		NetworkedPlayer player;
		if (ColliderDictionaryManager.Instance.TryGet(other, out player) && wp != null && player != null) {
			wp.RegisterWithPlayer(player);
		}
	}

	protected virtual void OnTriggerExit(Collider other) {
		NetworkedPlayer player;
		if (ColliderDictionaryManager.Instance.TryGet(other, out player) && wp != null && player != null) {
			wp.DeregisterWithPlayer(player);
		}
	}

	public void Enable() {
		transform.localPosition = Vector3.zero;
	}

	public void Disable() {
		transform.localPosition = Vector3.one * 1000f;
	}
}
