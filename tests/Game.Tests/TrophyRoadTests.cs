/*
 * Builds a small trophy road in code, with two leagues and a gem milestone between them, then
 * drives it through TrophyRoadManager. UpdateTrophies applies the current league's award for a
 * match rank, the league follows the highest count reached, a reached gem prize is claimed once
 * into GameController and PlayerPrefs, and the count stays at zero or above.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TrophyRoadTests : GameTest
{
    /// <summary>
    /// Makes a milestone at a trophy count with a gem prize and no prize object; its name is used
    /// in the PlayerPrefs claim key.
    /// </summary>
    static T Stone<T>(MenuTrophyRoad road, string name, int trophies, int gems) where T : Milestone =>
        MenuTestKit.Make<T>(road.transform, m =>
        {
            m.gameObject.name = name;
            m.trophies = trophies;
            m.prizeType = E_MILESTONE_PRIZE.GEMS;
            m.prizeAmount = gems;
            m.prizeObj = null;
        });

    /// <summary>
    /// Gives a node one claim button and empty notification and check lists, enough for Refresh and
    /// TryClaim.
    /// </summary>
    static TrophyRoadNode Node(MenuTrophyRoad road, Milestone m) => MenuTestKit.Make<TrophyRoadNode>(road.transform, n =>
    {
        n.milestone = m;
        n.claimButtons = new[] { MenuTestKit.Child(n.gameObject, "claim").AddComponent<Button>() };
        n.notificationObjs = new GameObject[0];
        n.checkObjs = new GameObject[0];
    });

    [Fact]
    public void MatchRanksMoveTrophiesAndLeagueAndReachedGemPrizeIsClaimedOnce()
    {
        BootStart();                              // the managers the prizes report through (analytics)
        // Starts from zero trophies so the awards below add up from nothing.
        PlayerPrefs.SetString("leagueInfo", "{\"trophies\":0,\"highestTrophies\":0}");
        GameController.numGems = 100;
        MenuTrophyRoad road = MenuTestKit.Make<MenuTrophyRoad>();
        MenuTestKit.Make<TrophyRoadConfirmationWindow>();
        League iron = Stone<League>(road, "iron", 0, 0);
        // Awards are indexed by match rank: first gives 10, second 6, third -3.
        iron.trophyAwards = new[] { 10, 6, -3 };
        Milestone gems = Stone<Milestone>(road, "gems10", 10, 25);
        League bronze = Stone<League>(road, "bronze", 20, 0);
        bronze.trophyAwards = new[] { 8, 4, -5 };
        // The milestones are listed in rising trophy order.
        MenuTestKit.Make<TrophyRoadManager>(setup: t => t.milestones = new Milestone[] { iron, gems, bronze });
        TrophyRoadNode gemsNode = Node(road, gems);
        Node(road, bronze);

        road.Refresh();
        Assert.False(gemsNode.claimButtons[0].interactable); // not reached: nothing to claim
        Assert.Same(iron, TrophyRoadManager.league);

        // 0 + 10 = 10, which reaches the gem milestone at 10 but not bronze at 20.
        TrophyRoadManager.UpdateTrophies(1, out League league, out int trophies, out int change);
        Assert.Equal((10, 10), (change, trophies));
        Assert.True(gems.HasBeenReached());
        Assert.False(bronze.HasBeenReached());
        // 10 + 10 = 20 reaches bronze, so the league moves up.
        TrophyRoadManager.UpdateTrophies(1, out league, out trophies, out change);
        Assert.Same(bronze, league);
        TrophyRoadManager.UpdateTrophies(9, out league, out trophies, out change); // past the last rank: the last award
        // 20 - 5 = 15, below bronze's 20, yet the league stays because it follows the highest
        // count.
        Assert.Equal((-5, 15), (change, trophies));
        Assert.Same(bronze, league); // the league follows the highest count
        Assert.Equal(2, TrophyRoadManager.GetNumUnclaimedPrizes());

        road.Refresh();
        Assert.True(gemsNode.claimButtons[0].interactable);
        gemsNode.TryClaim();
        // 100 + 25 from the gem prize, saved to PlayerPrefs as well.
        Assert.Equal(125, GameController.numGems);
        Assert.Equal(125, PlayerPrefs.GetInt("numGems"));
        Assert.Equal(1, PlayerPrefs.GetInt("milestone_gems10_claimed"));
        // Claiming also saves the league info, with the highest count of 20.
        Assert.Contains("\"highestTrophies\":20", PlayerPrefs.GetString("leagueInfo"));
        Assert.False(gemsNode.claimButtons[0].interactable);
        // A second claim adds nothing because the claim key is already set.
        gemsNode.TryClaim();
        Assert.Equal(125, GameController.numGems);
        Assert.Equal(1, TrophyRoadManager.GetNumUnclaimedPrizes());

        for (int i = 0; i < 4; i++)
            TrophyRoadManager.UpdateTrophies(3, out league, out trophies, out change);
        // Four third places in bronze at -5 each go 15, 10, 5, 0, and the last loss is held at
        // zero.
        Assert.Equal(0, trophies); // never below zero
    }
}
