/*
 * Drives the in-app purchase code without a real store and checks what it grants and saves. Buy
 * calls go through the initialized store and are declined, which is counted from captured console
 * output. Grants happen only when a product is handed to ProcessPurchase, built from the product
 * ids Purchaser holds in its private static fields. Membership, level-pack offers and store prices
 * are then checked through PlayerPrefs flags, GameController's gem and coin counters and the store
 * window.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>What the start scene's code prints while an action runs (Debug.Log and OpenURL go to standard output).</summary>
static class Output
{
    /// <summary>
    /// Swaps the console writer for a StringWriter while the action runs. The finally block
    /// restores the old writer even if the action throws, so later output is not lost to the
    /// capture.
    /// </summary>
    public static string Of(Action action)
    {
        TextWriter old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); }
        finally { Console.SetOut(old); }
        return writer.ToString();
    }

}

public class PurchaseTests : GameTest
{
    /// <summary>
    /// Reads a product id by field name from Purchaser's private static fields, so the tests use
    /// the same ids as the store code.
    /// </summary>
    static string Id(string field) => (string)typeof(Purchaser).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    /// <summary>
    /// Builds a product with that id and type and calls ProcessPurchase directly, as the store
    /// would after a completed purchase.
    /// </summary>
    static void Deliver(string field, ProductType type) =>
        Purchaser.Instance().ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(Id(field), type))));

    [Fact]
    public void EveryBuyButtonReachesTheStoreAndIsDeclined()
    {
        BootStart();
        Purchaser p = Purchaser.Instance();
        Assert.True(p.IsInitialized());
        int gems = GameController.numGems, coins = GameController.numCoins;
        string log = Output.Of(() =>
        {
            p.BuyGemsPack(6);
            p.BuyLevelPack(2);
            p.BuyBeastPack();
            p.BuySurvivorPack();
            p.BuyNoAdsAndHeroPack();
            p.BuyNoAds();
            p.BuySubscription(2);
            // The two frames run inside the capture, so anything printed during them is counted
            // too.
            EngineHost.RunFrames(2);
        });
        // Seven buy calls each produce one declined line, and no currency, pack flag, membership
        // or no-ads state changes.
        Assert.Equal(7, Regex.Matches(log, "declined").Count);
        Assert.Equal(gems, GameController.numGems);
        Assert.Equal(coins, GameController.numCoins);
        Assert.Equal(0, PlayerPrefs.GetInt("beastPackPurchased", 0) + PlayerPrefs.GetInt("heroPackPurchased", 0) + PlayerPrefs.GetInt("boughtLevelPack2", 0));
        Assert.False(p.IsDiamondMember());
        Assert.Equal(0, AdController.noAds);

        // Packs already owned are not offered to the store again; a wrong pack number asks for nothing.
        PlayerPrefs.SetInt("beastPackPurchased", 1);
        PlayerPrefs.SetInt("heroPackPurchased", 1);
        log = Output.Of(() => { p.BuyBeastPack(); p.BuySurvivorPack(); p.BuyGemsPack(7); p.BuySubscription(3); });
        Assert.DoesNotContain("declined", log);
    }

    [Fact]
    public void OnlyAPurchaseHandedToProcessPurchaseGrantsAndUnknownOrNoAdsProductsGrantNothing()
    {
        BootStart();
        int gems = GameController.numGems, coins = GameController.numCoins;
        Deliver("kProductIDGemsPack", ProductType.Consumable);
        // The gems pack grants 300 gems.
        Assert.Equal(gems + 300, GameController.numGems);
        Deliver("kProductIDLevelPack1", ProductType.Consumable);
        // Level pack 1 adds 1600 gems on top (1900 in all), 100 coins and its bought flag.
        Assert.Equal(gems + 1900, GameController.numGems);
        Assert.Equal(coins + 100, GameController.numCoins);
        Assert.Equal(1, PlayerPrefs.GetInt("boughtLevelPack1", 0));

        // An id the game doesn't sell grants nothing; the no-ads product leaves the no-ads flag as it was
        // (AdController.NoAdsPurchased is the code's own empty method).
        Purchaser.Instance().ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition("no_such_product", ProductType.Consumable))));
        // The no-ads product is delivered after an unknown id. Neither one changes gems, coins or
        // either no-ads value.
        Deliver("kProductIDNoAds", ProductType.NonConsumable);
        Assert.Equal(gems + 1900, GameController.numGems);
        Assert.Equal(coins + 100, GameController.numCoins);
        Assert.Equal(0, AdController.noAds);
        Assert.Equal(0, PlayerPrefs.GetInt("noAds", 0));
    }

    [Fact]
    public void MembershipWithoutAReceiptIsClearedAtStartAndOnlyAGivenPurchaseSetsIt()
    {
        Directory.CreateDirectory(dataDir);
        // A membership flag left in PlayerPrefs before boot is cleared because no receipt backs
        // it.
        PlayerPrefs.SetInt("diamondMember", 1);
        BootStart();
        Assert.False(Purchaser.Instance().IsDiamondMember());
        PremiumPrizePanel prize = Purchaser.Instance().diamondPrize;
        // Both button pairs share one Button and one blank object, so the check on the purple
        // button covers the blue one as well.
        prize.blueButton = prize.purpleButton = prize.gameObject.AddComponent<UnityEngine.UI.Button>();
        prize.blueDisabled = prize.purpleDisabled = new GameObject();

        // A delivered monthly membership sets the member state, selects the thanos head and
        // enables the prize button.
        Deliver("kProductID_diamond_membership_monthly", ProductType.Subscription);
        Assert.True(Purchaser.Instance().IsDiamondMember());
        Assert.Equal("thanos_head", PlayerPrefs.GetString("selectedHead"));
        Assert.True(prize.purpleButton.enabled);
    }

    [Fact]
    public void TheStoreWindowShowsNoPricesAndTheFirstLevelPackOfferFromLevelFive()
    {
        BootStart();
        Purchaser p = Purchaser.Instance();
        p.noAdsHeroPrice = new[] { new GameObject().AddComponent<UnityEngine.UI.Text>(), new GameObject().AddComponent<UnityEngine.UI.Text>() };
        p.ShowCoins();
        Assert.True(p.canvas.activeSelf);
        // The coin pack price text shows the -.-- placeholder.
        Assert.Equal("-.--", p.coins1Text.text);
        // The first level-pack offer is visible exactly when the player is at level 5 or above.
        Assert.Equal(ExperienceManager.Instance().CurLevel() >= 5, p.storeSpOffer1.activeSelf);
        Assert.False(p.noAdsHeroStoreButton.activeSelf);
    }
}
