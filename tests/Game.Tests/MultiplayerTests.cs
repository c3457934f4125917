using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J25-J28: connecting (always offline), rooms, party lobbies and friends.</summary>
public class MultiplayerTests : GameTest
{
    static string SceneOf(int level)
    {
        return new[] { "DinoMap1", "battleMap2", "battleMap3" }[level - (int)Level.MAP1];
    }

    [Fact]
    public void ConnectGoesOfflineAndQuickJoinHostsTheNextLevelInALocalRoom()
    {
        BootStart(2);
        NetworkManagerTorrinex nm = NetworkManagerTorrinex.Instance();
        Assert.True(PhotonNetwork.offlineMode);
        Assert.True(NetworkManagerTorrinex.IsInOfflineMode());

        PlayerPrefs.SetInt("hasPlayedFirstGame", 1);
        int previous = LevelManager.HostLevel();
        int expected = previous == (int)Level.MAP3 ? (int)Level.MAP1 : previous + 1;
        nm.JoinRandomGame();

        Assert.True(PhotonNetwork.inRoom);
        Assert.Equal(expected, (int)PhotonNetwork.room.CustomProperties["map"]);
        Assert.True(PhotonNetwork.room.IsVisible);
        Assert.False(PhotonNetwork.isMessageQueueRunning);
        EngineHost.RunFrames(5);
        Assert.Equal(SceneOf(expected), SceneManager.GetActiveScene().name);
        Assert.True(PhotonNetwork.isMessageQueueRunning);
    }

    [Fact]
    public void OnlineQuickJoinFindsNoServerAndFailedJoinsFallBackOrPrompt()
    {
        BootStart(2);
        NetworkManagerTorrinex nm = NetworkManagerTorrinex.Instance();
        ConnectionOverlay overlay = ConnectionOverlay.Instance();
        PlayerPrefs.SetInt("hasPlayedFirstGame", 1);

        // Online with no server: the connecting prompt stays up, no room, and the reconnect goes offline.
        nm.Disconnect();
        overlay.HideAll();
        nm.JoinRandomGame();
        Assert.True(overlay.connectingPrompt.activeSelf);
        EngineHost.RunFrames(60);
        Assert.False(PhotonNetwork.inRoom);
        Assert.True(PhotonNetwork.offlineMode);
        Assert.True(overlay.connectingPrompt.activeSelf);

        // A named room that is gone falls back to quick join; any other error code is shown.
        nm.OnPhotonJoinRoomFailed(new object[] { (short)32758, "Game does not exist" });
        Assert.True(PhotonNetwork.inRoom);
        Assert.False(overlay.joinFailPrompt.activeSelf);
        nm.OnPhotonJoinRoomFailed(new object[] { (short)-2, "Bad request" });
        Assert.True(overlay.joinFailPrompt.activeSelf);
        Assert.Equal(Localizer.String("gr_171", false, "-2"), overlay.joinFailText.text);
    }

    [Fact]
    public void PartyLobbyFailsWithoutChatAndBadCodesKeepJoinCovered()
    {
        BootStart(2);
        LobbyManager lm = LobbyManager.Instance();
        GameLobbyMenu menu = lm.gameLobbyMenu;
        Assert.NotNull(menu);

        lm.CreateDuosLobby();
        Assert.True(menu.gameObject.activeSelf);
        Assert.True(menu.fullMessageCover.activeSelf);
        EngineHost.RunFrames(130);
        Assert.False(NetworkManagerTorrinex.Instance().CanChat());
        Assert.Equal(Localizer.String("gr_297"), menu.fullMessageText.text);
        Assert.False(menu.readyButton.activeSelf);
        lm.ReadyUnready(); // no lobby: nothing to ready in
        Assert.False(lm.InviteOnly());

        // Chat is filtered and published; with chat down nothing goes out, the entry is cleared.
        menu.chatEntryInput.text = "hello";
        menu.SendChatMessage();
        Assert.Equal(string.Empty, menu.chatEntryInput.text);

        // A game code: a bad one keeps the join button covered; a copied good one is pasted in.
        GameCodePanel panel = new GameObject("code").AddComponent<GameCodePanel>();
        panel.input = new GameObject("input").AddComponent<UnityEngine.UI.InputField>();
        panel.buttonCover = new GameObject("cover");
        panel.OnEndEdit("AB");
        Assert.True(panel.buttonCover.activeSelf);
        string code = Util.CreateShortId();
        UniClipboard.SetText("not a code");
        panel.Paste();
        Assert.Equal(string.Empty, panel.input.text);
        UniClipboard.SetText(code);
        panel.Paste();
        Assert.Equal(code, panel.input.text);
        panel.OnEndEdit(panel.input.text);
        Assert.False(panel.buttonCover.activeSelf);
        panel.Join();
        EngineHost.RunFrames(130);
        Assert.Equal(Localizer.String("gr_297"), menu.fullMessageText.text);

        // Outside the start and character menus a lobby is refused.
        menu.fullMessageText.text = string.Empty;
        MenusManager.Instance().CloseAllMenus(); // as in a match
        lm.CreateSquadsLobby();
        EngineHost.RunFrames(130);
        Assert.Equal(string.Empty, menu.fullMessageText.text);
    }

    [Fact]
    public void ReadyBotsOnlyPartyCountsDownAndHostsAPrivateRoomForItself()
    {
        BootStart(2);
        GameController.SelectedGameType = GameType.DUO;
        var lobby = new LobbyManager.GameLobby("AB3CDE5F", GameType.DUO, null);
        lobby.friendId = PlayerPrefs.GetString("friendId");
        lobby.connecting = false;
        lobby.Ready(true);
        lobby.ToggleBotsOnly();
        // The chat would echo our own update back to us each second.
        for (int frame = 0; frame < 400 && !lobby.joining; frame++)
        {
            if (frame % 60 == 0)
            {
                lobby.ProcessUpdateMessage(JsonUtility.FromJson<LobbyManager.LobbyUpdateMessage>(JsonUtility.ToJson(lobby.status)));
            }
            EngineHost.Step();
            lobby.Service();
            Assert.False(PhotonNetwork.inRoom && frame < 290); // a fully ready party waits 5 s
        }
        Assert.True(lobby.matchmaking && lobby.fastMatchmake && lobby.botsOnly);
        lobby.Service();

        Assert.True(PhotonNetwork.inRoom);
        Assert.False(PhotonNetwork.room.IsVisible);
        Assert.Equal(GameType.DUO, (GameType)PhotonNetwork.room.CustomProperties["gameType"]);
        Assert.Equal("AB3CDE5F", PhotonNetwork.player.CustomProperties["partyId"]);
        Assert.Equal(1, PhotonNetwork.player.CustomProperties["partySize"]);
        Assert.Equal(PhotonNetwork.room.Name, lobby.status.gameName); // told the party which room
    }

    /// <summary>The join prompts are the controller's children in the scene, each with its animator.</summary>
    internal static void GivePrompts(JoinGamePromptController controller)
    {
        JoinGamePrompt Make(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(controller.transform);
            JoinGamePrompt prompt = go.AddComponent<JoinGamePrompt>();
            prompt.animator = go.AddComponent<Animator>();
            return prompt;
        }
        controller.startPrompt = Make("start");
        controller.deathPrompt = Make("death");
        controller.bottomPrompt = Make("bottom");
    }

    [Fact]
    public void FriendsAreAddedAndRemovedThroughThePromptAndTheInviteLinkIsShared()
    {
        BootStart(2);
        NetworkManagerTorrinex nm = NetworkManagerTorrinex.Instance();
        EngineHost.RunFrames(16 * 60); // the chat keep-alive makes the chat client (it finds no server)
        GivePrompts(JoinGamePromptController.Instance());
        MenuFriends friends = MenuFriends.Instance();
        friends.prompt.SetActive(false);
        var bob = new NetworkManagerTorrinex.FriendStatus(true, "F1", "Bob", nm.GameVersion());

        friends.PromptAddFriend(bob); // menu closed: kept until it opens
        Assert.False(friends.prompt.activeSelf);
        friends.OpenMenu();
        Assert.True(friends.prompt.activeSelf);
        Assert.Equal(Localizer.String("gr_266", false, "Bob"), friends.promptText.text);
        friends.OnPromptYes();
        Assert.Equal("{\"friendIdsToNotify\":[\"F1\"],\"friendIds\":[\"F1\"]}", PlayerPrefs.GetString("friendsList"));
        Assert.Equal("Bob", JsonUtility.FromJson<NetworkManagerTorrinex.FriendStatus>(PlayerPrefs.GetString("friendStatus:F1")).displayName);
        nm.AddFriend("F1", "Robert"); // already a friend: nothing changes
        Assert.Single(nm.friendsList.friendIds);

        // Status updates are kept for friends only.
        bob.roomName = "R1";
        nm.OnStatusUpdate("F1", ExitGames.Client.Photon.Chat.ChatUserStatus.Offline, true, JsonUtility.ToJson(bob));
        Assert.Contains("\"roomName\":\"R1\"", PlayerPrefs.GetString("friendStatus:F1"));
        nm.OnStatusUpdate("F9", ExitGames.Client.Photon.Chat.ChatUserStatus.Online, true, JsonUtility.ToJson(bob));
        Assert.False(PlayerPrefs.HasKey("friendStatus:F9"));

        friends.PromptRemoveFriend(bob);
        Assert.Equal(Localizer.String("gr_265"), friends.promptText.text);
        friends.OnPromptYes();
        Assert.False(nm.IsFriend("F1"));
        Assert.False(PlayerPrefs.HasKey("friendStatus:F1"));
        Assert.Equal("{\"friendIdsToNotify\":[],\"friendIds\":[]}", PlayerPrefs.GetString("friendsList"));

        string shared = null;
        Application.LogCallback grab = (message, stack, type) => { if (message.StartsWith("Share: subject")) shared = message; };
        Application.logMessageReceived += grab;
        nm.InviteFriend();
        Application.logMessageReceived -= grab;
        Assert.Contains("?friendId=" + PlayerPrefs.GetString("friendId") + "&displayName=", shared);
    }

    [Fact]
    public void RegionIsSavedAndReconnectsOfflineWhileFailedOnlineConnectsEndInTheConnectivityPrompt()
    {
        BootStart(2);
        NetworkManagerTorrinex nm = NetworkManagerTorrinex.Instance();
        RegionPanel panel = UnityEngine.Object.FindObjectOfType<RegionPanel>();

        panel.ChangeRegion((int)E_REGION.EU);
        Assert.Equal((int)E_REGION.EU, PlayerPrefs.GetInt("serverRegion"));
        Assert.True(panel.check_eu.activeSelf);
        Assert.False(panel.check_auto.activeSelf);
        Assert.False(PhotonNetwork.connected); // dropped to reconnect in the new region
        EngineHost.RunFrames(120);
        Assert.True(PhotonNetwork.offlineMode); // Connect() goes offline again

        // Picking the region already in use does not drop the connection.
        panel.ChangeRegion((int)E_REGION.EU);
        Assert.True(PhotonNetwork.offlineMode);

        // Turning the online switch on ends offline again, as Connect() decides.
        new GameObject("online").AddComponent<OnlineMode>();
        Assert.False(PhotonNetwork.offlineMode);
        EngineHost.RunFrames(2);
        Assert.True(PhotonNetwork.offlineMode);

        // A real connect finds no server: the first two failures retry (offline), the third prompts.
        ConnectionOverlay overlay = ConnectionOverlay.Instance();
        overlay.HideAll();
        for (int attempt = 1; attempt <= 3; attempt++)
        {
            Assert.False(overlay.connectivityPrompt.activeSelf);
            nm.Disconnect();
            nm.Connect1();
            Assert.Equal(CloudRegionCode.none, PhotonNetwork.CloudRegion);
            EngineHost.RunFrames(90);
            Assert.Equal(attempt < 3, PhotonNetwork.offlineMode);
        }
        Assert.True(overlay.connectivityPrompt.activeSelf);
        Assert.True(overlay.canvas.activeSelf);
        Assert.False(PhotonNetwork.connected); // no further retry after the prompt

    }
}
