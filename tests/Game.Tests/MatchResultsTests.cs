using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J23/J24: the match-over results pay their coins when the player leaves them, once.</summary>
public class MatchResultsTests : GameTest
{
    [Fact]
    public void TheResultsCoinsArePaidOnceWhenThePlayerLeavesTheResults()
    {
        GameTest.BootStart(60);
        Program.Tap("TutBut.OnPressed", "false");
        Program.Tap("DifficultySelect.SelectDifficulty", "2");
        EngineHost.RunFrames(60);
        GameController.earnableCoins = 100;
        GameController.coinMultLevel = 0;
        int coins = GameController.numCoins;

        // Died 2nd of 5: the killer panel shows first; its dismissal opens the results (5 coins pending).
        Program.Tap("MenuMatchOverMP.Populate", "2", "5");
        Program.Tap("MatchManager.EndMatch");
        Program.Tap("KillerInfoPanel.Dismiss");
        EngineHost.RunFrames(2);
        Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
        Assert.Equal(5, MenuMatchOverMP.xpCoins);
        Assert.Equal(coins, GameController.numCoins);

        Program.Tap("MatchManager.LeaveEarly");
        EngineHost.RunFrames(3);
        Assert.Equal("Empty", SceneManager.GetActiveScene().name);
        Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
        Assert.Equal(coins + 5, GameController.numCoins);
        Assert.Equal(coins + 5, PlayerPrefs.GetInt("numCoins"));

        MenusManager.Instance().CloseAllMenus();   // closing again pays nothing more
        Assert.Equal(coins + 5, GameController.numCoins);
    }
}
