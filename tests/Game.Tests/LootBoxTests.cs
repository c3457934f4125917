using UnityEngine;
using Xunit;

public class LootBoxTests : GameTest
{
    static GameObject[] Three(GameObject parent, string name) =>
        new[] { MenuTestKit.Child(parent, name + 0), MenuTestKit.Child(parent, name + 1), MenuTestKit.Child(parent, name + 2) };

    [Fact]
    public void OpeningACrateGivesGemsCountsTheMissionAndAdvancesTheMenuTutorialOnce()
    {
        BootStart(3);
        var menu = new GameObject("LootBoxMenu");
        menu.SetActive(false);
        GameObject crate = MenuTestKit.Child(menu, "Crate");
        LootBox box = MenuTestKit.Make<LootBox>(crate.transform, b =>
        {
            b.gems = Three(b.gameObject, "gem");
            b.crateTops = Three(b.gameObject, "top");
            b.crateBottoms = Three(b.gameObject, "bottom");
        });
        LootBoxMenuController controller = MenuTestKit.Make<LootBoxMenuController>(setup: c => c.lootBox = box);
        GameController.menuTutorialStatus = 0;
        int gems = GameController.numGems;

        controller.Open((int)Rarity.RARE);
        Assert.True(menu.activeSelf);
        Assert.True(box.crateTops[2].activeSelf);
        Assert.False(box.crateTops[0].activeSelf);
        box.OpenLootBox(); // the crate animation's events
        box.GiveLoot();
        box.ShowItemUIText();
        Assert.True(box.acceptGemsButton.activeSelf);
        int prize = int.Parse(box.title.text.Split(' ')[0]);
        Assert.InRange(prize, 15, 100);
        Assert.True(MissionsManager.Instance().GetActiveMission(1).IsCompleted()); // the starter "open a crate" mission

        box.FinishLootBox(true);
        Assert.Equal(gems + prize, GameController.numGems);
        Assert.Equal(gems + prize, PlayerPrefs.GetInt("numGems"));
        Assert.Equal(1, PlayerPrefs.GetInt("numLootOpened"));
        Assert.Equal(1, PlayerPrefs.GetInt("menuTutorialStatus"));
        EngineHost.RunFrames(12);
        Assert.False(crate.activeSelf);

        controller.Open((int)Rarity.COMMON);
        box.GiveLoot();
        box.FinishLootBox(false); // declined: no gems, counted, the tutorial step not taken again
        Assert.Equal(gems + prize, GameController.numGems);
        Assert.Equal(2, PlayerPrefs.GetInt("numLootOpened"));
        Assert.Equal(1, GameController.menuTutorialStatus);
    }
}
