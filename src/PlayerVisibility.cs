/*
 * Copies this renderer's camera visibility into the parent NetworkedPlayer's isVisible flag, and
 * does nothing when no parent player exists.
 */
using UnityEngine;

public partial class PlayerVisibility : MonoBehaviour {
	public NetworkedPlayer networkedPlayer;

	void Awake() {
		networkedPlayer = GetComponentInParent<NetworkedPlayer>();
	}

	void OnBecameVisible() {
		if(networkedPlayer == null) return;

		networkedPlayer.isVisible = true;
	}

	void OnBecameInvisible() {
		if(networkedPlayer == null) return;

		networkedPlayer.isVisible = false;
	}
}
