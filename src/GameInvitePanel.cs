/*
 * Keeps a friend invite list in step with the friend statuses the network manager publishes,
 * listening while enabled and asking for a fresh update on enable, resume and focus. Each update
 * rebuilds the rows from the prototype entry, sorted and split by dividers, and a sent invite
 * flashes a message that Update fades back to clearText.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class GameInvitePanel : MonoBehaviour
{
	private List<NetworkManagerTorrinex.FriendStatus> friendStatuses = new List<NetworkManagerTorrinex.FriendStatus>();
	public UnityEngine.Color clearText;
	public Transform contents;
	public Text invitedText;
	public GameInviteEntry prototypeEntry;
	public GameObject divider_joined;
	public GameObject divider_available;
	public GameObject divider_unavailable;
	public GameObject divider_version;

	private void Start()
	{
		this.invitedText.text = string.Empty;
		this.invitedText.color = this.clearText;
	}

	private void Update()
	{
		if (this.invitedText.color != this.clearText)
		{
			// Closes twice deltaTime of the gap per frame, about 3% at 60 fps; Unity compares
			// colours approximately, so the fade ends once the colour is close.
			this.invitedText.color = Color.Lerp(this.invitedText.color, this.clearText, 2f * Time.deltaTime);
		}
	}

	private void OnEnable()
	{
		// Subscribing before forcing the update lets the resulting statuses reach RefreshList.
		NetworkManagerTorrinex.onFriendStatusesChanged += this.RefreshList;
		NetworkManagerTorrinex.Instance().ForceFriendStatusesUpdate();
	}

	private void OnDisable()
	{
		NetworkManagerTorrinex.onFriendStatusesChanged -= this.RefreshList;
	}

	private void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			NetworkManagerTorrinex.Instance().ForceFriendStatusesUpdate();
		}
	}

	private void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			NetworkManagerTorrinex.Instance().ForceFriendStatusesUpdate();
		}
	}

	public void RefreshList(Dictionary<string, NetworkManagerTorrinex.FriendStatus> statuses)
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		// All dividers start hidden, and each is shown again only if its group has at least one
		// friend.
		this.divider_joined.SetActive(false);
		this.divider_available.SetActive(false);
		this.divider_unavailable.SetActive(false);
		this.divider_version.SetActive(false);
		// Only generated rows are destroyed; the prototype and the four dividers are reused.
		// Destroy takes effect at the end of the frame, so removing children during this loop does
		// not disturb it.
		foreach (Transform transform in this.contents)
		{
			if (!(transform == this.contents) && !(transform == this.prototypeEntry.transform) && !(transform == this.divider_available.transform) && !(transform == this.divider_unavailable.transform) && !(transform == this.divider_joined.transform) && !(transform == this.divider_version.transform))
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
		}
		this.friendStatuses.Clear();
		this.friendStatuses.AddRange(statuses.Values);
		// Order: friends in the local lobby first, then version-matching before mismatched, then
		// invitable before not, then by display name; this yields joined, available, unavailable
		// and wrong-version groups in that order.
		this.friendStatuses.Sort((NetworkManagerTorrinex.FriendStatus x, NetworkManagerTorrinex.FriendStatus y) => (!LobbyManager.Instance().InMyLobby(x) || LobbyManager.Instance().InMyLobby(y)) ? ((LobbyManager.Instance().InMyLobby(x) || !LobbyManager.Instance().InMyLobby(y)) ? ((!x.VersionMatch() || y.VersionMatch()) ? ((x.VersionMatch() || !y.VersionMatch()) ? ((!x.CanBeInvited() || y.CanBeInvited()) ? ((x.CanBeInvited() || !y.CanBeInvited()) ? string.Compare(x.displayName, y.displayName) : 1) : -1) : 1) : -1) : 1) : -1);
		bool joinedDividerShown = false;
		bool availableDividerShown = false;
		bool unavailableDividerShown = false;
		bool versionDividerShown = false;
		foreach (NetworkManagerTorrinex.FriendStatus friendStatus in this.friendStatuses)
		{
			// At the first friend of each group its divider is shown and moved to the end of
			// contents, so it sits just above the row instantiated next.
			if (!joinedDividerShown && LobbyManager.Instance().InMyLobby(friendStatus))
			{
				this.divider_joined.SetActive(true);
				this.divider_joined.transform.SetAsLastSibling();
				joinedDividerShown = true;
			}
			else if (!availableDividerShown && !LobbyManager.Instance().InMyLobby(friendStatus) && friendStatus.CanBeInvited() && friendStatus.VersionMatch())
			{
				this.divider_available.SetActive(true);
				this.divider_available.transform.SetAsLastSibling();
				availableDividerShown = true;
			}
			else if (!unavailableDividerShown && !LobbyManager.Instance().InMyLobby(friendStatus) && !friendStatus.CanBeInvited() && friendStatus.VersionMatch())
			{
				this.divider_unavailable.SetActive(true);
				this.divider_unavailable.transform.SetAsLastSibling();
				unavailableDividerShown = true;
			}
			else if (!versionDividerShown && !LobbyManager.Instance().InMyLobby(friendStatus) && !friendStatus.VersionMatch())
			{
				this.divider_version.SetActive(true);
				this.divider_version.transform.SetAsLastSibling();
				versionDividerShown = true;
			}
			// The copy is parented to contents and added last; Populate activates it and fills it
			// in.
			GameInviteEntry component = UnityEngine.Object.Instantiate<GameObject>(this.prototypeEntry.gameObject, this.contents).GetComponent<GameInviteEntry>();
			component.Populate(friendStatus);
		}
	}

	public void ShowInvite(string name)
	{
		this.invitedText.text = Localizer.String("gr_305", false, new string[]
		{
			name
		});
		this.invitedText.color = Color.white;
	}
}
