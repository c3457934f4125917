using UnityEngine;
using Xunit;

public class LootBoxTests : GameTest
{
    [Fact]
    public void OpeningACrateGivesGemsCountsTheMissionAndAdvancesTheMenuTutorialOnce()
    {
        BootStart(3);
        LootBoxMenuController controller = Object.FindObjectOfType<LootBoxMenuController>();
        LootBox box = controller.lootBox; // the start holds it two levels below its menu, inactive at load
        GameObject menu = box.transform.parent.parent.gameObject;
        Assert.False(menu.activeSelf);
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
        Assert.False(box.transform.parent.gameObject.activeSelf);
        MenusManager.Instance().OpenMenu(MenuType.CHARACTER); // the menu tutorial's next step
        Assert.Equal(2, GameController.menuTutorialStatus);

        controller.Open((int)Rarity.COMMON);
        Assert.True(box.gameObject.activeInHierarchy); // the crate is shown again
        box.GiveLoot();
        box.FinishLootBox(false); // declined: no gems, counted, the tutorial step not taken again
        Assert.Equal(gems + prize, GameController.numGems);
        Assert.Equal(2, PlayerPrefs.GetInt("numLootOpened"));
        Assert.Equal(2, GameController.menuTutorialStatus);
    }
}
