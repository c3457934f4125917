/*
 * Runs the friends menu as a single static instance: it rebuilds one row per friend status from a
 * hidden prototype and routes add and remove requests through one yes/no prompt. An add request
 * that arrives while the menu is hidden is kept and shown when OpenMenu runs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class MenuFriends : Menu
{
	private System.Action promptYesAction;
	private System.Action promptNoAction;
	private NetworkManagerTorrinex.FriendStatus friendToPromptStatus;
	public static MenuFriends menuFriends;
	public FriendEntry protoEntry;
	public Transform content;
	public GameObject instructionsText;
	public GameObject prompt;
	public TextMeshProUGUI promptText;

	private void Awake()
	{
		base.Awake();
		MenuFriends.menuFriends = this;
		// Hiding the prototype also keeps it out of the active-only child search that Populate
		// uses to clear old rows.
		this.protoEntry.gameObject.SetActive(false);
	}

	public static MenuFriends Instance()
	{
		return MenuFriends.menuFriends;
	}

	public override void OpenMenu()
	{
		base.OpenMenu();
		JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.BOTTOM);
		if (this.friendToPromptStatus != null)
		{
			this.PromptAddFriend(this.friendToPromptStatus);
		}
	}

	public override void CloseMenu()
	{
		base.CloseMenu();
	}

	public void Populate(List<NetworkManagerTorrinex.FriendStatus> statusList)
	{
		// Lists are ignored while the menu is closed; nothing stores them for later.
		if (!this.menuObj.activeSelf)
		{
			return;
		}
		// Online friends come first, then known names before "unknown", then version checks
		// against the running game's version and between the two version strings, and finally
		// names; two online friends on the same version sort alphabetically.
		statusList.Sort(delegate (NetworkManagerTorrinex.FriendStatus s1, NetworkManagerTorrinex.FriendStatus s2)
		{
			if (s1.isOnline && !s2.isOnline)
			{
				return -1;
			}
			if (!s1.isOnline && s2.isOnline)
			{
				return 1;
			}
			if (!string.Equals(s1.displayName, "unknown"))
			{
				if (string.Equals(s2.displayName, "unknown"))
				{
					return -1;
				}
				if (string.Equals(s1.gameVersion, NetworkManagerTorrinex.Instance().GameVersion()) && !string.Equals(s2.gameVersion, NetworkManagerTorrinex.Instance().GameVersion()))
				{
					return -1;
				}
				if (string.Compare(s1.gameVersion, s2.gameVersion) < 0)
				{
					return -1;
				}
				if (string.Compare(s1.gameVersion, s2.gameVersion) > 0)
				{
					return 1;
				}
				return string.Compare(s1.displayName, s2.displayName);
			}
			else
			{
				// When s1 is "unknown" this returns 1, unless s2 is also "unknown", in which
				// case the two compare equal.
				return string.Equals(s2.displayName, "unknown") ? 0 : 1;
			}
		});
		this.instructionsText.SetActive(statusList.Count == 0);
		foreach (FriendEntry entry in base.GetComponentsInChildren<FriendEntry>(false))
		{
			Object.Destroy(entry.gameObject);
		}
		foreach (NetworkManagerTorrinex.FriendStatus status in statusList)
		{
			FriendEntry friendEntry = Object.Instantiate<FriendEntry>(this.protoEntry, this.content);
			friendEntry.gameObject.SetActive(true);
			friendEntry.Populate(status);
		}
	}

	public void PromptRemoveFriend(NetworkManagerTorrinex.FriendStatus friendStatus)
	{
		if (friendStatus == null)
		{
			return;
		}
		this.Prompt(Localizer.String("gr_265", false, new string[0]), delegate
		{
			// The removal uses the status captured when the prompt was opened.
			NetworkManagerTorrinex.Instance().RemoveFriend(friendStatus.friendId);
		}, delegate
		{
		});
	}

	public void PromptAddFriend(NetworkManagerTorrinex.FriendStatus friendStatus)
	{
		if (friendStatus == null)
		{
			return;
		}
		if (!this.menuObj.activeSelf)
		{
			// Only the latest pending request is kept; OpenMenu calls back here, which then clears
			// it and shows the prompt.
			this.friendToPromptStatus = friendStatus;
			return;
		}
		this.friendToPromptStatus = null;
		this.Prompt(Localizer.String("gr_266", false, new string[]
		{
			friendStatus.displayName
		}), delegate
		{
			string key = string.Format("friendStatus:{0}", friendStatus.friendId);
			PlayerPrefs.SetString(key, JsonUtility.ToJson(friendStatus));
			NetworkManagerTorrinex.Instance().AddFriend(friendStatus.friendId, null);
		}, delegate
		{
		});
	}

	/// <summary>
	/// Only one prompt is pending at a time; a new call replaces the callbacks of any unanswered
	/// one.
	/// </summary>
	private void Prompt(string message, System.Action onYes, System.Action onNo)
	{
		this.promptText.text = message;
		this.promptYesAction = onYes;
		this.promptNoAction = onNo;
		this.prompt.SetActive(true);
	}

	public void OnPromptYes()
	{
		// The prompt hides before the action runs, and both callbacks are then cleared so a second
		// press does nothing.
		this.prompt.SetActive(false);
		if (this.promptYesAction != null)
		{
			this.promptYesAction();
		}
		this.promptYesAction = null;
		this.promptNoAction = null;
	}

	public void OnPromptNo()
	{
		this.prompt.SetActive(false);
		if (this.promptNoAction != null)
		{
			this.promptNoAction();
		}
		this.promptYesAction = null;
		this.promptNoAction = null;
	}
}
