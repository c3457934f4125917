/*
 * Runs a party lobby over a Photon Chat channel named by the lobby id: each member broadcasts its
 * own state as JSON, and every client rebuilds the member list from those messages. Each frame,
 * Update calls the nested GameLobby's Service, which sends a heartbeat every second, drops members
 * silent for over three seconds and runs a matchmaking countdown. When the countdown ends, the
 * member whose id sorts lowest creates or joins a Photon room and broadcasts the room name so the
 * others follow. Chat callbacks feed in subscriptions, messages and invites. While the app is
 * paused, a background thread keeps the heartbeat going for up to 30 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Photon;
using System.Threading;
using System.Diagnostics;
using ExitGames.Client.Photon.Chat;
using SimpleJSON;
using ExitGames.Client.Photon;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;


public partial class LobbyManager : PunBehaviour, IChatClientListener
{
	/// <summary>
	/// The lobby this client is in, or null; every public action and chat callback checks it before
	/// use.
	/// </summary>
	private LobbyManager.GameLobby currentGameLobby;
	/// <summary>
	/// Measures how long the app has been paused; DoBackgroundUpdate reads it from the background
	/// thread to stop heartbeats after 30000 ms.
	/// </summary>
	private System.Diagnostics.Stopwatch timerToStopUpdatesInBackground;
	/// <summary>
	/// Ids of the other lobby members, set only by the member that starts the game join, and
	/// cleared on leaving the lobby or joining a room.
	/// </summary>
	public static string[] expectedUsers;
	/// <summary>
	/// Set by the background thread once a pause passes 30 seconds; on resume it makes
	/// OnApplicationPause call OnDisconnected instead of marking the player back.
	/// </summary>
	private bool timedOut;
	/// <summary>
	/// Lobby id remembered in OnJoinedRoom so TryRejoin can return to the same party after the
	/// match; null when nothing should be rejoined.
	/// </summary>
	private string gameLobbyToRejoin;
	/// <summary>
	/// One-shot callback run and cleared by ConsumeOnJoinedGameAction when a Photon room is joined.
	/// </summary>
	private static System.Action onJoinedGameAction;
	private Job leaveJob;
	/// <summary>
	/// Handle from SupportClass.StartBackgroundCalls; 0 means no background heartbeat is running.
	/// </summary>
	private byte backgroundUpdateThreadId;
	/// <summary>
	/// GameType.COUNT serves as the unset value, as in LobbyUpdateMessage.
	/// </summary>
	private GameType gameLobbyToRejoinType;
	public static LobbyManager _instance;
	/// <summary>
	/// Captured in OnApplicationPause so SendUpdateMessage can tell whether it runs on Unity's main
	/// thread or on the background heartbeat thread.
	/// </summary>
	private static System.Threading.Thread mainThread;
	public GameLobbyMenu gameLobbyMenu;
	/// <summary>
	/// Pending continuation from TryGameLobby, run once by whichever comes first: the immediate
	/// chat check, OnConnected or the 2 second timeout.
	/// </summary>
	private Action onConnected;
	/// <summary>
	/// Set by CreateOrJoinGameLobby and tested by OnSubscribed against each channel that subscribed
	/// successfully; it returns true, and is then cleared, only for the requested lobby id.
	/// </summary>
	private Func<string, bool> onJoinedGameLobby;

	[Serializable]
	public partial class GameLobbyInfo
	{
		/// <summary>
		/// Lobby id, which is also the chat channel name.
		/// </summary>
		public string id;
		/// <summary>
		/// Left null when describing this client's own lobby; filled with the inviter's display
		/// name for invites.
		/// </summary>
		public string playerName;
		public int occupancy;
		public int capacity;
		public GameType gameType;
		public bool inviteOnly;
		public bool botsOnly;

		public GameLobbyInfo(string playerName, string id, GameType gameType, int capacity, int occupancy, bool inviteOnly, bool botsOnly)
		{
			this.playerName = playerName;
			this.id = id;
			this.gameType = gameType;
			this.capacity = capacity;
			this.occupancy = occupancy;
			this.inviteOnly = inviteOnly;
			this.botsOnly = botsOnly;
		}
	}

	public partial class GameLobby
	{
		/// <summary>
		/// Members keyed by their id, rebuilt from received update messages rather than kept by any
		/// server.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, LobbyManager.PlayerInfo> players;
		/// <summary>
		/// Reused outgoing message; SendUpdateMessage overwrites all of its fields before each
		/// publish.
		/// </summary>
		public LobbyManager.LobbyUpdateMessage status;
		public IGameLobbyListener gameLobbyMenu;
		public int capacity;
		public string id;
		/// <summary>
		/// True from construction until the 2 second join check succeeds; while set, no heartbeats,
		/// culling, matchmaking or menu state events happen.
		/// </summary>
		public bool connecting;
		public float matchmakingCountdown;
		public bool inviteOnly;
		public GameType gameType;
		/// <summary>
		/// This client's own member id, read from PlayerPrefs.
		/// </summary>
		public string friendId;
		public bool joining;
		public bool ready;
		public bool fastMatchmake;
		public bool matchmaking;
		public bool wasMatchmaking;
		public bool away;
		public bool inviteOnlySet;
		public bool botsOnlySet;
		/// <summary>
		/// Time.time after which Service sends the next heartbeat; SendUpdateMessage pushes it one
		/// second ahead.
		/// </summary>
		public float nextPeriodicUpdate;
		public float nextPlayerCull;
		public bool wasJoining;
		public string headId;
		public string[] clothingIds;
		public bool botsOnly;

		public GameLobby (string id, GameType gameType, IGameLobbyListener gameLobbyMenu)
		{
			players = new Dictionary<string, PlayerInfo>();

			status = new LobbyUpdateMessage();

			this.id = id;
			connecting = true;
			this.gameType = gameType;
			switch (gameType) {
			case GameType.DUO:
				{
					// DUO and SQUAD have fixed sizes; every other type takes the server-side
					// maximum.
					capacity = 2;
				}
				break;
			case GameType.SQUAD:
				{
					capacity = 4;
				}
				break;
			default:
				{
					capacity = ServerSideSettings.CurrentSettings().MaxGameLobbyCapacity();
				}
				break;
			}

			this.gameLobbyMenu = gameLobbyMenu;
		}

		public bool IsFull ()
		{
			if (players.Count >= capacity) {
				return true;
			}

			return false;
		}

		public void ProcessUpdateMessage(LobbyUpdateMessage msg)
		{
			// Ignores messages that belong to another lobby id.
			if (!string.Equals (id, msg.id)) {
				return;
			}

			// A game name from another member means that member has already started the match, so
			// this client follows into the same room and skips the rest of the state processing.
			if (!string.IsNullOrEmpty (msg.gameName) && !string.Equals (msg.playerInfo.id, friendId)) {
                NetworkManagerTorrinex.Instance().JoinGame(msg.gameName, false, true, this);
				return;
			}

			bool dirty = false;

			// A member leaving still marks the state dirty even if it was not in the list.
			if (msg.playerInfo.remove) {
				if (players.ContainsKey (msg.playerInfo.id)) {
					players.Remove (msg.playerInfo.id);
				}
				dirty = true;
			} else {
				// Capacity follows whatever the latest message reports, so members converge on the
				// sender's value.
				if (capacity != msg.capacity) {
					capacity = msg.capacity;
					dirty = true;
				}

				if (!players.ContainsKey (msg.playerInfo.id)) {
					msg.playerInfo.Touch ();
					players.Add (msg.playerInfo.id, msg.playerInfo);
					dirty = true;
				} else {
					PlayerInfo pi = players[msg.playerInfo.id];
					// A known member is replaced only when ready or away changed; otherwise only
					// its timestamp is refreshed so CullPlayers keeps it.
					if (pi.ready != msg.playerInfo.ready || pi.away != msg.playerInfo.away) {
						msg.playerInfo.Touch ();
						players[msg.playerInfo.id] = msg.playerInfo;
						dirty = true;
					} else {
						players[msg.playerInfo.id].Touch ();
					}
				}
			}

			// Matchmaking runs when any present member is ready; fastMatchmake stays true only if
			// no present member is unready. For example, with two ready members and one unready
			// member who is not away, anyReady is true and fastMatchmake is false, so Service
			// counts down 30 seconds.
			bool anyReady = false;
			fastMatchmake = true;
			foreach (PlayerInfo pi in players.Values) {
				if (pi.ready && !pi.away) {
					anyReady = true;
				} else if (!pi.ready && !pi.away) {
					fastMatchmake = false;
				}

				if (anyReady && !fastMatchmake) {
					break;
				}
			}

			// No matchmaking in an empty lobby or before the join check has finished.
			if (players.Count == 0 || connecting) {
				anyReady = false;
			}

			matchmaking = anyReady;

			// Invite-only is taken from the first message received, and afterwards only from
			// messages where the sender explicitly toggled it.
			if (msg.setInviteOnly || !inviteOnlySet) {
				inviteOnly = msg.inviteOnly;
				dirty = true;
				inviteOnlySet = true;
			}

			if (msg.setBotsOnly || !botsOnlySet) {
				botsOnly = msg.botsOnly;
				dirty = true;
				botsOnlySet = true;
			}

			// GameType.COUNT in a message means no game type was set, so it never overrides the
			// local one.
			if (msg.gameType != GameType.COUNT && msg.gameType != gameType) {
				gameType = msg.gameType;
				dirty = true;
			}

			if (dirty) {
                // Publishes the lobby's size and flags as this client's status; playerName is left
                // null.
                var info = new LobbyManager.GameLobbyInfo(null, id, gameType, capacity, players.Count, inviteOnly, botsOnly);
                NetworkManagerTorrinex.Instance().UpdateStatus(info);

				if (gameLobbyMenu != null && !connecting) {
					gameLobbyMenu.OnGameLobbyStateChanged(this);
				}
			}
		}

		public void ForceLobbyStateChanged()
		{
			if (gameLobbyMenu != null && !connecting) {
				gameLobbyMenu.OnGameLobbyStateChanged(this);
			}
		}

		public void ProcessChatMessage(string sender, string msg)
		{
			if (gameLobbyMenu != null) {
				string senderName = null;
				bool isFriend = false;

				foreach (PlayerInfo pi in players.Values) {
					if (string.Equals (pi.id, sender)) {
						senderName = pi.name;

						if (string.Equals (pi.id, friendId)) {
							isFriend = true;
						}

						break;
					}
				}

				if (!string.IsNullOrEmpty (senderName)) {
					gameLobbyMenu.OnGameLobbyChatMessage (senderName, msg, isFriend);
				}
			}
		}

        /// <summary>
        /// Called every frame from LobbyManager.Update.
        /// </summary>
        public void Service()
        {
            if (!connecting && UnityEngine.Time.time > nextPeriodicUpdate)
            {
                SendUpdateMessage();
            }

            if (!connecting && UnityEngine.Time.time > nextPlayerCull)
            {
                CullPlayers();
            }
            
            if (!joining) {
				if (matchmaking) {
					if (!wasMatchmaking) {
						// The first frame of matchmaking starts the countdown at 5 seconds if
						// every present member is ready, or 30 seconds otherwise, and does not
						// tick yet.
						matchmakingCountdown = fastMatchmake ? 5f : 30f;
					} else {
						// Clamping to the current limit lets the countdown drop to 5 seconds when
						// the last member readies mid-count, but never raises it back.
						matchmakingCountdown = UnityEngine.Mathf.Min (matchmakingCountdown, fastMatchmake ? 5f : 30f);
                        matchmakingCountdown = UnityEngine.Mathf.Max(0f, matchmakingCountdown - UnityEngine.Time.deltaTime); 
					}

					// Max(0, ...) makes the countdown land on exactly 0, so the equality test
					// fires once it runs out.
					if (matchmakingCountdown == 0f) {
						joining = true;
					}

					if (gameLobbyMenu != null) {
						gameLobbyMenu.OnGameLobbyMatchmakingChanged (this);
					}

					// Returns before wasJoining is updated, so the join branch below runs on the
					// next frame.
					if (joining) {
						return;
					}
				} else if (wasMatchmaking) {
					if (gameLobbyMenu != null) {
						gameLobbyMenu.OnGameLobbyMatchmakingChanged (this);
					}
				}

				wasMatchmaking = matchmaking;
			} else if (!wasJoining) {
				string lowest = friendId;

				List<string> expectedUsers = new List<string>();

				foreach (string key in players.Keys) {
					// lowest stays equal to friendId only when no member key sorts before it, so
					// exactly one client, the lowest id, starts the game.
					if (string.Compare (friendId, key) > 0) {
						lowest = key;
					}

					if (!string.Equals (friendId, key)) {
                        expectedUsers.Add(key);
                    }
				}

				if (string.Equals (lowest, friendId)) {
                    // The starter records the other members and, once in a room, broadcasts the
                    // room name; the other members' ProcessUpdateMessage then joins that room.
                    LobbyManager.SetExpectedUsers(expectedUsers.ToArray());
                    LobbyManager.SetOnJoinedGameAction(() =>
                    {
                        SendUpdateMessage(false, PhotonNetwork.room.Name);
                    }); 

                    if (botsOnly) {
                        NetworkManagerTorrinex.Instance().CreateGame(true, this);
                    } else {
                        NetworkManagerTorrinex.Instance().JoinRandomGame(false, MatchmakingMode.SerialMatching, this);

                        var analyticsEvent = new Dictionary<string, object>() {
                            { "matchNum", GameController.matchesRun }
                        };
                        AnalyticsManager.CustomEvent("InitiatedJoinMatch", analyticsEvent);
                    }
				}
			}

			wasJoining = joining;
		}

		/// <summary>
		/// Each state change is published at once rather than waiting for the next heartbeat; the
		/// bool is PublishMessage's result.
		/// </summary>
		public bool Ready (bool ready)
		{
			this.ready = ready;

			return SendUpdateMessage (false);
		}

		public bool Away ()
		{
			away = true;
			ready = false;

			return SendUpdateMessage (false);
		}

		public bool Back ()
		{
			away = false;
			ready = false;

			return SendUpdateMessage (false);
		}

		/// <summary>
		/// Broadcasts remove=true so other members drop this player immediately instead of waiting
		/// for the 3 second cull.
		/// </summary>
		public void Leave ()
		{
			SendUpdateMessage (true);
		}

		/// <summary>
		/// Removes at most one expired member per call, and runs once a second, so several silent
		/// members disappear one per second.
		/// </summary>
		private void CullPlayers ()
		{
			string toRemove = string.Empty;

			foreach (KeyValuePair<string, PlayerInfo> p in players) {
				if (p.Key != null && p.Value.Expired ()) {
					toRemove = p.Key;
					break;
				}
			}

			if (!string.IsNullOrEmpty (toRemove)) {
				players.Remove (toRemove);

                LobbyManager.GameLobbyInfo info = new LobbyManager.GameLobbyInfo(null, id, gameType, capacity, players.Count, inviteOnly, botsOnly);
                NetworkManagerTorrinex.Instance().UpdateStatus(info);

				if (gameLobbyMenu != null && !connecting) {
					gameLobbyMenu.OnGameLobbyStateChanged(this);
				}
			}

			nextPlayerCull = UnityEngine.Time.time + 1f;
		}

		/// <summary>
		/// Copies all local state into status and publishes it as JSON on the lobby channel. This
		/// is called from the main thread and from the pause background thread.
		/// </summary>
		public bool SendUpdateMessage (bool remove = false, string gameName = null, bool setInviteOnly = false, bool setBotsOnly = false)
		{
			status.gameName = gameName;
			status.gameType = gameType;

			status.id = id;
			status.capacity = capacity;
			if (status.playerInfo == null) {
                status.playerInfo = new LobbyManager.PlayerInfo();
			}

			status.playerInfo.id = this.friendId;
			status.playerInfo.name = PhotonNetwork.player.NickName;
			status.playerInfo.headId = this.headId;
			status.playerInfo.clothingIds = this.clothingIds;
			status.playerInfo.ready = ready;
			status.playerInfo.away = away;
			status.playerInfo.remove = remove;
			status.setInviteOnly = setInviteOnly;
			status.setBotsOnly = setBotsOnly;
			status.inviteOnly = inviteOnly;
			status.botsOnly = botsOnly;

            // Unity's Time may only be read on the main thread, so the heartbeat timer is advanced
            // only there.
            if (Thread.CurrentThread == mainThread)
			{
                nextPeriodicUpdate = UnityEngine.Time.time + 1f;
			}

            return NetworkManagerTorrinex.Instance().PublishMessage(id, JsonUtility.ToJson(status));
		}

		public void ToggleInviteOnly ()
		{
			inviteOnly = !inviteOnly;
			// setInviteOnly tells receivers to adopt the new value, since otherwise they keep
			// their first-seen value.
			SendUpdateMessage (false, null, true);
		}

		public void ToggleBotsOnly ()
		{
			botsOnly = !botsOnly;
			SendUpdateMessage (false, null, false, true);
		}
	}

	[Serializable]
	public partial class PlayerInfo
	{
		/// <summary>
		/// The receiver accepts a state message only when this id equals the chat sender.
		/// </summary>
		public string id;
		public bool ready;
		public bool away;
		/// <summary>
		/// Time.time of the last message from this member.
		/// </summary>
		public float lastTouched;
		public string name;
		public bool remove;
		public string headId;
		public string[] clothingIds;

		public PlayerInfo()
		{
		}

		public void Touch ()
		{
			lastTouched = UnityEngine.Time.time;
		}

		public bool Expired()
		{
			// A member counts as gone after more than 3 seconds without a message; heartbeats
			// arrive every second, so about two may be missed.
			return UnityEngine.Time.time - lastTouched > 3f;
		}
	}

    [Serializable]
    public partial class LobbyUpdateMessage
    {
        public LobbyManager.PlayerInfo playerInfo;
        public GameType gameType;
        public string gameName;
        public int capacity;
        public string id;
        public bool setInviteOnly;
        public bool inviteOnly;
        public bool setBotsOnly;
        public bool botsOnly;

        public LobbyUpdateMessage()
        {
            // COUNT marks the game type as unset, so ProcessUpdateMessage ignores it.
            gameType = GameType.COUNT;
        }
    }

    [Serializable]
    public partial class GameLobbyInvite
	{
	public string id;
	public string displayName;

	}

	public LobbyManager ()
	{
		// COUNT means there is no lobby type to rejoin.
		gameLobbyToRejoinType = GameType.COUNT;
	}

	public static LobbyManager Instance ()
	{
		return _instance;
	}

	private void Start ()
	{
		// Kept across scene loads so lobby state survives going into a match and back.
		DontDestroyOnLoad (gameObject);

        NetworkManagerTorrinex.Instance().lobbyManager = this;

		_instance = this;
	}

	// Update is called once per frame
	private void Update ()
	{
		if (currentGameLobby != null) {
			currentGameLobby.Service ();
		}
	}

	/// <summary>
	/// True only when the friend is online and reports the same lobby id as the current lobby.
	/// </summary>
	public bool InMyLobby (NetworkManagerTorrinex.FriendStatus friendStatus)
	{
		if (currentGameLobby == null)
			return false;
		if (friendStatus == null || friendStatus.gameLobbyInfo == null)
			return false;
		if (!friendStatus.isOnline)
			return false;

		return string.Equals (currentGameLobby.id, friendStatus.gameLobbyInfo.id);
	}

	public static void SetOnJoinedGameAction (Action action )
	{
		onJoinedGameAction = action;
	}

	/// <summary>
	/// Clears the action after running it, so a later room join does not repeat it.
	/// </summary>
	public static void ConsumeOnJoinedGameAction ()
	{
		if (onJoinedGameAction != null) {
			onJoinedGameAction ();
		}
		onJoinedGameAction = null;
	}

	public static void SetExpectedUsers(string[] expectedUsers)
	{
		LobbyManager.expectedUsers = expectedUsers;
	}

	public static void ClearExpectedUsers()
	{
		LobbyManager.expectedUsers = null;
	}

    public void TryRejoin()
    {
        if (!string.IsNullOrEmpty(gameLobbyToRejoin))
        {
            TryGameLobby(gameLobbyToRejoin, false, gameLobbyToRejoinType);
        }
    }

	public void CreateSolosLobby ()
	{
		TryGameLobby (null, false, GameType.SOLO);
	}

	public void CreateDuosLobby ()
	{
		TryGameLobby (null, false, GameType.DUO);
	}

	public void CreateSquadsLobby ()
	{
		TryGameLobby (null, false, GameType.SQUAD);
	}

    /// <summary>
    /// Proceeds only from the start menu, or from the character menu after switching to start; from
    /// any other menu it returns without doing anything.
    /// </summary>
    public void TryGameLobby(string id = null, bool leaveIfEmpty = false, GameType gameType = GameType.COUNT)
	{
		switch (MenusManager.Instance().GetCurMenuType()) {
		case MenuType.START:
			break;
		case MenuType.CHARACTER:
			MenusManager.Instance().OpenMenu(MenuType.START);
			break;
		default:
			return;
		}

        // An explicit attempt replaces any pending rejoin.
        gameLobbyToRejoin = null;

		gameLobbyMenu.OnGameLobbyShow();
		gameLobbyMenu.OnGameLobbyConnecting();
		gameLobbyMenu.OnGameLobbyMatchmakingChanged(null);

		onConnected = () => {
			CreateOrJoinGameLobby(id, leaveIfEmpty, gameType);
		};

        if (NetworkManagerTorrinex.Instance().CanChat())
        {
			onConnected();
			onConnected = null;
		}
		else
		{
			NetworkManagerTorrinex.Instance().Connect_Chat();
			// If chat has not connected after 2 seconds, the attempt fails; OnConnected may
			// already have run and cleared onConnected, in which case nothing is repeated here.
			this.StartCoroutine(Timeout(2f, ()=>
            {
                // Check to see if we've connected...
                if (NetworkManagerTorrinex.Instance().CanChat())
                {
                    if (onConnected != null)
                    {
                        onConnected();
                    }
                    onConnected = null;
                } else
                {
                    onConnected = null;
                    gameLobbyMenu.OnGameLobbyFailed(Localizer.String("gr_297"));
                }
            }));
		}
	}

	/// <summary>
	/// Tells the other members, then leaves every lobby channel and clears this client's published
	/// status.
	/// </summary>
	public void LeaveGameLobby (bool andMatchmaking)
	{
		ClearExpectedUsers ();

		if (currentGameLobby != null) {
			currentGameLobby.Leave ();
		}
		currentGameLobby = null;

        NetworkManagerTorrinex.Instance().LeaveAllGameLobbies();

		gameLobbyMenu.OnGameLobbyHide(andMatchmaking);

        NetworkManagerTorrinex.Instance().UpdateStatus(null);
    }

	public void ReadyUnready ()
	{
		if (currentGameLobby != null) {
			currentGameLobby.Ready (!currentGameLobby.ready);
		}
	}

	public void ToggleInviteOnly ()
	{
		if (currentGameLobby != null) {
			currentGameLobby.ToggleInviteOnly ();
		}
	}

	public void ToggleBotsOnly ()
	{
		if (currentGameLobby != null) {
			currentGameLobby.ToggleBotsOnly ();
		}
	}

	/// <summary>
	/// Waits the given seconds, then runs the action.
	/// </summary>
	private IEnumerator Timeout(float waitTime, Action action)
	{
		yield return new WaitForSeconds(waitTime);
		if (action != null) {
			action();
		}
	}

	/// <summary>
	/// Polls check every period until totalTime has passed and runs success only if the final check
	/// also passes; the first failing check ends it with no success. With 2 and 0.5 it checks at
	/// roughly 0, 0.5, 1, 1.5 and 2 seconds.
	/// </summary>
	private IEnumerator PeriodicCheck(float totalTime, float period, Check check, Action success)
	{
		float timeout = UnityEngine.Time.time + totalTime;

		while (UnityEngine.Time.time < timeout) {
			if (check == null || !check ()) {
				yield break;
			}

			yield return new WaitForSeconds (period);
		}

		if (check != null && check () && success != null) {
			success ();
		}
	}

    public void CreateOrJoinGameLobby (string id, bool leaveIfEmpty, GameType gameType = GameType.COUNT)
	{
		if (string.IsNullOrEmpty (id)) {
            // An empty id creates a new lobby with a fresh short id.
            id = Util.CreateShortId();
		}

        NetworkManagerTorrinex.Instance().LeaveAllGameLobbies();

        onJoinedGameLobby = (string lobbyId) =>
        {
            if (string.Equals (lobbyId, id)) {
                currentGameLobby = new LobbyManager.GameLobby (lobbyId, gameType, gameLobbyMenu);
                currentGameLobby.friendId = PlayerPrefs.GetString ("friendId");
                currentGameLobby.headId = PlayerPrefs.GetString ("selectedHead");
                string[] clothingIds = new string[5];
                clothingIds[0] = PlayerPrefs.GetString ("selectedClothing_Head", string.Empty);
                clothingIds[1] = PlayerPrefs.GetString ("selectedClothing_Face", string.Empty);;
                clothingIds[2] = PlayerPrefs.GetString ("selectedClothing_Torso", string.Empty);;
                clothingIds[3] = PlayerPrefs.GetString ("selectedClothing_Legs", string.Empty);;
                clothingIds[4] = PlayerPrefs.GetString ("selectedClothing_Feet", string.Empty);;
                currentGameLobby.clothingIds = clothingIds;

                // For 2 seconds this client listens to the channel before announcing itself,
                // failing if the lobby is full by the other members' messages or has been cleared.
                this.StartCoroutine(PeriodicCheck(2f, 0.5f, () =>
                {
                    if (currentGameLobby == null || currentGameLobby.IsFull ())
                    {
                        NetworkManagerTorrinex.Instance().LeaveAllGameLobbies();
                        GameController.SelectedGameType = GameType.SOLO;
                        currentGameLobby = null;
                        gameLobbyMenu.OnGameLobbyFailed (Localizer.String ("gr_298"));
                        return false;
                    }

                    return true;
                },
                () =>
                {
                    if (currentGameLobby != null)
                    {
                        // When leaveIfEmpty is set, a lobby where no one else spoke within 2
                        // seconds counts as dead; this client's own Ready message is sent only
                        // after this point.
                        if (leaveIfEmpty && currentGameLobby.players.Count == 0)
                        {
                            NetworkManagerTorrinex.Instance().LeaveAllGameLobbies();
                            currentGameLobby = null;
                            GameController.SelectedGameType = GameType.SOLO;
                            gameLobbyMenu.OnGameLobbyFailed(Localizer.String ("gr_299"));
                            return;
                        }


                        gameLobbyMenu.OnGameLobbyConnected();
                        GameController.SelectedGameType = currentGameLobby.gameType;
                        // Only now do heartbeats, culling and matchmaking start, and Ready(false)
                        // announces this member.
                        currentGameLobby.connecting = false;
                        currentGameLobby.Ready(false);
                    } else
                    {
                        NetworkManagerTorrinex.Instance().LeaveAllGameLobbies();
                    }
                }));

                return true;
            }

            return false;
        };

        NetworkManagerTorrinex.Instance().JoinGameLobby(id);

        this.StartCoroutine(Timeout(2f, () =>
        {
            NetworkManagerTorrinex.Instance().IsInGameLobby(id);
        }));
    }

	public char FilterGameLobbyIdInput(char inputChar)
    {
		return Util.FilterShortIdInput (inputChar);
	}

	public bool InviteOnly ()
	{
		if (currentGameLobby == null) {
			return false;
		}
		
		return currentGameLobby.inviteOnly;
	}

	public void InviteFriend (string friendId)
	{
		if (currentGameLobby != null) {
			GameLobbyInvite invite = new GameLobbyInvite ();
			invite.id = currentGameLobby.id;
			invite.displayName = PlayerPrefs.GetString("playerName");

            // Sent as a private chat message; the receiver's OnPrivateMessage parses it back into
            // a GameLobbyInvite.
            NetworkManagerTorrinex.Instance().SendPrivateMessage(friendId, JsonUtility.ToJson(invite));
		}
	}

	public override void OnJoinedRoom ()
	{
		// For the member that started the join, this broadcasts the room name to the lobby.
		ConsumeOnJoinedGameAction ();

        // keep around so we can rejoin...
        if (currentGameLobby != null)
        {
            gameLobbyToRejoin = currentGameLobby.id;
            gameLobbyToRejoinType = currentGameLobby.gameType;
        }
        else
        {
            gameLobbyToRejoin = null;
        }

        // Leaves the lobby 5 seconds after entering the room; OnLeftRoom kills this job if the
        // room is left first.
        leaveJob = new Job(WaitThenLeave(5f), true);

        ClearExpectedUsers ();
    }

	public override void OnLeftRoom ()
	{
		// Stops the delayed leave, since leaving the room already leaves the lobby.
		if (leaveJob != null) {
			leaveJob.Kill ();
		}
		leaveJob = null;

		LeaveGameLobby (true);
	}

    private IEnumerator WaitThenLeave(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		LeaveGameLobby (true);
	}

	private void ProcessInvite (GameLobbyInvite invite)
	{
		// Invites are ignored while already in a lobby.
		if (currentGameLobby == null) {
			NetworkManagerTorrinex.FriendStatus fs = new NetworkManagerTorrinex.FriendStatus (true, null, invite.displayName, null, null, false, string.Empty);
			// COUNT and zero sizes are used because an invite carries only an id and a display
			// name.
			fs.gameLobbyInfo = new LobbyManager.GameLobbyInfo(invite.displayName, invite.id, GameType.COUNT, 0,0,false, false);
			JoinGamePromptController.Instance().DoFriendPrompt (fs, invite.id);
		}
	}

	public void DebugReturn (DebugLevel debugLevel, string message)
	{
	}

	public void OnChatStateChange (ChatState state)
	{
	}

	public void OnPrivateMessage (string sender, object message, string channelName)
	{
		// Private messages are ignored in offline mode.
		if (NetworkManagerTorrinex.IsInOfflineMode() || PhotonNetwork.offlineMode)
		{
			return;
		}

		try
		{
			// Messages that fail to parse are dropped by the catch below.
			GameLobbyInvite invite = JsonUtility.FromJson<GameLobbyInvite>((string)message);
			if (invite != null) {
				ProcessInvite (invite);
			}
		}
		catch {
			// swallow exceptions to prevent crashes
		}
	}

	public void OnStatusUpdate (string user, int status, bool gotMessage, object message)
	{
	}

	public void OnConnected ()
	{		
		if (onConnected != null) {
			onConnected();
		}
		onConnected = null;
	}

	public void OnDisconnected ()
	{
		if (currentGameLobby != null) {
			currentGameLobby.Leave ();
		}
		currentGameLobby = null;
        
		NetworkManagerTorrinex.Instance().LeaveAllGameLobbies();

		// The failure text depends on whether the disconnect came from the 30 second background
		// timeout.
		gameLobbyMenu.OnGameLobbyFailed (Localizer.String(timedOut ? "gr_300" : "gr_297"));
		timedOut = false;
	}

	public void OnSubscribed (string[] channels, bool[] results)
	{
		// results[i] is the outcome for channels[i]; only the first successful subscription that
		// the callback accepts is handled.
		for (int i = 0; i < channels.Length; ++i) {
			if (results[i] && onJoinedGameLobby != null) {
				if (onJoinedGameLobby(channels [i])) {
					onJoinedGameLobby = null;
					return;
				}
			}
		}
	}
		
	public void OnUnsubscribed(string[] channels)
	{
		if (currentGameLobby != null) {
			foreach (string channel in channels) {
                if (string.Equals(channel, currentGameLobby.id))
                {
					// Losing the lobby's channel drops the local lobby without telling the menu.
					currentGameLobby = null;
				} 
			}
		} 
	}

	public void OnGetMessages (string channelName, string[] senders, object[] messages)
	{
		if (currentGameLobby != null && string.Equals (channelName, currentGameLobby.id)) {
			LobbyUpdateMessage update = null;

			for (int i = 0; i < senders.Length; ++i) {
				try {
					// Text that is not a state message in JSON throws here and falls through to
					// chat handling.
					update = JsonUtility.FromJson<LobbyUpdateMessage> ((string)messages [i]);
					// swallow exceptions for robustness
				} catch {
					update = null;
				}

				if (update != null) {
					// A state message is applied only when it describes its own sender, so no
					// member can change another member's entry.
					if (update.playerInfo != null && string.Equals (update.playerInfo.id, senders[i])) {
						currentGameLobby.ProcessUpdateMessage (update);
					}
				} else {
					// Chat text reaches the menu only if the sender is a known member.
					currentGameLobby.ProcessChatMessage (senders[i], (string)messages [i]);
				}

				update = null;
			}
		}
	}

	private void OnApplicationPause (bool pause)
	{
		// Also captured on focus changes, which route through here.
		mainThread = Thread.CurrentThread;

		if (currentGameLobby != null) {
			if (pause) {
				// Other members see this player as away and not ready, which can shorten or stop
				// the countdown.
				currentGameLobby.Away ();
			} else if (!timedOut) {
				currentGameLobby.Back ();
			}
		}

		if (timerToStopUpdatesInBackground == null) {
			timerToStopUpdatesInBackground = new System.Diagnostics.Stopwatch();
		}
		// Reset clears the elapsed time, so each pause measures its own 30 seconds.
		timerToStopUpdatesInBackground.Reset ();
		if (pause) {
			timerToStopUpdatesInBackground.Start ();
		} else {
			timerToStopUpdatesInBackground.Stop ();
		}

        if (backgroundUpdateThreadId != 0)
        {
            // Any previous background heartbeat is stopped before a new one is started or on
            // resume.
            SupportClass.StopBackgroundCalls(backgroundUpdateThreadId);
            backgroundUpdateThreadId = 0;
        }
		if (pause) {
            // Calls DoBackgroundUpdate every 1000 ms on a Photon SupportClass thread while the
            // main loop is paused; returning false ends the calls.
            backgroundUpdateThreadId = SupportClass.StartBackgroundCalls(DoBackgroundUpdate, 1000, "LobbyManager Update Thread");
			timedOut = false;
		} else if (timedOut) {
			// After a timed-out pause this client has stopped sending heartbeats, so it treats the
			// lobby as lost instead of marking the player back.
			OnDisconnected ();
		}
	}

	/// <summary>
	/// Runs on the background thread; it returns the publish result to keep the calls going, or
	/// false once 30000 ms have passed or there is no lobby.
	/// </summary>
	private bool DoBackgroundUpdate()
	{
		if (timerToStopUpdatesInBackground != null && currentGameLobby != null) {
			if (timerToStopUpdatesInBackground.ElapsedMilliseconds >= 30000) {
				timedOut = true;
				return false;
			} else {
				return currentGameLobby.SendUpdateMessage ();
			}
		}

		return false;
	}

	public void ForceLobbyStateChanged()
	{
		if (currentGameLobby != null) {
			currentGameLobby.ForceLobbyStateChanged ();
		}
	}

	private void OnApplicationFocus (bool focus)
	{
		// Losing focus is handled the same way as a pause.
		OnApplicationPause (!focus);
	}

	/// <summary>
	/// A condition polled by PeriodicCheck.
	/// </summary>
	public delegate bool Check();
}
