using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J14, J23, J24 from the start: Play makes the player and the bots, the zone closes in on the player (no input
/// moves it), its death ends the match, the results open, and leaving them pays their coins once.</summary>
public class MatchResultsTests : GameTest
{
    [Fact]
    public void AMatchFromPlayEndsInTheResultsWhoseCoinsArePaidOnceOnLeaving()
    {
        GameTest.BootStart(60);
        int coins = GameController.numCoins;
        Program.Tap("TutBut.OnPressed", "false");
        Program.Tap("DifficultySelect.SelectDifficulty", "2");
        EngineHost.RunFrames(60 * 20);
        NetworkedPlayer me = NetworkedPlayer.myPlayer;
        Assert.True(me.hasSpawned);
        Assert.True(Object.FindObjectsOfType<AIPlayer>().Length > 1);
        Assert.Contains(Object.FindObjectsOfType<WorldPickup>(), p => !p.IsHidden());   // the countdown dropped the arena's loot

        for (int i = 0; i < 60 * 600 && MenusManager.Instance().GetCurMenuType() != MenuType.MP_MATCH_OVER; i++)
            EngineHost.RunFrames(1);
        Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
        Assert.False(me != null && me.IsAlive());
        Assert.Contains("\"offlineMatches\":1", PlayerPrefs.GetString("playerStats"));
        Assert.True(PlayerPrefs.GetInt("highScore") >= 5);
        int prize = MenuMatchOverMP.xpCoins;
        Assert.True(prize >= 5);
        Assert.Equal(coins, GameController.numCoins);

        Program.Tap("MatchManager.LeaveEarly");
        EngineHost.RunFrames(3);
        Assert.Equal("Empty", SceneManager.GetActiveScene().name);
        Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
        Assert.Equal(coins + prize, PlayerPrefs.GetInt("numCoins"));

        MenusManager.Instance().CloseAllMenus();   // closing again pays nothing more
        Assert.Equal(coins + prize, GameController.numCoins);
    }
}
