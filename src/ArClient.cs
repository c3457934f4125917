/*
 * Holds per-player networked match state. Each instance registers with ArMatchManager while
 * enabled. The owner's ready, sync and scanning flags and sync progress travel through the photon
 * view.
 */
using UnityEngine;

public partial class ArClient : Photon.PunBehaviour {
	public bool ready;
	public float syncProgress;
	private bool readyForSync;
	private bool doneScanning;
	private ArClient mine;

	private void OnEnable() {
		// mine is set only on the local player's instance; other copies leave it null.
		if (photonView.owner == PhotonNetwork.player) {
			mine = this;
		}
		name = string.Format("ArClient ({0})", photonView.owner.NickName);
		ArMatchManager.Instance.RegisterClient(this);
		// The master client's copy starts at full sync progress.
		if (photonView.owner == PhotonNetwork.masterClient) {
			syncProgress = 1f;
		}
	}

	private void OnDisable() {
		// Skips unregistering when the manager instance no longer exists.
		if (ArMatchManager.Instance != null) {
			ArMatchManager.Instance.UnregisterClient(this);
		}
	}

	protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		// The writing and reading sides must keep the same order and types, or values land in the
		// wrong fields.
		if (stream.isWriting) {
			stream.SendNext(ready);
			stream.SendNext(readyForSync);
			stream.SendNext(doneScanning);
			stream.SendNext(syncProgress);
		} else {
			ready = (bool)stream.ReceiveNext();
			readyForSync = (bool)stream.ReceiveNext();
			doneScanning = (bool)stream.ReceiveNext();
			syncProgress = (float)stream.ReceiveNext();
		}
	}

	public void ToggleReady() {
		ready = !ready;
	}

	public void ReadyForSync() {
		readyForSync = true;
	}
}
