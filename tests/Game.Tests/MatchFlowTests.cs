/*
 * Runs matches from the start scene: BootMatch picks a game type, joins a random game and runs ten
 * frames, and bots come from AIPlayer.Create as a match adds them. Scoreboard and kill-feed
 * changes go through MatchManager RPCs sent to all, each followed by one frame so the handlers run
 * before the checks. The tests cover duo teams, kills and zone deaths, a self-kill, the results of
 * an offline match, leaving early, and the scene each hosted map number loads. A frame stands for
 * 1/60 s, as the waits of 60 * 15 and reportDuration * 60 assume.
 */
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

    // A bot as the match adds one (AIPlayer.Create, from the start's prefab), with the name the scoreboard shows.
    static AIPlayer AddBot() => (AIPlayer)AIPlayer.Create();

    [Fact]
    public void DuoPartyKeepsTogetherAndBotsFillTheFullestOpenTeam()
    {
        BootStart();
        GameController.SelectedGameType = GameType.DUO;
        NetworkManagerTorrinex.Instance().JoinRandomGame();
        // A party of two joins (the lobby's properties, set once the room is joined).
        PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "partyId", "p1" }, { "partySize", 2 } });
        EngineHost.RunFrames(10);
        MatchManager mm = MatchManager.Instance();
        NetworkedPlayer me = NetworkedPlayer.myPlayer;
        AIPlayer[] bots = { AddBot(), AddBot(), AddBot() };
        EngineHost.RunFrames(3);
        Assert.True(me.HasTeam());
        Assert.Equal(me.teamId, NetworkedPlayer.myTeam);
        Assert.All(bots, b => Assert.False(b.HasTeam()));   // bots wait until the room closes
        // Closing the room is what puts the waiting bots on teams.
        mm.CloseRoom();
        EngineHost.RunFrames(5);
        // The first two bots share a team that is not the party's, and the third starts one of its
        // own; the scoreboard lists it under that team.
        Assert.Equal(bots[0].teamId, bots[1].teamId);
        Assert.NotEqual(me.teamId, bots[0].teamId);
        Assert.NotEqual(bots[0].teamId, bots[2].teamId);
        Assert.NotEqual(me.teamId, bots[2].teamId);
        Assert.Contains(mm.ScoresList(), e => e.name == bots[2].fakeName && e.team == bots[2].teamId);
    }

    // The kill feed's scene object and its row prefab (missing scene data): rows are copies of the match scene's KillReport.
    static DeathMessageQueue StandInKillFeed()
    {
        var feed = new GameObject("feed").AddComponent<DeathMessageQueue>();
        // Rows are copied from the KillReport found in the loaded match scene.
        feed.reportPrefab = Object.FindObjectOfType<KillReport>();
        UIManager.Instance().deathMessageQueue = feed;
        return feed;
    }

    static void Rpc(string method, params object[] args)
    {
        // Sent to all clients through MatchManager's view; one frame then lets the RPC handler
        // run.
        MatchManager.Instance().photonView.RPC(method, PhotonTargets.All, args);
        EngineHost.RunFrames(1);
    }

    [Fact]
    public void KillCountsOnTheScoreboardAndShowsInTheKillFeed()
    {
        BootMatch(GameType.SOLO);
        string hero = PhotonNetwork.player.NickName;
        AIPlayer bot = AddBot();
        EngineHost.RunFrames(1);
        // Puts the bot on the scoreboard by its view id with zero scores, so the scoreboard lists
        // two entries: the player and the bot.
        Rpc("UpdateMatchScoreboard", (int)ScoreboardOp.UpdateScores, PhotonNetwork.masterClient, bot.AiPhotonViewId(), 0, 0, 0);
        DeathMessageQueue feed = StandInKillFeed();
        Assert.Equal(2, MatchManager.Instance().ScoresList().Count);

        // Arguments: the killer as player and view id (-1 for a human), the killee as master
        // client and the bot's view id, then the kill type.
        Rpc("ReportKill", PhotonNetwork.player, -1, PhotonNetwork.masterClient, bot.AiPhotonViewId(), (int)KillType.KILL);
        MatchManager.Instance().MyScore(out ScoreboardEntry mine);
        Assert.Equal(1, mine.kills);
        // The killed bot leaves the scoreboard while the killer's kills go to 1.
        Assert.DoesNotContain(MatchManager.Instance().ScoresList(), e => e.name == bot.fakeName);
        KillReport row = feed.GetComponentsInChildren<KillReport>().Single();
        Assert.Equal((hero, bot.fakeName), (row.killerName.text, row.killeeName.text));

        // A zone death names the player; the row leaves after reportDuration.
        Rpc("ReportBoundsDeath", PhotonNetwork.player, -1);
        Assert.Contains(feed.GetComponentsInChildren<KillReport>(), r => r.killerName.text == hero && r.killeeName.text == "AI");
        // Waits the report's duration at 60 frames a second plus five frames; a duration of 3
        // would give 185 frames.
        EngineHost.RunFrames((int)(feed.reportDuration * 60) + 5);
        Assert.Empty(feed.GetComponentsInChildren<KillReport>());
    }

    [Fact]
    public void SelfKillRemovesThePlayerWithoutAKill()
    {
        BootMatch(GameType.SOLO);
        // The player is named as both killer and killee, so no kill is counted and the player's
        // entry is removed.
        Rpc("ReportKill", PhotonNetwork.player, -1, PhotonNetwork.player, -1, (int)KillType.ZONE);
        MatchManager.Instance().MyScore(out ScoreboardEntry mine);
        Assert.Equal(0, mine.kills);
        Assert.Empty(MatchManager.Instance().ScoresList());
    }

    [Fact]
    public void ResultsOfAnOfflineMatchAreCountedOnceAndTheMatchOverMenuOpens()
    {
        BootMatch(GameType.SOLO);
        EngineHost.RunFrames(60 * 15);        // past the countdown: the player has spawned
        Assert.True(NetworkedPlayer.myPlayer.hasSpawned);
        // Fixed so the rewards below are predictable: medium difficulty, no coin multiplier and
        // 100 earnable coins.
        GameController.difficulty = Difficulty.MEDIUM;
        GameController.coinMultLevel = 0;
        GameController.earnableCoins = 100;
        int offline = GameController.playerStats.offlineMatches, matches = GameController.matchesRun;

        KillerInfoPanel panel = UIManager.Instance().killerInfoPanel;   // hidden until it presents a killer

        // Rank 2 of 5, no kills, the starting (unarmed, common) gun as all its gear, medium: 75 + 2 = 77 XP halved
        // offline to 38; coins 38/10 = 3, raised to 5.
        MenuMatchOverMP.Instance().Populate(2, 5);
        Assert.Equal(38, PlayerPrefs.GetInt("highScore"));
        Assert.Equal(5, MenuMatchOverMP.xpCoins);
        // The 5 coins paid out come off the 100 earnable, leaving 95.
        Assert.Equal(95, GameController.earnableCoins);
        Assert.Equal("#2", panel.rankText.text);
        // playerStats is saved as JSON, and the offline match count must be one higher.
        Assert.Contains("\"offlineMatches\":" + (offline + 1), PlayerPrefs.GetString("playerStats"));

        MenuMatchOverMP.Instance().Populate(2, 5);   // a second report of the same match adds nothing
        Assert.Equal(38, PlayerPrefs.GetInt("highScore"));

        // Ending the match leaves the room, opens MP_MATCH_OVER and counts one more match run.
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
        Assert.NotNull(NetworkedPlayer.myPlayer);
        // Leaving early unloads the match to the "Empty" scene, removes every NetworkedPlayer and
        // returns to the start menu.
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
        // Six calls to HostLevel, which together must give each of 0, 1 and 2.
        for (int i = 0; i < 6; i++)
            hosted.Add(LevelManager.HostLevel());
        Assert.Equal(new HashSet<int> { 0, 1, 2 }, hosted);
        foreach (int map in hosted)
        {
            // A known map gives a non-null result from LoadLevel, and its scene is active two
            // frames later.
            Assert.NotNull(LevelManager.LoadLevel((Level)map));
            EngineHost.RunFrames(2);
            Assert.Equal(scenes[(Level)map], SceneManager.GetActiveScene().name);
        }
        // Level.COUNT lies past the maps, so LoadLevel gives null and the start menu stays
        // current.
        Assert.Null(LevelManager.LoadLevel(Level.COUNT));
        Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
    }
}
