public partial class GameLobbyMenu : global::UnityEngine.MonoBehaviour, global::IGameLobbyListener
{
	/// <summary>
	/// Parent of the player rows; OnDisable and OnGameLobbyStateChanged destroy every child here
	/// except the prototype row.
	/// </summary>
	public UnityEngine.Transform contents;
	public UnityEngine.UI.InputField chatEntryInput;
	/// <summary>
	/// Read from PlayerPrefs "friendId" in Start; the player sort uses it to put the local player
	/// first.
	/// </summary>
	private string myFriendId;
	public UnityEngine.Transform chatContent;
	public string gameLobbyId;
	public UnityEngine.UI.Text chatEntryProto;
	public GameLobbyPlayerEntry prototypeEntry;
	public UnityEngine.GameObject matchmakingMenu;
	public UnityEngine.GameObject readyButton;
	public UnityEngine.UI.Image readyButtonImage;
	public UnityEngine.UI.Text readyButtonText;
	public UnityEngine.Color readyButtonOnColor;
	public UnityEngine.Color readyButtonOffColor;
	public UnityEngine.UI.Text readyText;
	public UnityEngine.UI.Text occupancyText;
	public UnityEngine.UI.Text gameTypeText;
	public UnityEngine.UI.Text gameCodeText;
	public UnityEngine.GameObject partialMessageCover;
	public UnityEngine.UI.Text partialMessageText;
	public UnityEngine.GameObject fullMessageCover;
	public UnityEngine.UI.Text fullMessageText;
	public UnityEngine.GameObject inviteOnlyCheck;
	public UnityEngine.GameObject botsOnlyCheck;
	public UnityEngine.GameObject inviteButton;
	public string[] badWordSources;
	public UnityEngine.UI.ScrollRect chatScroll;

	private void Start()
	{
		myFriendId = global::UnityEngine.PlayerPrefs.GetString("friendId");
		readyButtonText.text = global::Localizer.String("gr_280", true, new string[0]);
		readyButton.SetActive(false);
		global::UnityEngine.UI.InputField inputField = chatEntryInput;
		// Adds a validator that returns '\0' for '<' and '>', which stops those characters from
		// being typed, so chat text can't add rich-text tags to the lines built in
		// OnGameLobbyChatMessage.
		inputField.onValidateInput = (global::UnityEngine.UI.InputField.OnValidateInput)global::System.Delegate.Combine(inputField.onValidateInput, new global::UnityEngine.UI.InputField.OnValidateInput((input, charIndex, addedChar) => (addedChar != '<' && addedChar != '>') ? addedChar : '\0'));
	}

	private void OnEnable()
	{
		// Clears the summary texts on each enable; they stay blank until the next state change
		// that is not a join fills them.
		readyText.text = (occupancyText.text = (gameTypeText.text = string.Empty));
	}

	private void OnDisable()
	{
		// Destroy is deferred to the end of the frame, so removing children while enumerating the
		// transform is allowed; the prototypes are kept for later cloning.
		foreach (global::UnityEngine.Transform transform in contents)
		{
			if (!(transform == contents) && !(transform == prototypeEntry.transform))
			{
				global::UnityEngine.Object.Destroy(transform.gameObject);
			}
		}
		foreach (global::UnityEngine.Transform transform2 in chatContent)
		{
			if (!(transform2 == chatContent) && !(transform2 == chatEntryProto.transform))
			{
				global::UnityEngine.Object.Destroy(transform2.gameObject);
			}
		}
	}

	public void OnGameLobbyShow()
	{
		matchmakingMenu.SetActive(true);
		base.gameObject.SetActive(true);
	}

	/// <summary>
	/// The matchmaking menu is closed only when quitting; the ready button always goes back to the
	/// off color and is hidden, so the next lobby starts in the not-ready look.
	/// </summary>
	public void OnGameLobbyHide(bool quitMatchmaking = false)
	{
		if (quitMatchmaking)
		{
			matchmakingMenu.SetActive(false);
		}
		base.gameObject.SetActive(false);
		readyButtonImage.color = readyButtonOffColor;
		readyButtonText.text = global::Localizer.String("gr_280", true, new string[0]);
		readyButton.SetActive(false);
	}

	public void OnGameLobbyConnecting()
	{
		partialMessageCover.SetActive(false);
		fullMessageCover.SetActive(true);
		// Appends "..." to the localized connecting text.
		fullMessageText.text = string.Format("{0}...", global::Localizer.String("gr_38", false, new string[0]));
	}

	public void OnGameLobbyConnected()
	{
		partialMessageCover.SetActive(false);
		fullMessageCover.SetActive(false);
		fullMessageText.text = string.Empty;
	}

	public void OnGameLobbyFailed(string msg)
	{
		readyButton.SetActive(false);
		partialMessageCover.SetActive(false);
		fullMessageCover.SetActive(true);
		fullMessageText.text = msg;
	}

	public void OnGameLobbyStateChanged(global::LobbyManager.GameLobby gameLobby)
	{
		// Kept so SendChatMessage can publish to this lobby's id.
		gameLobbyId = gameLobby.id;
		gameCodeText.text = gameLobbyId;
		// The ready button is hidden while the lobby is still connecting.
		readyButton.SetActive(!gameLobby.connecting);
		if (gameLobby.ready)
		{
			readyButtonImage.color = readyButtonOnColor;
			readyButtonText.text = global::Localizer.String("gr_280", true, new string[0]);
		}
		else
		{
			readyButtonImage.color = readyButtonOffColor;
			readyButtonText.text = global::Localizer.String("gr_280", true, new string[0]);
		}
		inviteOnlyCheck.SetActive(gameLobby.inviteOnly);
		botsOnlyCheck.SetActive(gameLobby.botsOnly);
		// While joining, the early return leaves the rows, counts and game type from the last
		// update in place.
		if (gameLobby.joining)
		{
			return;
		}
		global::System.Collections.Generic.List<global::LobbyManager.PlayerInfo> list = new global::System.Collections.Generic.List<global::LobbyManager.PlayerInfo>(gameLobby.players.Values);
		// Local player first, then the others by id: with myFriendId "me", ids "b", "me", "a" sort
		// to "me", "a", "b".
		list.Sort(delegate(global::LobbyManager.PlayerInfo p1, global::LobbyManager.PlayerInfo p2)
		{
			if (string.Equals(p1.id, myFriendId))
			{
				return -1;
			}
			return (!string.Equals(p2.id, myFriendId)) ? string.Compare(p1.id, p2.id) : 1;
		});
		// Old rows are removed before rebuilding; since Destroy is deferred, the new clones below
		// are not affected.
		foreach (global::UnityEngine.Transform transform in contents)
		{
			if (!(transform == contents) && !(transform == prototypeEntry.transform))
			{
				global::UnityEngine.Object.Destroy(transform.gameObject);
			}
		}
		int readyCount = 0;
		foreach (global::LobbyManager.PlayerInfo playerInfo in list)
		{
			if (playerInfo.ready)
			{
				readyCount++;
			}
			// Each row is a clone of the prototype under contents, and Populate fills it and
			// activates it.
			global::GameLobbyPlayerEntry component = global::UnityEngine.Object.Instantiate<global::UnityEngine.GameObject>(prototypeEntry.gameObject, contents).GetComponent<global::GameLobbyPlayerEntry>();
			component.Populate(playerInfo);
		}
		// Occupancy is players over capacity, for example 3 players in a lobby of 4 gives "3/4"
		// inside the localized gr_281 text.
		occupancyText.text = global::Localizer.String("gr_281", false, new string[]
		{
			string.Format("{0}/{1}", gameLobby.players.Count, gameLobby.capacity)
		});
		// The ready count is also shown over capacity, not over player count: 2 ready of 3 players
		// with capacity 4 gives "2/4".
		readyText.text = global::Localizer.String("gr_282", false, new string[]
		{
			string.Format("{0}/{1}", readyCount, gameLobby.capacity)
		});
		switch (gameLobby.gameType)
		{
		case global::GameType.SOLO:
			gameTypeText.text = global::Localizer.String("gr_310", true, new string[0]);
			break;
		case global::GameType.DUO:
			gameTypeText.text = global::Localizer.String("gr_311", true, new string[0]);
			break;
		case global::GameType.SQUAD:
			gameTypeText.text = global::Localizer.String("gr_312", true, new string[0]);
			break;
		default:
			gameTypeText.text = string.Empty;
			break;
		}
		// Invites are offered only while a slot is free.
		inviteButton.SetActive(gameLobby.players.Count < gameLobby.capacity);
	}

	/// <summary>
	/// The cover is chosen in priority order: joining, then matchmaking, then idle with both covers
	/// hidden.
	/// </summary>
	public void OnGameLobbyMatchmakingChanged(global::LobbyManager.GameLobby gameLobby)
	{
		if (gameLobby == null)
		{
			return;
		}
		if (gameLobby.joining)
		{
			fullMessageCover.SetActive(false);
			partialMessageCover.SetActive(true);
			partialMessageText.text = global::Localizer.String("gr_301", true, new string[0]);
		}
		else if (gameLobby.matchmaking)
		{
			if (gameLobby.matchmakingCountdown > 0f)
			{
				fullMessageCover.SetActive(false);
				partialMessageCover.SetActive(true);
				// The countdown is rounded up to whole seconds, so 2.3 shows "3"; at 0 or below,
				// the partial cover stays up with no text.
				partialMessageText.text = global::Localizer.String("gr_285", true, new string[]
				{
					((int)global::UnityEngine.Mathf.Ceil(gameLobby.matchmakingCountdown)).ToString()
				});
			}
			else
			{
				fullMessageCover.SetActive(false);
				partialMessageCover.SetActive(true);
				partialMessageText.text = string.Empty;
			}
		}
		else
		{
			fullMessageCover.SetActive(false);
			partialMessageCover.SetActive(false);
			partialMessageText.text = string.Empty;
		}
	}

	public void CopyGameLobbyCodeToClipboard()
	{
	}

	public void SendGameLobbyInvite()
	{
	}

	private void FinishedInvite(global::VoxelBusters.NativePlugins.eShareResult _result)
	{
	}

	/// <summary>
	/// Empty input is ignored; otherwise the text has bad words replaced using badWordSources, is
	/// published to the lobby's channel, and the field is cleared.
	/// </summary>
	public void SendChatMessage()
	{
		if (string.IsNullOrEmpty(chatEntryInput.text))
		{
			return;
		}
		string text = global::Crosstales.BadWord.MultiManager.ReplaceAll(chatEntryInput.text, global::ManagerMask.BadWord, badWordSources);
		global::NetworkManagerTorrinex.Instance().PublishMessage(gameLobbyId, text);
		chatEntryInput.text = string.Empty;
	}

	public void OnGameLobbyChatMessage(string sender, string message, bool highlight)
	{
		// The sender is shown in bold; highlighted messages are wrapped in a white color tag.
		global::UnityEngine.UI.Text component = global::UnityEngine.Object.Instantiate<global::UnityEngine.UI.Text>(chatEntryProto, chatContent).GetComponent<global::UnityEngine.UI.Text>();
		component.text = string.Format("{0}<b>{1}</b>: {2}{3}", new object[]
		{
			(!highlight) ? string.Empty : "<color=white>",
			sender,
			message,
			(!highlight) ? string.Empty : "</color>"
		});
		// Activated explicitly so the line shows even when the prototype is kept inactive.
		component.gameObject.SetActive(true);
		base.StartCoroutine(this.SnapChatToBottom());
	}

	/// <summary>
	/// Waits three frames so the layout can include the new line, then sets the normalized position
	/// to 0, the bottom of the ScrollRect.
	/// </summary>
	private global::System.Collections.IEnumerator SnapChatToBottom()
	{
		yield return null;
		yield return null;
		yield return null;
		chatScroll.verticalNormalizedPosition = 0f;
	}
}
