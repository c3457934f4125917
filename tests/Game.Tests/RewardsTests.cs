/*
 * Checks the timed coin rewards: the free reward box and its seven-minute wait, the coin refill
 * that pays for each missed interval and can be fast-tracked, the earnable-coin limits, and
 * rewarded coins reaching the counter, the UI and the saved file.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class RewardsTests : GameTest
{
    [Fact]
    public void FreeRewardBoxGivesCoinsThenWaitsSevenMinutesAndStaysHiddenWithoutVideo()
    {
        BootStart(3);
        RewardBox box = UnityEngine.Object.FindObjectOfType<RewardBox>();
        TorrinexTimer timer = TorrinexTimer.Instance();
        Assert.True(timer.PrizeAvailable());
        int coins = GameController.numCoins;

        box.OpenBox();
        // The box pays between 20 and 32 coins. The wait is then seven minutes, with ten seconds
        // of slack for the frames already run.
        EngineHost.RunFrames(200); // the open animation, then the credit
        int got = GameController.numCoins - coins;
        Assert.InRange(got, 20, 32);
        Assert.Equal("+" + got, box.coinPrizeText.text);
        Assert.Equal(coins + got, PlayerPrefs.GetInt("numCoins"));
        Assert.Equal(1, PlayerPrefs.GetInt("prizeNum"));
        Assert.False(timer.PrizeAvailable());
        Assert.InRange(timer.GetTimeLeft(), 7 * 60 - 10, 7 * 60);
        Assert.False(box.prizeButton.gameObject.activeSelf); // no rewarded video here: the box stays hidden
    }

    [Fact]
    public void CoinRefillPaysEachMissedIntervalAndFastTrackMakesTheNextDueNow()
    {
        // The next refill was due 130 minutes ago. At 20 coins an interval, the dues 130, 70 and
        // 10 minutes ago pay 60, and the next falls 50 minutes ahead.
        PlayerPrefs.SetString("nextReupTicks", DateTime.Now.AddMinutes(-130).Ticks.ToString());
        BootStart(3);
        EngineHost.RunFrames(130); // no refill in the first two seconds
        TimeSpan wait = EventManager.GetTimeUntilReup(out int coins);
        Assert.Equal((TimeSpan.Zero, 60), (wait, coins));
        wait = EventManager.GetTimeUntilReup(out coins);
        Assert.Equal(0, coins);
        Assert.InRange(wait.TotalMinutes, 49, 50);

        // Fast track makes one interval due at once, so the next read pays 20 and saves the
        // fast-track flag.
        EventManager.FastTrack();
        EventManager.GetTimeUntilReup(out coins);
        Assert.Equal(20, coins);
        Assert.Equal(1, PlayerPrefs.GetInt("fastTrack"));
    }

    [Fact]
    public void EarnableCoinsStayBetweenZeroAndTheLimitAndRewardedCoinsAreSaved()
    {
        BootStart(3);
        GameController.earnableCoins = 90;
        // 90 + 25 is capped at the limit of 100. Adding -150 afterwards stops at 0.
        GameController.AddEarnableCoins(25);
        Assert.Equal(100, GameController.earnableCoins);
        Assert.Equal(100, PlayerPrefs.GetInt("earnableCoinsLimit"));
        GameController.AddEarnableCoins(-150);
        Assert.Equal(0, PlayerPrefs.GetInt("earnableCoins"));

        int coins = GameController.numCoins;
        CurrencyUI ui = CurrencyUI.Instance();
        // The rewarded coins reach the counter, the coin text and the saved PlayerPrefs file after
        // one frame.
        ui.GiveRewardedCoins(15, 0, 0f);
        EngineHost.RunFrames(1);
        Assert.Equal(coins + 15, GameController.numCoins);
        Assert.Equal((coins + 15).ToString(), ui.coinsText.text);
        Assert.Contains("\"numCoins\": " + (coins + 15), File.ReadAllText(Path.Combine(dataDir, "PlayerPrefs.json")));
    }
}
