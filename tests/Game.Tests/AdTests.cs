/*
 * Checks the game's ad hooks with no ad network behind them, each test booting the start scene
 * first. Rewarded-video presses must leave gems, coins and the saved ad time untouched. Boot and
 * quit must reach the Android activity calls that the test reads from captured output. The
 * interstitial hooks count their showings in PlayerPrefs only once Purchaser.AdsIDPaySuccess has
 * named a mode.
 */
using UnityEngine;
using Xunit;

public class AdTests : GameTest
{
    [Fact]
    public void RewardedVideoButtonsGrantNothingAndTheOffersFallBack()
    {
        BootStart();
        GameController.matchesRun = 1;
        GameController.menuTutorialStatus = 2;
        int gems = GameController.numGems, coins = GameController.numCoins;
        var watchAgain = new GameObject("watchAgain").AddComponent<WatchAgainMenu>();
        watchAgain.watchAgainBG = new GameObject();
        MenuCharacter.Instance().PressedWatchCoinsAd();
        MenuMatchOverMP.Instance().WatchAdPressed();
        PerkPrompt.Instance().PressedVideo();
        watchAgain.PressedWatchAd();
        // Runs three frames so anything the presses started can act before gems, coins and prefs
        // are compared.
        EngineHost.RunFrames(3);
        Assert.Equal(gems, GameController.numGems);
        Assert.Equal(coins, GameController.numCoins);
        Assert.False(PlayerPrefs.HasKey("rewardedVidsTime"));

        // With no ad ready: the free-prize box stays hidden and the start-of-match bonus is never offered.
        Assert.False(Object.FindObjectOfType<RewardBox>().prizeButton.gameObject.activeSelf);
        // Cleared first, so the check below shows that four calls to TryShowPerk never marked a
        // video as offered.
        AdController.vidOffered = false;
        PerkPrompt perk = PerkPrompt.Instance();
        for (int i = 0; i < 4; i++)
            perk.TryShowPerk(true);
        Assert.False(perk.bonusPrompt.activeSelf);
        Assert.False(AdController.vidOffered);
    }

    [Fact]
    public void BootAsksTheActivityForTheAdModeAndQuitGoesOnToTheExitAd()
    {
        // Output.Of captures what the boot logs, so the test can look for the activity call and
        // for the absence of any error line.
        string boot = Output.Of(() => BootStart());
        Assert.Contains("Android activity: AllgetInt()", boot);
        Assert.DoesNotContain("[Error]", boot);
        string quit = Output.Of(() => Program.Tap("QuitBack.Press"));
        Assert.Contains("Android activity: initExit()", quit);
        // The quit output must finish with this fixed line, which comes after the exit call.
        Assert.EndsWith("此处游戏结算界面弹出", quit.Trim());
    }

    [Fact]
    public void AdHooksStayIdleUntilTheJavaSideNamesAnAdMode()
    {
        BootStart();
        Assert.Equal("0", Purchaser.GGInt);
        Assert.False(AdController.Instance().UsingInterstitials());
        Assert.False(AdController.Instance().ShowInterstitialAd());
        var overlay = Object.FindObjectOfType<ConnectionOverlay>();
        // Three rounds of every hook while Purchaser.GGInt is still "0"; none of them may write
        // either counter key.
        for (int i = 0; i < 3; i++)
        {
            overlay.BattleReadyAD();
            MenuMatchOverMP.Instance().MatchOverAD();
            Object.FindObjectOfType<SettingsMenu>().SettingButton();
            Object.FindObjectOfType<StatsWindow>().SettingButton();
        }
        Assert.False(PlayerPrefs.HasKey("wZhunBei") || PlayerPrefs.HasKey("wZhuJieMian"));

        // The Java side's reply picks the mode: in mode "1" the battle-ready prompt counts its showings.
        Purchaser.Instance().AdsIDPaySuccess("1");
        overlay.BattleReadyAD();
        overlay.BattleReadyAD();
        // Two battle-ready calls in mode "1" leave the count at 2, while the main-menu counter
        // stays unwritten.
        Assert.Equal(2, PlayerPrefs.GetInt("wZhunBei", 0));
        Assert.False(PlayerPrefs.HasKey("wZhuJieMian"));
        // Puts back the "0" the boot gave, so the mode chosen here is not left set.
        Purchaser.GGInt = "0";
    }
}
