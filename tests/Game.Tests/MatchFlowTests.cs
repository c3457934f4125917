using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchFlowTests : GameTest
{
    static void BootMatch(GameType type)
    {
        BootStart();
        GameController.SelectedGameType = type;
        NetworkManagerTorrinex.Instance().JoinRandomGame();
        EngineHost.RunFrames(10);
    }

    // Stands in for the missing player prefabs: a view and the player component (bots owned by the room).
    static T AddPlayer<T>(string name, bool mine) where T : NetworkedPlayer
    {
        var go = new GameObject(name);
        var view = go.AddComponent<PhotonView>();
        if (mine)
            view.TransferOwnership(PhotonNetwork.player);
        var np = go.AddComponent<T>();
        if (np is AIPlayer ai)
            ai.fakeName = name;
        if (mine)
            NetworkedPlayer.myPlayer = np;
        return np;
    }

    [Fact]
    public void DuoPartyKeepsTogetherAndBotsFillTheFullestOpenTeam()
    {
        BootMatch(GameType.DUO);
        MatchManager mm = MatchManager.Instance();
        PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "partyId", "p1" }, { "partySize", 2 } });
        NetworkedPlayer me = AddPlayer<NetworkedPlayer>("me", true);
        AIPlayer[] bots = { AddPlayer<AIPlayer>("bot1", false), AddPlayer<AIPlayer>("bot2", false), AddPlayer<AIPlayer>("bot3", false) };
        EngineHost.RunFrames(3);
        Assert.True(me.HasTeam());
        Assert.Equal(me.teamId, NetworkedPlayer.myTeam);
        Assert.All(bots, b => Assert.False(b.HasTeam()));   // bots wait until the room closes
        mm.CloseRoom();
        EngineHost.RunFrames(5);
        Assert.Equal(bots[0].teamId, bots[1].teamId);
        Assert.NotEqual(me.teamId, bots[0].teamId);
        Assert.NotEqual(bots[0].teamId, bots[2].teamId);
        Assert.NotEqual(me.teamId, bots[2].teamId);
        Assert.Contains(mm.ScoresList(), e => e.name == "bot3" && e.team == bots[2].teamId);
    }

    // The kill feed's scene object and its row prefab (missing scene data): rows are copies of the match scene's KillReport.
    static DeathMessageQueue StandInKillFeed()
    {
        var feed = new GameObject("feed").AddComponent<DeathMessageQueue>();
        feed.reportPrefab = Object.FindObjectOfType<KillReport>();
        UIManager.Instance().deathMessageQueue = feed;
        return feed;
    }

    static void Rpc(string method, params object[] args)
    {
        MatchManager.Instance().photonView.RPC(method, PhotonTargets.All, args);
        EngineHost.RunFrames(1);
    }

    [Fact]
    public void KillCountsOnTheScoreboardAndShowsInTheKillFeed()
    {
        BootMatch(GameType.SOLO);
        string hero = PhotonNetwork.player.NickName;
        AIPlayer bot = AddPlayer<AIPlayer>("Rex", false);
        EngineHost.RunFrames(1);
        Rpc("UpdateMatchScoreboard", (int)ScoreboardOp.UpdateScores, PhotonNetwork.masterClient, bot.AiPhotonViewId(), 0, 0, 0);
        DeathMessageQueue feed = StandInKillFeed();
        Assert.Equal(2, MatchManager.Instance().ScoresList().Count);

        Rpc("ReportKill", PhotonNetwork.player, -1, PhotonNetwork.masterClient, bot.AiPhotonViewId(), (int)KillType.KILL);
        MatchManager.Instance().MyScore(out ScoreboardEntry mine);
        Assert.Equal(1, mine.kills);
        Assert.DoesNotContain(MatchManager.Instance().ScoresList(), e => e.name == "Rex");
        KillReport row = feed.GetComponentsInChildren<KillReport>().Single();
        Assert.Equal((hero, "Rex"), (row.killerName.text, row.killeeName.text));

        // A zone death names the player; the row leaves after reportDuration.
        Rpc("ReportBoundsDeath", PhotonNetwork.player, -1);
        Assert.Contains(feed.GetComponentsInChildren<KillReport>(), r => r.killerName.text == hero && r.killeeName.text == "AI");
        EngineHost.RunFrames((int)(feed.reportDuration * 60) + 5);
        Assert.Empty(feed.GetComponentsInChildren<KillReport>());
    }

    [Fact]
    public void SelfKillRemovesThePlayerWithoutAKill()
    {
        BootMatch(GameType.SOLO);
        Rpc("ReportKill", PhotonNetwork.player, -1, PhotonNetwork.player, -1, (int)KillType.ZONE);
        MatchManager.Instance().MyScore(out ScoreboardEntry mine);
        Assert.Equal(0, mine.kills);
        Assert.Empty(MatchManager.Instance().ScoresList());
    }

    [Fact]
    public void ResultsOfAnOfflineMatchAreCountedOnceAndTheMatchOverMenuOpens()
    {
        BootMatch(GameType.SOLO);
        GameController.difficulty = Difficulty.MEDIUM;
        GameController.coinMultLevel = 0;
        GameController.earnableCoins = 100;
        int offline = GameController.playerStats.offlineMatches, matches = GameController.matchesRun;

        // The match scene's killer panel (missing scene data): its rank label.
        KillerInfoPanel panel = new GameObject("killerInfo").AddComponent<KillerInfoPanel>();
        panel.rankText = panel.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        UIManager.Instance().killerInfoPanel = panel;
        panel.gameObject.SetActive(false);   // shown only while presenting a killer

        // Rank 2 of 5, no kills, no gear, medium: 75 XP halved offline to 37; coins 37/10 = 3, raised to 5.
        MenuMatchOverMP.Instance().Populate(2, 5);
        Assert.Equal(37, PlayerPrefs.GetInt("highScore"));
        Assert.Equal(5, MenuMatchOverMP.xpCoins);
        Assert.Equal(95, GameController.earnableCoins);
        Assert.Equal("#2", panel.rankText.text);
        Assert.Contains("\"offlineMatches\":" + (offline + 1), PlayerPrefs.GetString("playerStats"));

        MenuMatchOverMP.Instance().Populate(2, 5);   // a second report of the same match adds nothing
        Assert.Equal(37, PlayerPrefs.GetInt("highScore"));

        MatchManager.Instance().EndMatch();
        EngineHost.RunFrames(2);
        Assert.True(MatchManager.Instance().GameHasEnded());
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
        Assert.Equal(matches + 1, GameController.matchesRun);
    }

    [Fact]
    public void LeavingEarlyGoesToTheEmptySceneAndTheStartMenu()
    {
        BootMatch(GameType.SOLO);
        AddPlayer<NetworkedPlayer>("me", true);
        EngineHost.RunFrames(1);
        MatchManager.Instance().LeaveEarly();
        EngineHost.RunFrames(3);
        Assert.Equal("Empty", SceneManager.GetActiveScene().name);
        Assert.False(PhotonNetwork.inRoom);
        Assert.Empty(Object.FindObjectsOfType<NetworkedPlayer>());
        Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
    }

    [Fact]
    public void EachHostedMapNumberLoadsItsSceneAndAnUnknownOneGoesBackToStart()
    {
        BootStart();
        var scenes = new Dictionary<Level, string> { { Level.MAP1, "DinoMap1" }, { Level.MAP2, "battleMap2" }, { Level.MAP3, "battleMap3" } };
        var hosted = new HashSet<int>();
        for (int i = 0; i < 6; i++)
            hosted.Add(LevelManager.HostLevel());
        Assert.Equal(new HashSet<int> { 0, 1, 2 }, hosted);
        foreach (int map in hosted)
        {
            Assert.NotNull(LevelManager.LoadLevel((Level)map));
            EngineHost.RunFrames(2);
            Assert.Equal(scenes[(Level)map], SceneManager.GetActiveScene().name);
        }
        Assert.Null(LevelManager.LoadLevel(Level.COUNT));
        Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
    }
}
