/*
 * One friend row in the invite list: the invite button appears only for online friends on a
 * matching version who are in no lobby or game, and invites are throttled to one per 3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class GameInviteEntry : MonoBehaviour
{
	private NetworkManagerTorrinex.FriendStatus friendStatus;
	private float nextInviteTime;
	public Text nameText;
	public GameObject inviteButton;

	public void Populate(NetworkManagerTorrinex.FriendStatus status)
	{
		base.gameObject.SetActive(true);
		this.friendStatus = status;
		this.nameText.text = status.displayName;
		this.inviteButton.SetActive(!status.InGameLobby() && !status.Ingame() && status.isOnline && status.VersionMatch());
		// Setting this to now lets the first invite go through at once.
		this.nextInviteTime = Time.time;
	}

	public void Invite()
	{
		if (Time.time < this.nextInviteTime)
		{
			return;
		}
		if (this.friendStatus != null && !this.friendStatus.InGameLobby() && !this.friendStatus.Ingame() && this.friendStatus.isOnline)
		{
			LobbyManager.Instance().InviteFriend(this.friendStatus.friendId);
			this.nextInviteTime = Time.time + 3f;
			base.GetComponentInParent<GameInvitePanel>().ShowInvite(this.friendStatus.displayName);
		}
	}
}
