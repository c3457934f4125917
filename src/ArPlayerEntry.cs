/*
 * Shows one player's name plus either a ready check mark or a sync progress fill, refreshed from
 * its ArClient each frame. The entry destroys itself once the client or its Photon owner is gone,
 * and entries marked empty are left as they are.
 */
using UnityEngine;

public partial class ArPlayerEntry : MonoBehaviour {
	private ArClient arClient;
	private float lastSyncProgress;
	public UnityEngine.UI.Text playerName;
	public GameObject checkMark;
	public bool empty;
	public bool forSync;
	public UnityEngine.UI.Image syncFill;


	public void Populate(ArClient client) {
		if(empty) {
			return;
		}

		if(client == null || client.photonView == null || client.photonView.owner == null) {
			Destroy(gameObject);
			return;
		}

		arClient = client;

		playerName.text = client.photonView.owner.NickName;

		// Names of 8 or more characters keep their first 8 and gain "...", so "PlayerOne" becomes
		// "PlayerOn...". A name of exactly 8 characters also gets the dots.
		if(playerName.text.Length >= 8) {
			playerName.text = string.Format("{0}...", playerName.text.Substring(0, 8));
		}

		if(!forSync) {
			checkMark.SetActive(client.ready);
		}
	}
	
	void Update() {
		if(empty) {
			return;
		}

		if(arClient == null || arClient.photonView == null || arClient.photonView.owner == null) {
			Destroy(gameObject);
			return;
		}

		if(forSync) {
			// lastSyncProgress starts at 0, so the fill is left unchanged until progress moves off
			// 0.
			if(lastSyncProgress != arClient.syncProgress) {
				syncFill.fillAmount = arClient.syncProgress;
				lastSyncProgress = arClient.syncProgress;
			}
		}
		else {

			if(checkMark.activeSelf != arClient.ready) {
				checkMark.SetActive(arClient.ready);
			}
		}
	}
}
