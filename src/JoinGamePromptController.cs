/*
 * Queues invitations to join rooms and shows them while the player is in the Photon lobby. Room
 * list updates queue general prompts for rooms that newly appeared. DoFriendPrompt queues friend
 * prompts, either for a lobby id or, after polling the room list, for the room a friend is in.
 * Update passes at most one queued prompt per frame to Prompt, friend prompts first, and Prompt
 * forwards it to the JoinGamePrompt matching the display mode. The prompting flag holds back
 * further prompts until DonePrompting runs, and SwitchDisplayMode/RestoreDisplayMode change the
 * target while remembering one earlier mode.
 */
using Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class JoinGamePromptController : PunBehaviour
{
    /// <summary>
    /// Update drains this queue before queuedPrompts; it can hold lobby-id prompts whose roomInfo
    /// is null.
    /// </summary>
    private System.Collections.Generic.Queue<JoinGamePromptController.PromptInfo> queuedFriendPrompts;
    private System.Collections.Generic.Queue<JoinGamePromptController.PromptInfo> queuedPrompts;
    /// <summary>
    /// Keys of the form roomName:friendId for the last ten queued friend rooms, so the same friend
    /// and room pair is not queued again while its key is here.
    /// </summary>
    private System.Collections.Generic.Queue<string> recentlyQueuedRooms;
    private JoinGamePromptController.DisplayMode displayMode;
    /// <summary>
    /// Room list seen at the previous update; null until the first update, which only records it.
    /// </summary>
    private System.Collections.Generic.List<RoomInfo> roomList;
    /// <summary>
    /// Set once Update hands a non-expired prompt to Prompt; only DonePrompting clears it, and
    /// while it is set nothing more is dequeued.
    /// </summary>
    private bool prompting;
    public static JoinGamePromptController _instance;
    /// <summary>
    /// Mode in effect before the last SwitchDisplayMode; only one level is kept.
    /// </summary>
    private JoinGamePromptController.DisplayMode lastDisplayMode;
    public JoinGamePrompt startPrompt;
    public JoinGamePrompt deathPrompt;
    public JoinGamePrompt bottomPrompt;

    public partial class PromptInfo
    {
        public RoomInfo roomInfo;
        public string lobbyId;
        public string friendDisplayName;
        public float timestamp;
        public bool created;
        public bool friend;

        public PromptInfo(RoomInfo info, float time, bool created, bool friend, string friendDisplayName, string lobbyId = null)
        {
            timestamp = time;
            roomInfo = info;
            this.created = created;
            this.friend = friend;
            this.friendDisplayName = friendDisplayName;
            this.lobbyId = lobbyId;
        }

        /// <summary>
        /// A prompt with a lobby id never expires. A room prompt expires when it has no room, or
        /// its room left the list, closed or filled, or ten seconds passed: queued at Time.time
        /// 100, it is expired from 110 on.
        /// </summary>
        public bool Expired()
        {
            if (!string.IsNullOrEmpty(lobbyId))
            {
                return false;
            }

            if (roomInfo == null)
            {
                return true;
            }

            if (roomInfo.removedFromList || !roomInfo.IsOpen || roomInfo.PlayerCount == roomInfo.MaxPlayers || Time.time >= (timestamp + 10f))
            {
                return true;
            }
            return false;
        }
    }

    public JoinGamePromptController()
    {
        queuedPrompts = new Queue<PromptInfo>();
        queuedFriendPrompts = new Queue<PromptInfo>();
        recentlyQueuedRooms = new Queue<string>();
    }

    public static JoinGamePromptController Instance()
    {
        return _instance;
    }

    /// <summary>
    /// Instance() returns whichever controller ran Awake last, and that object survives scene
    /// loads.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        _instance = this;
    }

    /// <summary>
    /// Kicks off a friend prompt after a few secconds if the friend is still valid
    /// </summary>
    /// <param name="friendStatus">Friend info</param>
    // lobbyId overrides friendStatus
    public void DoFriendPrompt(NetworkManagerTorrinex.FriendStatus friendStatus, string lobbyId = null)
    {
        // Outside the lobby the call does nothing and queues nothing.
        if (!PhotonNetwork.insideLobby)
        {
            return;
        }

        // Show a prompt based on whether or not the room is in the lobby
        // The lobby contains all public rooms
        if (!string.IsNullOrEmpty(lobbyId))
        {
            // A lobby prompt wipes what is on screen and needs no room lookup; it is queued with a
            // null room.
            startPrompt.Clear();
            deathPrompt.Clear();
            bottomPrompt.Clear();
            queuedFriendPrompts.Enqueue(new PromptInfo(null, Time.time, false, true, friendStatus.displayName, lobbyId));
        }
        else
        {
            // Otherwise the friend's room is polled for up to five seconds; if it never shows up,
            // nothing is queued.
            StartCoroutine(FindRoomThen(friendStatus.roomName, (RoomInfo roomInfo) =>
            {
                // Any prompt on screen for this friend's room is dropped before deciding whether
                // to queue a new one.
                KillFriendPrompt(friendStatus);
                // Skips the room if a friend prompt for it is already waiting; lobby prompts have
                // no room and are passed over.
                foreach (PromptInfo info in queuedFriendPrompts)
                {
                    if (info != null && info.roomInfo != null && roomInfo != null && string.Equals(info.roomInfo.Name, roomInfo.Name))
                    {
                        return;
                    }
                }

                // Example: room Arena and friend 42 give the key Arena:42.
                string key = string.Format("{0}:{1}", roomInfo.Name, friendStatus.friendId);
                if (!recentlyQueuedRooms.Contains(key))
                {
                    recentlyQueuedRooms.Enqueue(key);
                    // Adding an eleventh key drops the oldest, so that pair can be queued again.
                    if (recentlyQueuedRooms.Count > 10)
                    {
                        recentlyQueuedRooms.Dequeue();
                    }

                    // created is true when the room's creatorFriendId equals this friend's id.
                    queuedFriendPrompts.Enqueue(new PromptInfo(roomInfo, Time.time, string.Equals((string)roomInfo.CustomProperties["creatorFriendId"], friendStatus.friendId), true, friendStatus.displayName));
                }
            }, 5f));
        }
    }

    /// <summary>
    /// Removes any glowing prompts for a certain friend from the screen
    /// </summary>
    /// <param name="friendStatus">information about the friend</param>
    public void KillFriendPrompt(NetworkManagerTorrinex.FriendStatus friendStatus)
    {
        // Clears by room name, so prompts for other rooms stay on screen.
        startPrompt.Clear(friendStatus.roomName);
        deathPrompt.Clear(friendStatus.roomName);
        bottomPrompt.Clear(friendStatus.roomName);;
    }

    /// <summary>
    /// Checks the room list at once, then about once a second until the timeout passes; on the
    /// first room whose name matches, it calls roomAction once and stops.
    /// </summary>
    private IEnumerator FindRoomThen(string roomName, RoomAction roomAction, float timeout)
    {
        float endTime = Time.time + timeout;

        while(Time.time < endTime)
        {
            foreach(RoomInfo roomInfo in PhotonNetwork.GetRoomList())
            {
                if(string.Equals(roomInfo.Name, roomName))
                {
                    roomAction(roomInfo);
                    yield break;
                }
            }

            yield return Util.WaitForSeconds(1f);
        }
    }

    public override void OnReceivedRoomListUpdate()
    {
        // While this returns, nothing is queued and the room snapshot is not refreshed.
        if(!ServerSideSettings.CurrentSettings().doJoinPrompts || !GameController.gameInvites)
        {
            return;
        }

        // The first update only records rooms, so rooms that already existed then never produce a
        // prompt.
        if (roomList == null)
        {
            roomList = new List<RoomInfo>(PhotonNetwork.GetRoomList());
        }
        else
        {
            foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList())
            {
                // A room counts as new only if it is absent from the previous snapshot under
                // RoomInfo equality.
                if (roomInfo != null && !roomList.Contains(roomInfo))
                {
                    string friendCreator = (string)roomInfo.CustomProperties["creatorFriendId"];
                    // Rooms created by a friend are left to the friend-prompt path.
                    if (!string.IsNullOrEmpty(friendCreator) && NetworkManagerTorrinex.Instance().IsFriend(friendCreator))
                    {
                        continue;
                    }

                    // A room whose name is already in the general queue is not queued twice.
                    bool allowPrompt = true;
                    foreach (PromptInfo promptInfo in queuedPrompts)
                    {
                        if (string.Equals(promptInfo.roomInfo.Name, roomInfo.Name))
                        {
                            allowPrompt = false;
                            break;
                        }
                    }

                    if (allowPrompt)
                    {
                        queuedPrompts.Enqueue(new PromptInfo(roomInfo, Time.time, true, false, string.Empty));
                    }
                }
            }

            // The next update compares against this list.
            roomList = new List<RoomInfo>(PhotonNetwork.GetRoomList());
        }
    }

    void Update()
    {
        // Ignore updates if one of the currently displayed prompts is on screen, or we have no prompts to show
        if (prompting || queuedPrompts.Count == 0 && queuedFriendPrompts.Count == 0 || displayMode == DisplayMode.OFF)
        {
            return;
        }

        // Queues are kept but not drained until the client sits in the lobby and is online.
        if (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
        {
            return;
        }

        if (NetworkManagerTorrinex.IsInOfflineMode())
        {
            return;
        }

        PromptInfo promptInfo;
        // Process friend prompts before others
        if (queuedFriendPrompts.Count > 0)
        {
            // An expired friend prompt is discarded, and the method returns either way, so general
            // prompts wait until the friend queue is empty.
            promptInfo = queuedFriendPrompts.Dequeue();
            if (promptInfo != null && !promptInfo.Expired())
            {
                Prompt(promptInfo);
                prompting = true;
            }
            return;
        }

        if (queuedPrompts.Count > 0)
        {
            promptInfo = queuedPrompts.Dequeue();
            if (promptInfo != null && !promptInfo.Expired())
            {
                Prompt(promptInfo);
                prompting = true;
            }
        }
    }

    private void Prompt(PromptInfo promptInfo)
    {
        // Rejects prompts that are expired, for invisible rooms, with neither room nor lobby id,
        // or for a room whose creator property equals the local player name.
        if (promptInfo == null || promptInfo.Expired() ||
                    ((promptInfo.roomInfo != null && !promptInfo.roomInfo.IsVisible) || string.IsNullOrEmpty(promptInfo.lobbyId) && promptInfo.roomInfo == null) ||
                    promptInfo.roomInfo != null && promptInfo.roomInfo.CustomProperties != null &&
                    string.Equals(PhotonNetwork.playerName, (string)promptInfo.roomInfo.CustomProperties["creator"]))
        {
            return;
        }

        // OFF matches no case, so nothing is shown.
        switch (displayMode)
        {
            case DisplayMode.START:
                startPrompt.Prompt(promptInfo);
                break;

            case DisplayMode.DEATH:
                deathPrompt.Prompt(promptInfo);
                break;

            case DisplayMode.BOTTOM:
                bottomPrompt.Prompt(promptInfo);
                break;
        }
    }

    /// <summary>
    /// Lets Update dequeue the next prompt.
    /// </summary>
    public void DonePrompting()
    {
		prompting = false;
    }

    /// <summary>
    /// Clears all three prompt slots and saves the old mode; two switches in a row lose the first
    /// mode.
    /// </summary>
    public void SwitchDisplayMode(DisplayMode displayMode)
    {
        lastDisplayMode = this.displayMode;

        startPrompt.Clear();
        deathPrompt.Clear();
        bottomPrompt.Clear();

        this.displayMode = displayMode;
    }

    /// <summary>
    /// Returns to the saved mode without clearing prompts; LootBox calls this when its menu closes.
    /// </summary>
    public void RestoreDisplayMode()
    {
        displayMode = lastDisplayMode;
    }

    /// <summary>
    /// Where join prompts are shown; OFF holds them back.
    /// </summary>
    public enum DisplayMode
    {
        OFF,
        START,
        DEATH,
        BOTTOM
    }

    /// <summary>
    /// What to do with a room once it is found.
    /// </summary>
    public delegate void RoomAction(RoomInfo room);
}
