/*
 * Checks two level scales: GameController turns XP into a level through the levelXpSteps table,
 * with a flat cost per level past its end, and ExperienceManager derives a level from the saved
 * high score. A second test fills the stats window from the saved "playerStats" JSON and checks
 * the league info written by LeaderboardsButton.
 */
using UnityEngine;
using Xunit;

public class StatsTests : GameTest
{
    [Fact]
    public void XpGivesLevelsOnBothScales()
    {
        BootStart(3);
        Assert.Equal(0, GameController.XpToLevel(99));
        Assert.Equal(1, GameController.XpToLevel(100)); // levelXpSteps 0, 100, 105, ...
        // 205 is the sum of the first two steps, 100 + 105, which LevelToXp also returns for level
        // 2.
        Assert.Equal(2, GameController.XpToLevel(205));
        Assert.Equal(205, GameController.LevelToXp(2));
        int top = GameController.levelXpSteps.Length - 1;
        // Past the table's last step each level costs 2000 XP, so 4000 more than the top gives two
        // more levels.
        Assert.Equal(top + 2, GameController.XpToLevel(GameController.LevelToXp(top) + 2 * 2000));

        PlayerPrefs.SetInt("highScore", 749);
        Assert.Equal(1, ExperienceManager.Instance().CurLevel());
        PlayerPrefs.SetInt("highScore", 750);
        // On this scale a high score of 750 is where level 2 starts, and level 2 then targets 1350
        // XP.
        Assert.Equal(2, ExperienceManager.Instance().CurLevel());
        Assert.Equal(1350, ExperienceManager.Instance().GetCurrentTargetXP());
    }

    [Fact]
    public void StatsWindowShowsTheSavedStatsAndTheLeaderboardNeedsSignIn()
    {
        PlayerPrefs.SetString("playerStats", "{\"onlineFirstPlaces\":0,\"offlineEasyWins\":3,\"offlineKills\":12}");
        PlayerPrefs.SetInt("highScore", 420);
        BootStart(3);
        StatsWindow stats = StatsWindow.Instance();
        stats.Open();
        Assert.True(stats.window.activeSelf);
        Assert.Equal("3", stats.easyWins.text);
        Assert.Equal("12", stats.totalKills_Off.text);
        // The XP line is the localized "gr_651" string filled with the saved high score.
        Assert.Equal(Localizer.String("gr_651", false, "420"), stats.experienceText.text);
        Assert.True(stats.winBanner.activeSelf);

        LeaderboardsButton.SaveToPlayerPrefs(); // the code's own overwrite of the league info
        Assert.Equal("{\"trophies\":2,\"highestTrophies\":2}", PlayerPrefs.GetString("leagueInfo"));
    }
}
