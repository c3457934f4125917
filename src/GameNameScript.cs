public partial class GameNameScript : global::UnityEngine.MonoBehaviour {
	public global::UnityEngine.UI.Text text;

	private void OnEnable() {
		if (global::NetworkManagerTorrinex.IsInOfflineMode()) {
			text.text = "Offline Mode";
		} else {
			global::Room room = global::PhotonNetwork.room;
			// Online but outside a room, the label hides itself.
			if (room == null) {
				base.gameObject.SetActive(false);
			} else {
				text.text = "Game: " + room.name;
			}
		}
	}
}
