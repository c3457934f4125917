/*
 * Checks that the tutorial panels open from the start menu's post-popup step only while they are
 * unseen. NextPanel shows one panel at a time, and stepping past the last one saves them as seen
 * and closes them while the start menu stays current.
 */
using UnityEngine;
using Xunit;

public class TutorialPanelsTests : GameTest
{
    [Fact]
    public void PanelsShowOneAtATimeAndAreMarkedSeenAfterTheLast()
    {
        BootStart(3);
        TutorialPanels panels = TutorialPanels.Instance();
        panels.tutorialPanels = new[] { new GameObject("p0"), new GameObject("p1") }; // the scene's panels

        MenuStart.Instance.DoPostPopupStuff(); // not seen yet: the panels open
        Assert.True(panels.isOpen);
        Assert.True(panels.tutorialPanels[0].activeSelf);
        Assert.False(panels.tutorialPanels[1].activeSelf);
        // Each step hides the current panel and shows the next.
        panels.NextPanel();
        Assert.True(panels.tutorialPanels[1].activeSelf);
        Assert.False(panels.tutorialPanels[0].activeSelf);
        // Nothing is saved until the last panel is passed.
        Assert.False(PlayerPrefs.HasKey("SawTutorialPanels"));
        panels.NextPanel();
        Assert.Equal(1, PlayerPrefs.GetInt("SawTutorialPanels"));
        Assert.False(panels.isOpen);
        Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());

        MenuStart.Instance.DoPostPopupStuff(); // seen: they stay closed
        Assert.False(panels.isOpen);
    }
}
