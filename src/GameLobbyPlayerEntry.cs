public partial class GameLobbyPlayerEntry : global::UnityEngine.MonoBehaviour
{
	public LobbyManager.PlayerInfo playerInfo;
	public UnityEngine.UI.Text text;
	public UnityEngine.GameObject checkMark;
	public UnityEngine.GameObject addFriendButton;

	public void Populate(global::LobbyManager.PlayerInfo playerInfo)
	{
		this.playerInfo = playerInfo;
		// The name gets " (away)" appended when the player is away.
		text.text = string.Format("{0}{1}", playerInfo.name, (!playerInfo.away) ? string.Empty : " (away)");
		checkMark.SetActive(playerInfo.ready);
		// Hidden for the local player and for anyone already a friend.
		addFriendButton.SetActive(!string.Equals(playerInfo.id, global::UnityEngine.PlayerPrefs.GetString("friendId")) && !global::NetworkManagerTorrinex.Instance().IsFriend(playerInfo.id));
		base.gameObject.SetActive(true);
	}

	public void AddFriend()
	{
		// Does nothing until a player has been set.
		if (playerInfo == null)
		{
			return;
		}
		global::NetworkManagerTorrinex.Instance().AddFriend(playerInfo.id, playerInfo.name);
	}
}
