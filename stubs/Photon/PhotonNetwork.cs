// Stands in for PUN classic's PhotonNetwork (global namespace) and its state enums.
// What it does here: the game server is not rebuilt, so online connects find no server, stay
// disconnected and raise OnFailedToConnectToPhoton. offlineMode works for real: it "connects"
// (OnConnectedToMaster), CreateRoom / JoinOrCreateRoom / JoinRoom enter a local room with the
// local player as its only member and master client (OnCreatedRoom, OnJoinedRoom), JoinRandomRoom
// finds no room and fails (OnPhotonRandomJoinFailed), LeaveRoom leaves (OnLeftRoom), Instantiate /
// InstantiateSceneObject clone prefabs from Resources with a PhotonView and a fresh view id.
// Callbacks go by name to every live MonoBehaviour at once, from inside the call that causes them,
// as PUN does in offline mode. ResetStandIn() puts everything back to the start state (for tests).
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

public static class PhotonNetwork
{
    /// <summary>View ids per owner: owner n holds ids n*1000+1 .. n*1000+999; owner 0 is the scene.</summary>
    public const int MAX_VIEW_IDS = 1000;

    private static bool isOfflineMode;
    private static Room currentRoom;
    private static PhotonPlayer localPlayer = new PhotonPlayer(true, 1, string.Empty);
    private static ClientState onlineState = ClientState.PeerCreated;
    private static string appVersion;
    private static bool messageQueueRunning = true;
    private static float backgroundTimeout = 60f;
    private static CloudRegionCode requestedRegion = CloudRegionCode.none;

    private static readonly Dictionary<int, PhotonView> photonViews = new Dictionary<int, PhotonView>();
    private static int lastUsedPlayerSubId;
    private static int lastUsedSceneSubId;
    private static int lastInstantiationId;

    /// <summary>True while Instantiate clones a prefab (a new PhotonView then waits for its id).</summary>
    internal static bool instantiating;

    // ---- state -------------------------------------------------------------------------------

    public static bool offlineMode
    {
        get { return isOfflineMode; }
        set
        {
            if (value == isOfflineMode)
            {
                return;
            }
            if (value && onlineState != ClientState.PeerCreated && onlineState != ClientState.Disconnected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            isOfflineMode = value;
            if (isOfflineMode)
            {
                PhotonMessenger.SendToAll("OnConnectedToMaster");
            }
            else
            {
                currentRoom = null;
            }
        }
    }

    public static bool connected
    {
        get { return isOfflineMode || onlineState == ClientState.JoinedLobby || onlineState == ClientState.ConnectedToMaster || onlineState == ClientState.Joined; }
    }

    public static bool connectedAndReady
    {
        get { return connected; }
    }

    public static ConnectionState connectionState
    {
        get { return connected ? ConnectionState.Connected : ConnectionState.Disconnected; }
    }

    public static ClientState connectionStateDetailed
    {
        get
        {
            if (isOfflineMode)
            {
                return currentRoom != null ? ClientState.Joined : ClientState.ConnectedToMaster;
            }
            return onlineState;
        }
    }

    public static bool inRoom
    {
        get { return currentRoom != null; }
    }

    /// <summary>Offline there is no lobby; online no server is reached, so never in a lobby.</summary>
    public static bool insideLobby
    {
        get { return !isOfflineMode && onlineState == ClientState.JoinedLobby; }
    }

    public static Room room
    {
        get { return currentRoom; }
    }

    public static PhotonPlayer player
    {
        get { return localPlayer; }
    }

    public static bool isMasterClient
    {
        get { return isOfflineMode || (currentRoom != null && currentRoom.masterClientId == localPlayer.ID); }
    }

    public static PhotonPlayer masterClient
    {
        get
        {
            if (isOfflineMode)
            {
                return localPlayer;
            }
            return currentRoom != null && currentRoom.masterClientId == localPlayer.ID ? localPlayer : null;
        }
    }

    public static PhotonPlayer[] playerList
    {
        get { return currentRoom != null ? new PhotonPlayer[] { localPlayer } : new PhotonPlayer[0]; }
    }

    public static string playerName
    {
        get { return localPlayer.NickName; }
        set { localPlayer.NickName = value; }
    }

    public static string gameVersion
    {
        get { return appVersion; }
        set { appVersion = value; }
    }

    public static AuthenticationValues AuthValues { get; set; }

    public static bool isMessageQueueRunning
    {
        get { return messageQueueRunning; }
        // Only stored here: nothing reads this flag, since no incoming messages are queued. In
        // PUN, setting it to false pauses the dispatch of incoming events and RPCs.
        set { messageQueueRunning = value; }
    }

    public static float BackgroundTimeout
    {
        get { return backgroundTimeout; }
        // Only stored here: nothing reads it. In PUN it is how long the connection is kept alive
        // while the app runs in the background.
        set { backgroundTimeout = value; }
    }

    /// <summary>The region of the master server connected to; none while no server is connected.</summary>
    public static CloudRegionCode CloudRegion
    {
        get { return (!isOfflineMode && connected) ? requestedRegion : CloudRegionCode.none; }
    }

    /// <summary>Server statistics: no server is reached, so no one is counted.</summary>
    public static int countOfPlayers
    {
        get { return 0; }
    }

    public static int countOfPlayersInRooms
    {
        get { return 0; }
    }

    /// <summary>Offline, PUN's network time is the game clock.</summary>
    public static double time
    {
        get { return (double)Time.time; }
    }

    // ---- connecting --------------------------------------------------------------------------

    public static bool ConnectUsingSettings(string gameVersion)
    {
        appVersion = gameVersion;
        return ConnectToServer(CloudRegionCode.none);
    }

    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        appVersion = gameVersion;
        return ConnectToServer(region);
    }

    private static bool ConnectToServer(CloudRegionCode region)
    {
        if (isOfflineMode)
        {
            Debug.LogWarning("Connecting disabled the offline mode. No longer offline.");
            isOfflineMode = false;
            currentRoom = null;
        }
        requestedRegion = region;
        // No Photon server is part of this build: the connect fails at once and stays down.
        Debug.LogWarning("Photon: no server can be reached (region " + region + "); staying disconnected.");
        onlineState = ClientState.Disconnected;
        PhotonMessenger.SendToAll("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
        return false;
    }

    public static void Disconnect()
    {
        if (isOfflineMode)
        {
            isOfflineMode = false;
            currentRoom = null;
            onlineState = ClientState.Disconnected;
            PhotonMessenger.SendToAll("OnDisconnectedFromPhoton");
            return;
        }
        if (onlineState != ClientState.PeerCreated && onlineState != ClientState.Disconnected)
        {
            onlineState = ClientState.Disconnected;
            currentRoom = null;
            PhotonMessenger.SendToAll("OnDisconnectedFromPhoton");
        }
    }

    /// <summary>There is no lobby offline, and no master server online: nothing is joined.</summary>
    public static bool JoinLobby()
    {
        if (!isOfflineMode)
        {
            Debug.LogError("JoinLobby() failed. Client is not connected to a master server.");
        }
        return false;
    }

    public static RoomInfo[] GetRoomList()
    {
        return new RoomInfo[0];
    }

    // ---- rooms -------------------------------------------------------------------------------

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
    {
        if (!isOfflineMode)
        {
            Debug.LogError("CreateRoom failed. Client is not on Master Server or not yet ready to call operations.");
            return false;
        }
        return EnterOfflineRoom("CreateRoom", roomName, roomOptions, expectedUsers, true);
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
    {
        if (!isOfflineMode)
        {
            Debug.LogError("JoinOrCreateRoom failed. Client is not on Master Server or not yet ready to call operations.");
            return false;
        }
        return EnterOfflineRoom("JoinOrCreateRoom", roomName, roomOptions, expectedUsers, true);
    }

    public static bool JoinRoom(string roomName, string[] expectedUsers = null)
    {
        if (!isOfflineMode)
        {
            Debug.LogError("JoinRoom failed. Client is not on Master Server or not yet ready to call operations.");
            return false;
        }
        return EnterOfflineRoom("JoinRoom", roomName, null, expectedUsers, false);
    }

    /// <summary>Offline there are no other rooms to find: the random join fails as PUN's does.</summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (!isOfflineMode)
        {
            Debug.LogError("JoinRandomRoom failed. Client is not on Master Server or not yet ready to call operations.");
            return false;
        }
        if (currentRoom != null)
        {
            Debug.LogError("JoinRandomRoom failed. In offline mode you still have to leave a room to enter another.");
            return false;
        }
        PhotonMessenger.SendToAll("OnPhotonRandomJoinFailed", (object)new object[] { ErrorCodeNoRandomMatchFound, "No match found" });
        return false;
    }

    private const short ErrorCodeNoRandomMatchFound = 32760;

    private static bool EnterOfflineRoom(string operation, string roomName, RoomOptions roomOptions, string[] expectedUsers, bool created)
    {
        if (currentRoom != null)
        {
            Debug.LogError(operation + " failed. In offline mode you still have to leave a room to enter another.");
            return false;
        }
        if (string.IsNullOrEmpty(roomName))
        {
            // The server names a room created without a name.
            roomName = Guid.NewGuid().ToString();
        }
        currentRoom = new Room(roomName, roomOptions, expectedUsers, localPlayer.ID);
        if (created)
        {
            PhotonMessenger.SendToAll("OnCreatedRoom");
        }
        PhotonMessenger.SendToAll("OnJoinedRoom");
        return true;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (!isOfflineMode && currentRoom == null)
        {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
            return false;
        }
        currentRoom = null;
        PhotonMessenger.SendToAll("OnLeftRoom");
        return true;
    }

    /// <summary>The local player is the only one in the room, so only it can be made master.</summary>
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (currentRoom == null)
        {
            Debug.LogError("SetMasterClient failed: not in a room.");
            return false;
        }
        if (masterClientPlayer == null || masterClientPlayer.ID != localPlayer.ID)
        {
            Debug.LogError("SetMasterClient failed: the player is not in this room.");
            return false;
        }
        return true;
    }

    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        if (customProperties == null)
        {
            customProperties = new Hashtable();
            foreach (object key in localPlayer.CustomProperties.Keys)
            {
                customProperties[key] = null;
            }
        }
        localPlayer.SetCustomProperties(customProperties);
    }

    // ---- traffic -----------------------------------------------------------------------------

    /// <summary>Everything runs locally, so nothing is waiting to be sent.</summary>
    public static void SendOutgoingCommands()
    {
    }

    /// <summary>No server: the clock is the local one, nothing to fetch.</summary>
    public static void FetchServerTimestamp()
    {
    }

    public static int GetPing()
    {
        // Always 0 here, because there is no connection to measure. PUN returns the measured
        // round-trip time to the server.
        return 0;
    }

    // ---- objects and views -------------------------------------------------------------------

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    /// <summary>
    /// group is ignored here. In PUN it sets the interest group that the instantiate event is sent
    /// in.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected || currentRoom == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        return DoInstantiate(prefabName, position, rotation, data, localPlayer.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        return DoInstantiate(prefabName, position, rotation, data, 0);
    }

    private static GameObject DoInstantiate(string prefabName, Vector3 position, Quaternion rotation, object[] data, int ownerId)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
            return null;
        }

        GameObject go;
        bool wasInstantiating = instantiating;
        instantiating = true;
        try
        {
            // The prefab's views carry their new ids into the copy, so the copy's Awake sees them.
            PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
            int[] ids = new int[prefabViews.Length];
            for (int i = 0; i < prefabViews.Length; i++)
            {
                UnregisterView(prefabViews[i]);
                ids[i] = AllocateViewID(ownerId);
                prefabViews[i].SetIdsWithoutRegistering(ids[i], data);
            }
            try
            {
                go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
            }
            finally
            {
                for (int i = 0; i < prefabViews.Length; i++)
                {
                    prefabViews[i].SetIdsWithoutRegistering(0, null);
                }
            }
            if (go == null)
            {
                return null;
            }

            PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
            // A prefab without any PhotonView gets one added here, with a freshly allocated id.
            // PUN instead logs an error saying the prefab must have a PhotonView, and instantiates
            // nothing.
            if (views.Length == 0)
            {
                views = new PhotonView[] { go.AddComponent<PhotonView>() };
                ids = new int[] { AllocateViewID(ownerId) };
            }
            int instantiationId = ++lastInstantiationId;
            for (int i = 0; i < views.Length; i++)
            {
                views[i].instantiationData = data;
                views[i].instantiationId = instantiationId;
                views[i].viewID = i < ids.Length ? ids[i] : AllocateViewID(ownerId);
            }
        }
        finally
        {
            instantiating = wasInstantiating;
        }

        PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, time, go.GetComponent<PhotonView>());
        PhotonMessenger.SendToGameObject(go, "OnPhotonInstantiate", info);
        return go;
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView == null)
        {
            Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
            return;
        }
        Destroy(targetView.gameObject);
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null)
        {
            Debug.LogError("Destroy(targetGo) failed, cause targetGo is null.");
            return;
        }
        PhotonView view = targetGo.GetComponent<PhotonView>();
        // A GameObject with no PhotonView passes this check and is simply destroyed here. PUN logs
        // a "network-remove" error for such an object and leaves it in place.
        if (view != null && !view.isMine && !isMasterClient)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
            return;
        }
        foreach (PhotonView v in targetGo.GetComponentsInChildren<PhotonView>(true))
        {
            UnregisterView(v);
        }
        // Only the local object is destroyed. PUN also sends a destroy event to the other clients
        // and cleans the object's buffered instantiate and RPCs from the server.
        UnityEngine.Object.Destroy(targetGo);
    }

    /// <summary>Allocates an unused view id for the local player.</summary>
    public static int AllocateViewID()
    {
        return AllocateViewID(localPlayer.ID);
    }

    internal static int AllocateSceneViewID()
    {
        return AllocateViewID(0);
    }

    private static int AllocateViewID(int ownerId)
    {
        int lastSubId = ownerId == 0 ? lastUsedSceneSubId : lastUsedPlayerSubId;
        for (int n = 1; n < MAX_VIEW_IDS; n++)
        {
            int subId = (lastSubId + n) % MAX_VIEW_IDS;
            if (subId == 0)
            {
                continue;
            }
            int id = ownerId * MAX_VIEW_IDS + subId;
            if (!IsViewIdTaken(id))
            {
                if (ownerId == 0)
                {
                    lastUsedSceneSubId = subId;
                }
                else
                {
                    lastUsedPlayerSubId = subId;
                }
                return id;
            }
        }
        throw new Exception(string.Format("AllocateViewID() failed. User {0} is out of subIds, as all viewIDs are used.", ownerId));
    }

    private static bool IsViewIdTaken(int id)
    {
        PhotonView v;
        if (!photonViews.TryGetValue(id, out v))
        {
            return false;
        }
        if (v == null)
        {
            photonViews.Remove(id);
            return false;
        }
        return true;
    }

    internal static void RegisterView(PhotonView view)
    {
        PhotonView old;
        if (photonViews.TryGetValue(view.viewID, out old) && !ReferenceEquals(old, view) && old != null)
        {
            Debug.LogError(string.Format("PhotonView ID duplicate found: {0}. New: {1} old: {2}. Maybe one wasn't destroyed on scene load?!", view.viewID, view, old));
        }
        photonViews[view.viewID] = view;
    }

    internal static void UnregisterView(PhotonView view)
    {
        PhotonView old;
        if (!ReferenceEquals(view, null))
        {
            if (photonViews.TryGetValue(view.viewID, out old) && ReferenceEquals(old, view))
            {
                photonViews.Remove(view.viewID);
            }
        }
    }

    internal static PhotonView GetView(int viewID)
    {
        PhotonView v;
        if (!photonViews.TryGetValue(viewID, out v))
        {
            return null;
        }
        if (v == null)
        {
            photonViews.Remove(viewID);
            return null;
        }
        return v;
    }

    // ---- tests -------------------------------------------------------------------------------

    /// <summary>
    /// Puts the stand-in back to its start state without raising callbacks: out of any room,
    /// disconnected and not offline, no views, a fresh local player, settings at their defaults,
    /// background calls stopped.
    /// </summary>
    public static void ResetStandIn()
    {
        isOfflineMode = false;
        currentRoom = null;
        onlineState = ClientState.PeerCreated;
        localPlayer = new PhotonPlayer(true, 1, string.Empty);
        appVersion = null;
        AuthValues = null;
        messageQueueRunning = true;
        backgroundTimeout = 60f;
        requestedRegion = CloudRegionCode.none;
        photonViews.Clear();
        lastUsedPlayerSubId = 0;
        lastUsedSceneSubId = 0;
        lastInstantiationId = 0;
        instantiating = false;
        SupportClass.StopAllBackgroundCalls();
    }
}

public enum ConnectionState
{
    Disconnected = 0,
    Connected = 2,
    InitializingApplication = 4
}

public enum ClientState
{
    PeerCreated,
    JoinedLobby,
    Joined,
    Disconnected,
    ConnectedToMaster
}

public enum CloudRegionCode
{
    eu = 0,
    us = 1,
    asia = 2,
    none = 4,
    sa = 7
}

public enum DisconnectCause
{
    ExceptionOnConnect = 1023
}

public enum MatchmakingMode : byte
{
    FillRoom = 0,
    SerialMatching = 1
}
