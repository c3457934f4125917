using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using ExitGames.Client.Photon.Chat;
using VoxelBusters.NativePlugins;

public partial class NetworkManagerTorrinex : Photon.PunBehaviour, IChatClientListener
{
    private ExitGames.Client.Photon.Chat.ChatClient chatClient;
    public NetworkManagerTorrinex.FriendsList friendsList;
    public LobbyManager lobbyManager;
    private static bool stealthMode;
    private int connectionAttempts;
    public static E_REGION serverRegion;
    private ExitGames.Client.Photon.Hashtable offlineCustomProperties;
    private float nextChatUpdate;
    private bool joiningFriendGame;
    private Job waitConnectJob;

    private static NetworkManagerTorrinex networkManager;
    public string gameVersion = "0.1";
    private string splitPlayGameVersion; //used in test mode
    private List<string> friendsToAdd = new List<string>();
    private Dictionary<string, FriendStatus> friendStatuses = new Dictionary<string, FriendStatus>();
    public Text regionText;
    private Action onConnect;
    public static Action<Dictionary<string, FriendStatus>> onFriendStatusesChanged;

    [System.Serializable]
    public partial class FriendStatus
    {
        public bool isOnline;
        public string displayName;
        public LobbyManager.GameLobbyInfo gameLobbyInfo;
        public string gameVersion;
        public string roomName;
        public string friendId;
        public bool joinable;
        public int playersLeft;

        public FriendStatus(bool isOnline, string friendId, string displayName, string gameVersion, LobbyManager.GameLobbyInfo gameLobbyInfo = null, bool joinable = false, string roomName = "")
        {
            this.isOnline = isOnline;
            this.friendId = friendId;
            this.displayName = displayName;
            this.gameVersion = gameVersion;
            this.joinable = joinable;
            this.roomName = roomName;
            this.gameLobbyInfo = gameLobbyInfo;
            // Takes the local player's remaining count at construction, not the friend's, so every
            // status sent carries the sender's value.
            this.playersLeft = MatchManager.PlayersLeft();
        }

        /// <summary>
        /// Invitable only when online and in neither a chat lobby nor a room.
        /// </summary>
        public bool CanBeInvited()
        {
            if (!isOnline || InGameLobby() || Ingame())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A lobby counts only with a non-empty id.
        /// </summary>
        public bool InGameLobby()
        {
            if (!isOnline || gameLobbyInfo == null || string.IsNullOrEmpty(gameLobbyInfo.id))
            {
                return false;
            }
            return true;
        }

        public bool Ingame()
        {
            if (isOnline && !string.IsNullOrEmpty(roomName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An empty version counts as a match; per the existing note, such a status should not be
        /// joinable anyway.
        /// </summary>
        public bool VersionMatch()
        {
            if (string.IsNullOrEmpty(gameVersion))
            {
                return true; //its just i a lobby, and joinable should be false anyway
            }
            return string.Equals(gameVersion, NetworkManagerTorrinex.Instance().GameVersion());
        }
    }

    [System.Serializable]
    public partial class FriendsList
    {
        public string[] friendIdsToNotify;
        public string[] friendIds;

        public FriendsList()
        {
            friendIds = new string[0];
            friendIdsToNotify = new string[0];
        }

        public bool Contains(string id)
        {
            for (var i = 0; i < friendIds.Length; i++)
            {
                if (string.Equals(friendIds[i], id))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false and leaves the list unchanged for a duplicate id; arrays are rebuilt so
        /// JsonUtility can serialize them.
        /// </summary>
        public bool Add(string id)
        {
            for (var i = 0; i < friendIds.Length; i++)
            {
                if (string.Equals(friendIds[i], id))
                {
                    return false;
                }
            }

            List<string> modifiedList = new List<string>(friendIds);
            modifiedList.Add(id);
            friendIds = modifiedList.ToArray();
            return true;
        }

        /// <summary>
        /// Removes only the first match; ids missing from the list are ignored.
        /// </summary>
        public void Remove(string id)
        {
            List<string> modifiedList = new List<string>(friendIds);
            modifiedList.Remove(id);
            friendIds = modifiedList.ToArray();
        }

        public bool ContainsNotify(string id)
        {
            for (var i = 0; i < friendIdsToNotify.Length; i++)
            {
                if (string.Equals(friendIdsToNotify[i], id))
                {
                    return true;
                }
            }
            return false;
        }

        public bool AddNotify(string id)
        {
            for (var i = 0; i < friendIdsToNotify.Length; i++)
            {
                if (string.Equals(friendIdsToNotify[i], id))
                {
                    return false;
                }
            }

            List<string> modifiedList = new List<string>(friendIdsToNotify);
            modifiedList.Add(id);
            friendIdsToNotify = modifiedList.ToArray();
            return true;
        }

        public void RemoveNotify(string id)
        {
            List<string> modifiedList = new List<string>(friendIdsToNotify);
            modifiedList.Remove(id);
            friendIdsToNotify = modifiedList.ToArray();
        }

        public void RemoveNotifies(List<string> notifies)
        {
            List<string> modifiedList = new List<string>(friendIdsToNotify);
            modifiedList.RemoveAll(s => { return notifies.Contains(s); });
            friendIdsToNotify = modifiedList.ToArray();
        }

        public bool HaveFriendsToNotify()
        {
            return friendIdsToNotify.Length > 0;
        }
    }

    public static NetworkManagerTorrinex Instance()
    {
        return networkManager;
    }

    void Awake()
    {
        // Region defaults to 0 when no preference is saved; the cast assumes the stored int is a
        // valid E_REGION.
        serverRegion = (E_REGION)PlayerPrefs.GetInt("serverRegion", 0);
        splitPlayGameVersion = gameVersion;
        // With crossPlay off, the Photon game version gets an "and" suffix so these clients land
        // in a separate pool from cross-play clients.
        if (!ServerSideSettings.CurrentSettings().crossPlay)
        {
            splitPlayGameVersion = string.Format("{0}and", gameVersion); // android version specifically. Have to have different game versions for photon, since the ios version as synced lobbies doesnt have access to player properties of a room. So need to connect to one region and create rooms every time.
        }

        networkManager = this;
        PhotonNetwork.BackgroundTimeout = 3.0f;
        // An empty or missing pref makes FromJson return null, which the next check replaces with
        // an empty list.
        friendsList = JsonUtility.FromJson<FriendsList>(PlayerPrefs.GetString("friendsList"));
        if (friendsList == null)
        {
            friendsList = new FriendsList();
        }
        // Cached statuses are loaded but forced offline and not joinable, since they date from a
        // previous session.
        foreach (var f in friendsList.friendIds)
        {
            friendsToAdd.Add(f);
            string friendStatusString = string.Format("friendStatus:{0}", f);
            if (PlayerPrefs.HasKey(friendStatusString))
            {
                FriendStatus f_stat = JsonUtility.FromJson<FriendStatus>(PlayerPrefs.GetString(friendStatusString));
                if (f_stat != null)
                {
                    f_stat.isOnline = false;
                    f_stat.joinable = false;
                    friendStatuses[f] = f_stat;
                    continue;
                }
            }
            // Friends with no readable cached status get an offline placeholder named "unknown".
            friendStatuses[f] = new FriendStatus(false, f, "unknown", string.Empty);
        }
    }

    void Start()
    {
        
        DontDestroyOnLoad(gameObject);
        Connect();
    }

    private float nextPhotonKeepAlive = 10f;
    private float nextChatKeepAlive = 15f;
    private void Update()
    {

        if (chatClient != null)
        {
            chatClient.Service(); // needs to be called regularly! if you're using both clients, devide the calls wisely.
        }

        // Friend sync runs every 5 seconds while chat works and retries every 0.5 seconds while it
        // does not.
        if (Time.time > nextChatUpdate)
        {
            if (chatClient != null && chatClient.CanChat)
            {
                // Pending adds are cleared only if AddFriends accepts them; otherwise they are
                // retried on the next tick.
                if (friendsToAdd.Count > 0 && chatClient.AddFriends(friendsToAdd.ToArray()))
                {
                    friendsToAdd.Clear();
                }
                if (friendsList.HaveFriendsToNotify())
                {
                    FriendStatus f = new FriendStatus(true, PlayerPrefs.GetString("friendId"), PlayerPrefs.GetString("playerName"), Instance().GameVersion());
                    FriendStatus friendStatus;
                    List<string> notifiesToRemove = null;
                    // The introduction is sent only to friends currently seen online; offline
                    // friends stay in the notify list until a later tick finds them online.
                    foreach (var friendId in friendsList.friendIdsToNotify)
                    {
                        friendStatus = null;
                        // friendStatus is reset each pass so a failed lookup cannot reuse the
                        // previous friend's value.
                        if (friendStatuses.TryGetValue(friendId, out friendStatus) && friendStatus.isOnline)
                        {
                            if (chatClient.SendPrivateMessage(friendId, JsonUtility.ToJson(f))) //like messages, this will return false if there is some issue. That might be a good time to retry.
                            {
                                if (notifiesToRemove == null)
                                {
                                    notifiesToRemove = new List<string>();
                                }
                                notifiesToRemove.Add(friendId);
                            }
                        }
                    }
                    // Notify entries are removed and persisted only after successful sends, so a
                    // failed send leaves the friend queued for retry.
                    if(notifiesToRemove != null && notifiesToRemove.Count > 0){
                        friendsList.RemoveNotifies(notifiesToRemove);
                        PlayerPrefs.SetString("friendsList", JsonUtility.ToJson(friendsList));
                    }
                }
                nextChatUpdate = Time.time + 5f;
            }
            else
            {
                nextChatUpdate = Time.time + .5f;
            }
        }

        // The Photon and chat keep-alives share one else-if, so on a frame where the Photon check
        // is due the chat check is skipped until a later frame.
        if (Time.time > nextPhotonKeepAlive)
        {
            if (ServerSideSettings.CurrentSettings().networkKeepAlive && !PhotonNetwork.connected)
            {
                Connect();
            }
            // The Photon check runs every 7 seconds and the chat check every 5 seconds, each only
            // when its server-side setting is on.
            nextPhotonKeepAlive = Time.time + 7f;
        } else if (Time.time > nextChatKeepAlive)
        {
            if (ServerSideSettings.CurrentSettings().chatKeepAlive && PhotonNetwork.connected)
            {
                if (chatClient == null || !chatClient.CanChat)
                {
                    Connect_Chat();
                }
            }
            nextChatKeepAlive = Time.time + 5f;
        }
    }

    IEnumerator MasterPrint()
    {
        //DO NOT TURN COROUTINE BACK ON. It spams print, which is unneccesary.
        while (true)
        {
            yield return Util.WaitForSeconds(3f);
            if (PhotonNetwork.masterClient != null)
            {
                DebugWindow.PrintMessage(string.Format("MASTER {0}", PhotonNetwork.masterClient.NickName), Color.Lerp(Color.yellow, Color.red, 0.5f));
            }
        }
    }

    public string GameVersion()
    {
        if (ServerSideSettings.CurrentSettings().crossPlay)
        {
            return gameVersion;
        }
        return splitPlayGameVersion;
    }

    public void ChangeRegion(E_REGION region)
    {
        if(region == serverRegion)
        {
            // Nothing to do
            return;
        }
        serverRegion = region;
        PlayerPrefs.SetInt("serverRegion", (int)serverRegion);
        StartCoroutine(_changeRegion());
    }
    bool _changingRegion = false;
    /// <summary>
    /// The _changingRegion flag makes a second call a no-op while one is running; the region is
    /// already saved by ChangeRegion, so the later change still applies on the next connect.
    /// </summary>
    IEnumerator _changeRegion()
    {
        if (_changingRegion)
        {
            yield break; // Change is already in progress
        }
        _changingRegion = true;
        // If we're not in a room, attempt to reconnect to put us into the new region
        if (PhotonNetwork.connected && !PhotonNetwork.inRoom)
        {
            // WARNING: If a match actually starts while we are doing this(waiting to disocnnect/connect), we won't change region
            PhotonNetwork.Disconnect();
            // Wait up to 5 seconds for a clean disconnect
            float timeout = Time.time + 5f;
            // Polls once a second, so the wait lasts at least 1 second and at most about 5
            // seconds.
            while (Time.time < timeout)
            {
                yield return Util.WaitForSeconds(1f);
                if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
                {
                    break;
                }
            }
            
            // Reconnect for our change to have an effect
            if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
            {
                Connect();
            }
        }
        _changingRegion = false;
    }

    public void Connect()
    {
        // Connect always routes to offline mode with stealth off, so callers that "connect" end up
        // offline unless ExitOfflineMode runs later; the cloud connection path lives in Connect1.
        EnterOfflineMode();
    }

        /// <summary>
        /// Start the connection process. 
        /// - If already connected, we cancel
        /// - if not yet connected, Connect this application instance to Photon Cloud Network
        /// </summary>
        public void Connect1()
    {
        Debug.Log("标识100");
        // we want to connect join a room, but we might need to wait until Photon connects us to the Cloud (first off)
       
        Util.Log("CONNECTING");
        // Only the Connected state short-circuits; calling during Connecting starts another
        // attempt.
        if(PhotonNetwork.connectionState == ConnectionState.Connected)
        {
            Debug.Log("标识101");
            Util.LogFormat("Cancelling connect because photon already connected");
            return;
        }
       
        // Track our connection attempts
        connectionAttempts++;
        Util.LogFormat("Connection attempt {0}", connectionAttempts.ToString());
        DebugWindow.PrintMessage(string.Format("PHOTON Connection attempt {0}", connectionAttempts.ToString()), Color.cyan);

        // Set up auth values so we can print out our connection stats in the console
        PhotonNetwork.AuthValues = new AuthenticationValues();
        PhotonNetwork.AuthValues.UserId = PlayerPrefs.GetString("friendId");

        // Blow away our region preference
        PlayerPrefs.DeleteKey("PUNCloudBestRegion");

        // Region values outside these five cases make no connect call at all.
        switch (serverRegion)
        {
            case E_REGION.AUTO:
                PhotonNetwork.ConnectUsingSettings(splitPlayGameVersion);
                break;
            case E_REGION.US:
                PhotonNetwork.ConnectToRegion(CloudRegionCode.us, splitPlayGameVersion);
                break;
            case E_REGION.EU:
                PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, splitPlayGameVersion);
                break;
            case E_REGION.ASIA:
                PhotonNetwork.ConnectToRegion(CloudRegionCode.asia, splitPlayGameVersion);
                break;
            case E_REGION.SA:
                PhotonNetwork.ConnectToRegion(CloudRegionCode.sa, splitPlayGameVersion);
                break;
        }
    }

    public void Connect_Chat()
    {
        // The client is built once and reused; later calls only reconnect it.
        if (chatClient == null)
        {
            chatClient = new ChatClient(this);
            chatClient.UseBackgroundWorkerForSending = true; // just send all the time (until disconnecting explicitly)
        }

        // Reconnects only when chat does not work, disconnecting first to clear any half-open
        // session; the chat region is always set to US regardless of the game region.
        if (!chatClient.CanChat)
        {
            chatClient.Disconnect();
            chatClient.ChatRegion = "US";
            chatClient.Connect("YOUR_PHOTON_CHAT_APP_ID", "dinosRoyale", new ExitGames.Client.Photon.Chat.AuthenticationValues(PlayerPrefs.GetString("friendId")));
        }
    }

    public bool CanChat()
    {
        if(chatClient != null && chatClient.CanChat)
        {
            return true;
        }
        return false;
    }

    //used by both chat and game lobby
    public void LeaveAllGameLobbies()
    {
        if (chatClient != null)
        {
            chatClient.Unsubscribe(new List<string>(chatClient.PublicChannels.Keys).ToArray());
        }
    }

    //used by both AR mode and game lobby
    public void JoinGameLobby(string id)
    {
        if (chatClient != null)
        {
            chatClient.Subscribe(new string[] { id });
        }
    }

    public bool IsInGameLobby(string id)
    {
        if (chatClient != null && chatClient.PublicChannels.ContainsKey(id))
        {
            return true;
        }
        return false;
    }

    //Doesnt switch for AR as they share the same account
    public void JoinArChat(string addr)
    {
        if (chatClient != null)
        {
            chatClient.Subscribe(new string[] { addr });
        }
    }

    public void LeaveArChat(string addr)
    {
        if (chatClient != null)
        {
            chatClient.Unsubscribe(new string[] { addr });
        }
    }

    public bool PublishMessage(string chan, string msg)
    {
        return (chatClient != null && chatClient.CanChat && chatClient.PublishMessage(chan, msg));
    }

    /// <summary>
    /// Joinable only for an open, visible room that is not invite-only and not in AR mode; roomName
    /// is set in any room, so friends can see the player is in a game even when they cannot join.
    /// </summary>
    public void UpdateStatus(LobbyManager.GameLobbyInfo currentGameLobbyInfo = null)
    {
        if (chatClient != null && chatClient.CanChat)
        {
            FriendStatus f = new FriendStatus(!IsInOfflineMode(), PlayerPrefs.GetString("friendId"), PlayerPrefs.GetString("playerName"), GameVersion(), currentGameLobbyInfo,
                PhotonNetwork.room != null && PhotonNetwork.room.IsOpen && PhotonNetwork.room.IsVisible && !LobbyManager.Instance().InviteOnly(), PhotonNetwork.room == null ? string.Empty : PhotonNetwork.room.Name);
            if (ArMatchManager.inArMode)
            {
                f.joinable = false;
            }
            string sendableSatus = JsonUtility.ToJson(f);
            // The status is set only when serialization yields text, so a failed serialization
            // leaves the last published status in place.
            if (!string.IsNullOrEmpty(sendableSatus))
            {
                chatClient.SetOnlineStatus(ChatUserStatus.Online, sendableSatus);
            }
        }
    }

    public bool IsFriend(string friendId)
    {
        return friendsList.Contains(friendId);
    }

    /// <summary>
    /// Only online friends with a lobby id and capacity above zero are listed; the lobby info
    /// objects are shared and get the friend's display name written into them.
    /// </summary>
    public List<LobbyManager.GameLobbyInfo> FriendLobbyInfos()
    {
        List<LobbyManager.GameLobbyInfo> infos = new List<LobbyManager.GameLobbyInfo>();
        foreach (var pair in friendStatuses)
        {
            if (pair.Value.isOnline && pair.Value.gameLobbyInfo != null && 
                !string.IsNullOrEmpty(pair.Value.gameLobbyInfo.id) && pair.Value.gameLobbyInfo.capacity > 0)
            {
                pair.Value.gameLobbyInfo.playerName = pair.Value.displayName;
                infos.Add(pair.Value.gameLobbyInfo);
            }
        }
        return infos;
    }

    public void SendPrivateMessage(string userId, string msg){
        if (chatClient != null && chatClient.CanChat)
        {
            chatClient.SendPrivateMessage(userId, msg);
        }
    }

    /// <summary>
    /// A new friend is sent our status right away and also queued for notify, so Update resends it
    /// once the friend is seen online.
    /// </summary>
    public void AddFriend(string friendId, string displayName = null)
    {
        if (friendsList.Contains(friendId))
        {
            // Do nothing, button shouldnt have been pressable anyway
            return;
        }
        if (friendsList.Add(friendId))
        {
            // If we didnt already have the friends name, send a message
            FriendStatus f = new FriendStatus(true, PlayerPrefs.GetString("friendId"), PlayerPrefs.GetString("playerName"), Instance().GameVersion());
            // Sent only when chat is available; the notify entry below resends it later otherwise.
            SendPrivateMessage(friendId, JsonUtility.ToJson(f));
            friendsList.AddNotify(friendId);
        }
        PlayerPrefs.SetString("friendsList", JsonUtility.ToJson(friendsList));

        // Set something to tell other friends they aren't in game lobby
        string friendStatusString = string.Format("friendStatus:{0}", friendId);
        FriendStatus friendStatus = new FriendStatus(false, friendId, "unknown", string.Empty);
        if (!string.IsNullOrEmpty(displayName))
        {
            friendStatus.displayName = displayName;
        }
        // An existing cached status takes precedence over the supplied display name.
        if (PlayerPrefs.HasKey(friendStatusString))
        {
            FriendStatus storedFS = JsonUtility.FromJson<FriendStatus>(PlayerPrefs.GetString(friendStatusString));
            if (storedFS != null)
            {
                friendStatus = storedFS;
            }
        }
        //another store for callback
        friendStatuses[friendId] = friendStatus;
        PlayerPrefs.SetString(friendStatusString, JsonUtility.ToJson(friendStatus));
        friendsToAdd.Add(friendId);
        OnFriendStatusesChanged();

        LobbyManager.Instance().ForceLobbyStateChanged(); //force a state update incase we are on the play menu. If we are in a lobby, we set it elsewhere, but its wont do any harm
    }

    private void OnFriendStatusesChanged()
    {
        if(onFriendStatusesChanged != null)
        {
            onFriendStatusesChanged.Invoke(friendStatuses);
        }
    }

    /// <summary>
    /// Removes the friend from both lists and deletes the cached status so the friend will not be
    /// restored on the next Awake.
    /// </summary>
    public void RemoveFriend(string friendId)
    {
        friendsList.Remove(friendId);
        friendsList.RemoveNotify(friendId);
        PlayerPrefs.SetString("friendsList", JsonUtility.ToJson(friendsList));

        //remove stored display name
        string friendStatusString = string.Format("friendStatus:{0}", friendId);
        PlayerPrefs.DeleteKey(friendStatusString);
        friendStatuses.Remove(friendId);
        OnFriendStatusesChanged();
    }

    public void ForceFriendStatusesUpdate()
    {
        // This function is mostly a hack to bypass a necessary refactor to get the new EmptyState to update
        OnFriendStatusesChanged();
    }

    public void InviteFriend()
    {
        NativeShare share = new NativeShare();
        // The player name is URL-escaped but the friend id is inserted as it is, so the link works
        // only for ids that are already URL-safe.
        share.SetText(string.Format("{0}\n{1}", Localizer.String("gr_267"), string.Format("https://invite.example/dinosroyale.html?friendId={0}&displayName={1}", PlayerPrefs.GetString("friendId"), WWW.EscapeURL(PlayerPrefs.GetString("playerName")))));
        share.Share();
    }
    void FinishedInvite(eShareResult _result)
    {

    }

    #region IChatClientListener

    public void DebugReturn(ExitGames.Client.Photon.DebugLevel debugLevel, string message)
    {
        if (lobbyManager != null)
        {
            lobbyManager.DebugReturn(debugLevel, message);
        }
    }

    public void OnDisconnected()
    {
        if (lobbyManager != null)
        {
            lobbyManager.OnDisconnected();
        }
    }

    /// <summary>
    /// Forwards to the lobby manager's OnDisconnected rather than an OnConnected handler.
    /// </summary>
    public void OnConnected()
    {
        if (lobbyManager != null)
        {
            lobbyManager.OnDisconnected();
        }
        UpdateStatus();
        // Every friend is re-queued on connect, since the new chat session needs the friend list
        // sent again.
        friendsToAdd.AddRange(friendsList.friendIds);
    }

    public void OnChatStateChange(ChatState state)
    {
        if (lobbyManager != null)
        {
            lobbyManager.OnChatStateChange(state);
        }
    }

    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        Util.LogFormat("Get messages for channel {0}", channelName);
        if (lobbyManager != null)
        {
            lobbyManager.OnGetMessages(channelName, senders, messages);
        }
        if (ArMatchManager.inArMode)
        {
            ArModeController am = ArModeController.Instance;
            if (am != null)
            {
                am.OnGetMessages(channelName, senders, messages);
            }
        }
    }

    /// <summary>
    /// Messages from a stranger are taken as add-me requests: a readable FriendStatus adds the
    /// sender, and unreadable payloads are ignored by the empty catch.
    /// </summary>
    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        if (string.Equals(sender, PlayerPrefs.GetString("friendId")))
        {
            // We dont care about messages from ourselves
            return;
        }
        if (!friendsList.Contains(sender))
        {
            // unsollicited add me request
            try
            {
                FriendStatus friend = JsonUtility.FromJson<FriendStatus>((string)message);
                if (friend != null)
                {
                    // AddFriend saves a placeholder status and sends our introduction; the next
                    // lines overwrite that placeholder with the sender's own status.
                    AddFriend(sender, friend.displayName);
                    friendStatuses[sender] = friend;
                    string friendStatusString = string.Format("friendStatus:{0}", sender);
                    PlayerPrefs.SetString(friendStatusString, (string)message);
                    OnFriendStatusesChanged();
                }
            }
            catch { }
            UpdateStatus(); //testing
        }

        if (lobbyManager != null)
        {
            lobbyManager.OnPrivateMessage(sender, message, channelName);
        }
    }
    public void OnSubscribed(string[] channels, bool[] results)
    {
        if (lobbyManager != null)
        {
            lobbyManager.OnSubscribed(channels, results);
        }
    }

    public void OnUnsubscribed(string[] channels)
    {
        if (lobbyManager != null)
        {
            lobbyManager.OnUnsubscribed(channels);
        }
    }

    /// <summary>
    /// A message payload replaces the stored status and is saved; an Offline code without a payload
    /// only marks the existing entry offline.
    /// </summary>
    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
        if (!friendsList.Contains(user))
        {
            // we dont care about state updates of people who arent our friends
            return;
        }

        if (gotMessage && message != null)
        {
            FriendStatus friend = JsonUtility.FromJson<FriendStatus>((string)message);
            if (friend != null)
            {
                // A friend whose last payload still says online is marked offline when the status
                // code says Offline.
                if (status == ChatUserStatus.Offline)//compensate for friend disconnects ungracefully (or taking a while )
                {
                    friend.isOnline = false;
                }
                friendStatuses[user] = friend;
                string friendStatusString = string.Format("friendStatus:{0}", user);
                PlayerPrefs.SetString(friendStatusString, (string)message);
                // Join prompts are shown or withdrawn only for friends in a room on the same game
                // version.
                if (!string.IsNullOrEmpty(friend.roomName) && String.Equals(Instance().GameVersion(), friend.gameVersion))
                {
                    if (friend.joinable)
                    {
                        JoinGamePromptController.Instance().DoFriendPrompt(friend);
                    }
                    else
                    {
                        JoinGamePromptController.Instance().KillFriendPrompt(friend);
                    }
                }
                OnFriendStatusesChanged();
            }
        }
        else
        {
            if (status == ChatUserStatus.Offline)// We only get the status message, and not its an offline one
            {
                if(friendStatuses.ContainsKey(user))
                {
                    FriendStatus friend = friendStatuses[user];
                    friend.isOnline = false;
                    friendStatuses[user] = friend;
                    OnFriendStatusesChanged();
                }
            }
        }

        if (lobbyManager != null)
        {
            lobbyManager.OnStatusUpdate(user, status, gotMessage, message);
        }
    }

    void OnApplicationQuit()
    {
        if (chatClient != null)
        {
            chatClient.Disconnect();
        }
    }

    #endregion

    //Wrapper for the disonnect function
    public void Disconnect()
    {
        PhotonNetwork.Disconnect();
        Debug.Log("标识102");
    }

    #region PunBehaviour CallBacks

    /// <summary>
    /// Called after the client disconnected from Photon
    /// </summary>
    public void OnDisconnectedFromPhoton()
    {
        DebugWindow.PrintMessage("PHOTON OnDisconnectedFromPhoton", Color.cyan);
        DebugCanvas.LogFormat("Disconnected from Photon");
    }

    /// <summary>
    /// Called when an established connection fails
    /// </summary>
    public void OnConnectionFail()
    {
        if (ArMatchManager.inArMode)
        {
            // Connection failure in AR mode has no handler here and throws.
            throw new System.Exception("Unhandled AR mode connection failure");
        }
        DebugWindow.PrintMessage("PHOTON OnConnectionFail", Color.cyan);
        DebugCanvas.LogFormat("Connection failed");
        // In stealth mode failures are silent and no retry is scheduled.
        if (stealthMode)
        {
            // The player doesnt need to know that they couldnt connect
            return;
        }
        // Retries are scheduled only for the first two attempts, at 0.5 s times the attempt count
        // (0.5 s, then 1.0 s); from the third on the player sees a prompt unless a match is
        // running.
        if (connectionAttempts < 3)
        {
            WaitForSecondsThenConnect(0.5f * connectionAttempts);
        }
        else
        {
            if (!MatchManager.InGame())
            {
                ConnectionOverlay.Instance().ShowConnectivityPrompt();
            }
        }
    }

    /// <summary>
    /// Called when the connection to Photon could not be established
    /// </summary>
    public void OnFailedToConnectToPhoton()
    {
        DebugWindow.PrintMessage("PHOTON OnFailedToConnectToPhoton", Color.cyan);
        DebugCanvas.LogFormat("Failed to connect to Photon");
        if (stealthMode)
        {
            // The player doesnt need to know that they couldnt connect
            return;
        }
        if (connectionAttempts < 3)
        {
            WaitForSecondsThenConnect(0.5f * connectionAttempts);
        }
        else
        {
            if (!MatchManager.InGame())
            {
                ConnectionOverlay.Instance().ShowConnectivityPrompt();
            }
        }
    }

    /// <summary>
    /// Called after the connection to Photon is established
    /// </summary>
    public void OnConnectedToPhoton()
    {
        DebugWindow.PrintMessage("PHOTON OnConnectedToPhoton", Color.cyan);
        DebugCanvas.LogFormat("Connected to Photon ({0})", PhotonNetwork.CloudRegion);
        // Resetting here restarts the retry backoff in the failure handlers at the first delay.
        connectionAttempts = 0; // resest this for next login
        Util.LogFormat("GameVersion {0}", PhotonNetwork.gameVersion);

        // Chat is started on each Photon connect; Connect_Chat returns early when chat already
        // works.
        Connect_Chat(); // Trying this on connect in case of low bandwidth

        // Check for test mode flag
        if (PhotonNetwork.connected && !PhotonNetwork.inRoom && !String.Equals(PhotonNetwork.gameVersion, splitPlayGameVersion))
        {
            PhotonNetwork.Disconnect();
            PhotonNetwork.gameVersion = splitPlayGameVersion;
            Connect();
        }

        Util.LogFormat("********** CONNECTED TO {0}", PhotonNetwork.CloudRegion);
        Dictionary<string, object> eventAttrs = new Dictionary<string, object>();
        eventAttrs.Add("Region", PhotonNetwork.CloudRegion.ToString());
        eventAttrs.Add("Language", Application.systemLanguage.ToString());
        AnalyticsManager.CustomEvent("ConnectedToPhoton", eventAttrs);

        if (regionText != null)
        {
            if (PhotonNetwork.CloudRegion == CloudRegionCode.us)
            {
                regionText.text = "US";
            }
            else if (PhotonNetwork.CloudRegion == CloudRegionCode.eu)
            {
                regionText.text = "EU";
            }
            else if (PhotonNetwork.CloudRegion == CloudRegionCode.asia)
            {
                regionText.text = "ASIA";
            }
            else if (PhotonNetwork.CloudRegion == CloudRegionCode.sa)
            {
                regionText.text = "SA";
            }
            else
            {
                regionText.text = string.Empty;
            }
        }
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        if (ArMatchManager.inArMode)
        {
            // AR mode manages connecitons and retries itself
            return;
        }

        DebugWindow.PrintMessage("PHOTON OnPhotonJoinRoomFailed", Color.cyan);

        // Disconnect from the broken room stuff
        if (joiningFriendGame)
        {
            // Leave the joiwnign this room
            PhotonNetwork.LeaveRoom();

            // Help castle back out to the nested choose friends menu, without reprinting the castle is ready thing
            MenusManager.Instance().OpenMenu(MenuType.START);
            ConnectionOverlay.Instance().ShowJoinFriendFailPrompt();
        }
        else
        { 
            // COnnect to random room or just fail for now if we aren't playing with friends
            // (theres no checking if the original map version is your client game version tho. )
            if (codeAndMsg.Length > 0)
            {
                // These four codes are treated as a missing game and fall back to random
                // matchmaking; any other code shows its number to the player.
                if (((short)codeAndMsg[0]) == 32764 || ((short)codeAndMsg[0]) == 32758 || ((short)codeAndMsg[0]) == 32765 || ((short)codeAndMsg[0]) == 32766)
                {
                    // No such game
                    Dictionary<string, object> attrs = new Dictionary<string, object>
                    {
                        { "matchNum", GameController.matchesRun }
                    };
                    AnalyticsManager.CustomEvent("InitiatedJoinMatch", attrs);
                    JoinRandomGame();
                }
                else
                {
                    ConnectionOverlay.Instance().ShowJoinFailPrompt((short)codeAndMsg[0]);
                }
            }
            else
            {
                ConnectionOverlay.Instance().ShowJoinFailPrompt(-1);
            }
        }

    }

    /// <summary>
    /// Only one delayed connect is pending at a time; a new request kills the previous job, so the
    /// latest delay wins.
    /// </summary>
    private void WaitForSecondsThenConnect(float waitTime)
    {
        if (waitConnectJob != null)
        {
            waitConnectJob.Kill();
        }
        waitConnectJob = new Job(_waitForSecondsThenConnect(waitTime));
    }

    IEnumerator _waitForSecondsThenConnect(float waitTime)
    {
        yield return Util.WaitForSeconds(waitTime);
        Connect();
    }

    /// <summary>
    /// Called after the local user/client joined the lobby.
    /// </summary>
    /// 
    public void OnJoinedLobby()
    {
        DebugWindow.PrintMessage("PHOTON OnJoinedLobby", Color.cyan);
        if (onConnect != null)
        {
            onConnect();
        }
        // onConnect is cleared after running so a later lobby join does not replay an old request;
        // a callback that re-parks itself inside onConnect is wiped by this line.
        onConnect = null; // clear this on completing.
        UpdateStatus();
    }

    public override void OnConnectedToMaster()
    {
        DebugWindow.PrintMessage("PHOTON OnConnectedToMaster", Color.cyan);
        PhotonNetwork.JoinLobby();
    }

    //=======================================================================

    public void DoTutorial(bool ignoreStealthMode = false)
    {
        // A first call with ignoreStealthMode false reroutes through CheckVersionThen and
        // re-enters with true; since onNotFound always runs, a stealth player is taken out of
        // offline mode first and others recurse directly.
        if (!ignoreStealthMode && !PhotonNetwork.offlineMode)
        {
            StartCoroutine(CheckVersionThen(() => {
                EnterOfflineMode(true);
                // Wait a frame for coroutines to cancel in response to the call above
                StartCoroutine(WaitThenDo(0.1f, () => { DoTutorial(true); }));
            }, () => {
                // Check if we are in stealth mode
                if (stealthMode)
                {
                    ExitOfflineMode();
                    // Wait a frame for coroutines to cancel in response to the call above
                    StartCoroutine(WaitThenDo(0.1f, () => { DoTutorial(true); }));
                }
                else
                {
                    DoTutorial(true);
                }
            }));
            return;
        }

        connectionAttempts = 0;
        if (!PhotonNetwork.insideLobby)
        {
            // We are definetly connected now
            PhotonNetwork.JoinLobby();
        }
        if (IsInOfflineMode())
        {
            ConnectionOverlay.Instance().ShowLoadingPrompt();
        }
        else
        {
            ConnectionOverlay.Instance().ShowConnectingPrompt();
        }

        // Create and join a private solo game (honestly i think this should be host mode), that has other priviliges revoked
        if (!stealthMode && !IsInOfflineMode() && !PhotonNetwork.connectedAndReady)
        {
            onConnect = () => { DoTutorial(); };
            WaitForSecondsThenConnect(0.5f);
            return;
        }
        else
        {
            RoomOptions roomOptions = new RoomOptions();
            // The tutorial room is closed, hidden and single-player, on map 6 with the SOLO game
            // type.
            roomOptions.isOpen = false;
            roomOptions.isVisible = false;
            // With maxPlayers 1 no one else can enter even if the room were open.
            roomOptions.maxPlayers = 1;
            ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable();
            roomProps.Add("map", (int)Level.TUTORIAL);
            string s = JsonUtility.ToJson(ServerSideSettings.settings); // pass our local dynamic settings to the server, as it may have not picked them up (may have been overriden with settings forced by host)
            roomProps.Add("settings", s);
            roomProps.Add("creator", PhotonNetwork.playerName);
            roomProps.Add("creatorFriendId", PlayerPrefs.GetString("friendId"));
            roomProps.Add("gameType", GameType.SOLO);
            roomOptions.customRoomProperties = roomProps;
            roomOptions.CustomRoomPropertiesForLobby = new string[] { "creator", "creatorFriendId", "gameType" };

            // Offline mode is unable to use these, so store them somewhere else so we can use it in the test scene
            offlineCustomProperties = roomProps;
            PhotonNetwork.CreateRoom(null, roomOptions, null);
        }
    }

    public void CreateGame(bool isPrivate, LobbyManager.GameLobby fromGameLobby = null)
    {
        // Checking of version vs required has already taken place in lobby manager
        if(fromGameLobby == null)
        {
            ClearLobbyCustomPlayerProperties();
        } else
        {
            SetLobbyCustomPlayerProperties(fromGameLobby);
        }

        RoomOptions roomOptions = new RoomOptions();
        roomOptions.isOpen = true;
        roomOptions.isVisible = !isPrivate;
        // PublishUserId lets each client see other players' user ids, which the existing note says
        // relative positions rely on.
        roomOptions.PublishUserId = true; //Needed for relative positions. If i were to do it again, would just set them once and reference once (player items would not set positions)

        ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable();
        int level = LevelManager.HostLevel();
        roomProps.Add("map", level);
        roomOptions.maxPlayers = (byte)ServerSideSettings.settings.MaxPlayers(level, GameController.SelectedGameType);
        roomProps.Add("gameType", GameController.SelectedGameType);
        // pass our local dynamic settings to the server, as it may have not picked them up (may have been overriden with settings forced by host)
        string s = JsonUtility.ToJson(ServerSideSettings.settings);
        roomProps.Add("settings", s);
        roomProps.Add("creator", PhotonNetwork.playerName);
        roomProps.Add("creatorFriendId", PlayerPrefs.GetString("friendId"));
        roomOptions.customRoomProperties = roomProps;
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "creator", "creatorFriendId", "gameType" };

        // Offline mode is unable to use these, so store them somewhere else so we can use it in the test scene
        offlineCustomProperties = roomProps;

        // Named with a short id so friends can join by name; rooms from the random-join fallback
        // are unnamed and get a server-assigned name.
        PhotonNetwork.CreateRoom(Util.CreateShortId(), roomOptions, null, LobbyManager.expectedUsers);
    }

    /// <summary>
    /// Join a random game by making a request to the Master Server.
    /// </summary>
    public void JoinRandomGame(bool ignoreStealthMode = false, MatchmakingMode matchmakingMode= MatchmakingMode.FillRoom, LobbyManager.GameLobby fromGameLobby = null)
    {
        Util.LogFormat("JoinRandomGame ignoreStealthMode={0}", ignoreStealthMode);
        
        // Clear any lingering custom properties from versus screen,
        // while leaving them if we are partying
        if (fromGameLobby == null)
        {
            ClearLobbyCustomPlayerProperties();
        }
        else
        {
            SetLobbyCustomPlayerProperties(fromGameLobby);
        }

        if (IsInOfflineMode())
        {
            ConnectionOverlay.Instance().ShowLoadingPrompt();
        }
        else
        {
            ConnectionOverlay.Instance().ShowConnectingPrompt();
        }

        // Always force a new game for new users
        if (!PlayerPrefs.HasKey("hasPlayedFirstGame"))
        {
            GameController.difficulty = Difficulty.EASY;
            CreateGame(false);
            return;
        }

        joiningFriendGame = false;
        DebugWindow.PrintMessage(string.Format("PHOTON JoinRandomGame ignoreStealthMode={0}", ignoreStealthMode), Color.cyan);

        // Its easier to hide ourselves from the internet as its happening
        if (!ignoreStealthMode && !PhotonNetwork.offlineMode)
        {
            // If the servers are up, we need to proceed as normal
            StartCoroutine(CheckVersionThen(() => {
                EnterOfflineMode(true);
                // Wait a frame for coroutines to cancel in response to the call above
                StartCoroutine(WaitThenDo(0.1f, () => { JoinRandomGame(true, matchmakingMode, fromGameLobby); }));
            }, () => {
                // Check if we are in stealth mode
                if (stealthMode)
                {
                    ExitOfflineMode();
                    // Wait a frame for coroutines to cancel in response to the call above
                    StartCoroutine(WaitThenDo(0.1f, () => { JoinRandomGame(true, matchmakingMode, fromGameLobby); }));
                }
                else
                {
                    JoinRandomGame(true, matchmakingMode, fromGameLobby);
                }
            }));
            return;
        }

        connectionAttempts = 0;
        // If our signin request is pending, as this will send us directly to a game from photon, and skip queueing, defer joining a game until that ression is done (i guess this wouldnt matter)
        if (!stealthMode && !IsInOfflineMode() && !PhotonNetwork.connectedAndReady)
        {
            // not connected/logged in yet
            onConnect = () => { JoinRandomGame(false, matchmakingMode, fromGameLobby); };
            WaitForSecondsThenConnect(0.5f);
            return;
        }
        else
        {
            // FTUE, however we can connect at this point
            // We are definetly connected now
            if (!PhotonNetwork.insideLobby)
            {
                PhotonNetwork.JoinLobby();
            }

            // In offline or stealth mode no matchmaking happens; a new room is created locally
            // through the random-join-failed path.
            if (IsInOfflineMode() || stealthMode)
            {
                OnPhotonRandomJoinFailed();
            }
            else
            {
                // * We want to attempt to join a random game based upon this clients user level
                // * if we fail to join, create one
                ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable();
                roomProps.Add("gameType", GameController.SelectedGameType);
                // Matches only rooms with the same gameType; expected max players 0 means any
                // size.
                PhotonNetwork.JoinRandomRoom(roomProps, 0, matchmakingMode, null, null, LobbyManager.expectedUsers);
            }
        }
    }

    public void JoinGame(string name, bool ignoreStealthMode, bool friendGame, LobbyManager.GameLobby fromGameLobby)
    {
        Util.LogFormat("******* JOINING GAME {0}", name != null ? name : "NULL");

        // Clear any lingering custom properties from versus screen,
        // while leaving them if we are partying
        if (fromGameLobby == null)
        {
            ClearLobbyCustomPlayerProperties();
        }
        else
        {
            SetLobbyCustomPlayerProperties(fromGameLobby);
        }


        // * We want to attempt to join the friend's game
        joiningFriendGame = friendGame;
        DebugWindow.PrintMessage(string.Format("PHOTON JoinGame {0} ignoreStealthMode={1}", name, ignoreStealthMode), Color.cyan);

        // Its easier to hide ourselves from the internet as its happening
        if (!ignoreStealthMode && !PhotonNetwork.offlineMode) // We dont want to come out of stealth mode, especially if we are the FTUE
        {
            // If the servers are up, we need to proceed as normal
            StartCoroutine(CheckVersionThen(() => {
                EnterOfflineMode(true);
                // Wait a frame for coroutines to cancel in response to the call above
                StartCoroutine(WaitThenDo(0.1f, () => { JoinGame(name, true, friendGame, fromGameLobby); }));
            }, () => {
                // Check if we are in stealth mode
                if (stealthMode)
                {
                    ExitOfflineMode();
                    // Wait a frame for coroutines to cancel in response to the call above
                    StartCoroutine(WaitThenDo(0.1f, () => { JoinGame(name, true, friendGame, fromGameLobby); }));
                }
                else
                {
                    JoinGame(name, true, friendGame, fromGameLobby);
                }
            }));
            return;
        }

        connectionAttempts = 0;
        if (IsInOfflineMode())
        {
            ConnectionOverlay.Instance().ShowLoadingPrompt();
        }
        else
        {
            ConnectionOverlay.Instance().ShowConnectingPrompt();
        }

        // If our signin request is pending, as this will send us directly to a game from photon, and skip queueing, defer joining a game until that ression is done
        if (!stealthMode && !IsInOfflineMode() && !PhotonNetwork.connectedAndReady)
        {
            // not connected/logged in yet
            onConnect = () => { JoinGame(name, false, friendGame, fromGameLobby); };
            WaitForSecondsThenConnect(0.5f);
            return;
        }
        else
        {
            if (!PhotonNetwork.insideLobby)
            {
                PhotonNetwork.JoinLobby();
            }

            // A named room cannot be joined offline or in stealth, so this creates a fresh local
            // room instead and the requested name is ignored.
            if (IsInOfflineMode() || stealthMode)
            {
                OnPhotonRandomJoinFailed();
            }
            else
            {
                PhotonNetwork.JoinRoom(name, LobbyManager.expectedUsers);
            }

        }
    }

    private void OnPhotonRandomJoinFailed()
    {
        if (ArMatchManager.inArMode)
        {
            return;
        }

        DebugWindow.PrintMessage("PHOTON OnPhotonRandomJoinFailed", Color.cyan);
        // * no open dood, create a new room
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.isOpen = true;
        roomOptions.isVisible = true;
        roomOptions.PublishUserId = true; //Needed for relative positions. If i were to do it again, would just set them once and reference once (player items would not set positions)

        ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable();
        int level = LevelManager.HostLevel();
        roomProps.Add("map", level);
        roomOptions.maxPlayers = (byte)ServerSideSettings.settings.MaxPlayers(level, GameController.SelectedGameType);
        roomProps.Add("gameType", GameController.SelectedGameType);
        // pass our local dynamic settings to the server, as it may have not picked them up (may have been overriden with settings forced by host)
        string s = JsonUtility.ToJson(ServerSideSettings.settings);
        roomProps.Add("settings", s);
        roomProps.Add("creator", PhotonNetwork.playerName);
        roomProps.Add("creatorFriendId", PlayerPrefs.GetString("friendId"));
        roomOptions.customRoomProperties = roomProps;
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "creator", "creatorFriendId", "gameType" };

        // Offline mode is unable to use these, so store them somewhere else so we can use it in the test scene
        offlineCustomProperties = roomProps;

        PhotonNetwork.CreateRoom(null, roomOptions, null, LobbyManager.expectedUsers);
    }

    /// <summary>
    /// Called from OnJoinedRoom when the room has no map; leaves the room and shows the code, or -1
    /// when no code is available.
    /// </summary>
    private void OnPhotonCreateRoomFailed(object[] codeAndMsg = null)
    {
        if (ArMatchManager.inArMode)
        {
            return;
        }

        DebugWindow.PrintMessage("PHOTON OnPhotonCreateRoomFailed", Color.cyan);
        PhotonNetwork.LeaveRoom();
        // Help castle back out to the nested choose friends menu, without reprinting the castle is ready thing
        MenusManager.Instance().OpenMenu(MenuType.START);
        if(codeAndMsg != null && codeAndMsg.Length > 0){
            ConnectionOverlay.Instance().ShowJoinFailPrompt((short)codeAndMsg[0]);
        } else
        {
            ConnectionOverlay.Instance().ShowJoinFailPrompt(-1);
        }
    }


    /// <summary>
    /// Called after joining a room. OnJoinedRoom
    /// </summary>
    public override void OnJoinedRoom()
    {
        if (ArMatchManager.inArMode)
        {
            // AR mode looks after everything itself
            return;
        }

        DebugWindow.PrintMessage("PHOTON OnJoinedRoom", Color.cyan);
        DebugCanvas.LogFormat("Joined room '{0}'", PhotonNetwork.room.Name);

        // Determine level
        ExitGames.Client.Photon.Hashtable roomProps;
        // In offline mode the properties saved at room creation are used, since the offline room
        // does not hold custom properties.
        if (IsInOfflineMode())
        {
            roomProps = offlineCustomProperties;
        }
        else
        {
            roomProps = PhotonNetwork.room.customProperties;
        }
        if (roomProps != null && roomProps.ContainsKey("map")) // Load the level where everyone will play together
        {
            // Incoming messages stay paused while the level loads so they do not reach objects
            // that do not exist yet; LoadLevelAsync unpauses two frames after loading.
            PauseMessageQueue(); // Message queue will be unpaused in NetworkSceneManager once all photonviews are loaded
            if (roomProps.ContainsKey("settings"))
            {
                ServerSideSettings.ParseRoomSettings((string)roomProps["settings"]);
            }
            Level level = (Level)((int)(roomProps["map"]));
            if (level == Level.AR)
            {
                level = Level.MAP1; // This can happen if the person in charge doesnt have <3 matches under their belt. So just drop them on the first map
            }
            StartCoroutine(LoadLevelAsync(level));
        }
        else
        {
            OnPhotonCreateRoomFailed();
        }
    }

    public IEnumerator LoadLevelAsync(Level level)
    {
        AsyncOperation asyncLoad = LevelManager.LoadLevel(level);
        // A null load operation is treated as already finished.
        while (asyncLoad != null && !asyncLoad.isDone)
        {
            yield return null;
        }

        UpdateStatus();


        StartCoroutine(WaitThenUnpauseMessageQueue());
    }


    /// <summary>
    /// Called when the local user/client left a room, so the game's logic can clean up it's internal state.
    /// </summary>
    /// <remarks>
    /// When leaving a room, PUN switches the client back to the Master Server which also provides the
    /// room-list, friends-list and similar.
    /// </remarks>
    public override void OnLeftRoom()
    {
        DebugWindow.PrintMessage("PHOTON OnLeftRoom", Color.cyan);
        DebugCanvas.LogFormat("Left room");
        UpdateStatus();
    }
    #endregion

    #region Offline Functions

    public void EnterOfflineMode(bool goStealth = false)
    {
        stealthMode = goStealth;
        Disconnect();
        // Set after Disconnect so the disconnect applies to the cloud connection rather than the
        // offline session.
        PhotonNetwork.offlineMode = true;
        // Status goes out while still offline, so isOnline is false unless stealth is on, because
        // IsInOfflineMode returns false in stealth.
        UpdateStatus(); //tel everyone youre gone (dont actuallyneed to update chat status, because were now offline)
    }

    public void ExitOfflineMode()
    {
        if (PhotonNetwork.offlineMode)
        {
            StartCoroutine(_exitOfflineMode());
        }
        else
        {
            Util.LogErrorFormat("Skip exit offline mode");
        }
    }

    /// <summary>
    /// Disconnect first, wait up to 5 seconds for the Disconnected state, and only then clear the
    /// offline flags; if the timeout expires the flags are cleared anyway.
    /// </summary>
    IEnumerator _exitOfflineMode()
    {
        PhotonNetwork.Disconnect();
        // Wait up to 5 seconds for a clean disconnect
        float timeout = Time.time + 5f;
        while (Time.time < timeout && PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            yield return null;
        }
        stealthMode = false;
        PhotonNetwork.offlineMode = false;
        // One extra frame between leaving offline mode and connecting; the existing note says
        // removing it breaks the reconnect.
        yield return null; //Do not remove, apparently this breaks everything
        Connect(); //Cannot connect until we disconnect
    }

    IEnumerator WaitThenConnect()
    {
        yield return Util.WaitForSeconds(0.5f);
        Connect();
    }

    /// <summary>
    /// Stealth mode reports as online even though PhotonNetwork.offlineMode is true, so UI and
    /// status updates treat a stealth player like a connected one.
    /// </summary>
    public static bool IsInOfflineMode()
    {
        if (stealthMode)
        {
            return false;
        }

        return PhotonNetwork.offlineMode;
    }

    public static bool IsInStealthMode()
    {
        return stealthMode;
    }

    IEnumerator WaitThenUnpauseMessageQueue()
    {
        // We wait 2 frames before unpausing the message queue, just in case lingering messages in the pipe from last game need extra frames to clear out
        yield return null;
        yield return null;
        UnpauseMessageQueue();
    }

    /// <summary>
    /// Static, so it toggles the global PUN queue whichever instance calls it.
    /// </summary>
    static void PauseMessageQueue()
    {
        if (PhotonNetwork.isMessageQueueRunning)
        {
            PhotonNetwork.isMessageQueueRunning = false;
        }
    }

    static void UnpauseMessageQueue()
    {
        if (!PhotonNetwork.isMessageQueueRunning)
        {
            PhotonNetwork.isMessageQueueRunning = true;
        }
    }

    /// <summary>
    /// Never invokes onFound: after one frame it always calls onNotFound, so every caller takes its
    /// not-found branch.
    /// </summary>
    IEnumerator CheckVersionThen(Action onFound, Action onNotFound)
    {
        // The one-frame yield means the continuation never runs inside the caller's stack frame,
        // so the caller's return statement is reached first.
        yield return null; // Wait a sec
        if (onNotFound != null)
        {
            onNotFound();
        }
    }

    IEnumerator WaitThenDo(float waitTime, Action action)
    {
        yield return Util.WaitForSeconds(waitTime);
        if (action != null)
        {
            action();
        }
    }
    #endregion

    public void SplitPlay(bool split)
    {
        if (split)
        {
            // This suffix is "_AND", which differs from the "and" suffix set in Awake, so the two
            // paths produce different game versions.
            splitPlayGameVersion = string.Format("{0}_AND", gameVersion);
        }
        else
        {
            splitPlayGameVersion = gameVersion;
        }

        // immediately check if we need to switch versions
        if(PhotonNetwork.connected && !PhotonNetwork.inRoom && !String.Equals(PhotonNetwork.gameVersion, splitPlayGameVersion))
        {
            PhotonNetwork.Disconnect();
            PhotonNetwork.gameVersion = splitPlayGameVersion;
            Connect();
        }
    }

    /// <summary>
    /// Ids are put between quotes without escaping, so an id containing a quote or backslash gives
    /// invalid JSON; an empty list gives "[]".
    /// </summary>
    public string FriendsListMarshalled()
    {
        string s = "[";
        for (var i = 0; i < friendsList.friendIds.Length; i++)
        {
            if (i < friendsList.friendIds.Length - 1)
            {
                s += string.Format("\"{0}\",", friendsList.friendIds[i]);
            }
            else
            {
                s += string.Format("\"{0}\"", friendsList.friendIds[i]);
            }
        }
        s += "]";
        return s;
    }

    /// <summary>
    /// For partys and invites. Pass data about players lobby to lobby when starting, else clear it
    /// </summary>
    /// <param name="gameLobby"></param>
    public void SetLobbyCustomPlayerProperties(LobbyManager.GameLobby gameLobby)
    {
        ExitGames.Client.Photon.Hashtable customProps = new ExitGames.Client.Photon.Hashtable();
        customProps.Add("partyId", gameLobby.id);
        customProps.Add("partySize", gameLobby.players.Count);
        customProps.Add("trophies", TrophyRoadManager.trophies);
        customProps.Add("level", ExperienceManager.Instance().CurLevel());
        PhotonNetwork.SetPlayerCustomProperties(customProps);
    }

    /// <summary>
    /// partySize 1 with an empty partyId marks a solo player; trophies and level are still
    /// published for matchmaking.
    /// </summary>
    public void ClearLobbyCustomPlayerProperties()
    {
        ExitGames.Client.Photon.Hashtable customProps = new ExitGames.Client.Photon.Hashtable();
        customProps.Add("partyId", string.Empty);
        customProps.Add("partySize", 1);
        customProps.Add("trophies", TrophyRoadManager.trophies);
        customProps.Add("level", ExperienceManager.Instance().CurLevel());
        PhotonNetwork.SetPlayerCustomProperties(customProps);
    }
}
