/*
 * Values saved in PlayerPrefs before boot must show on the settings menu's toggle animators and in
 * Unity's quality state. Then toggling aim assist saves it, and Dismiss closes an open subpage and
 * brings back the main frame before a second call closes the whole menu.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

public class SettingsTests : GameTest
{
    [Fact]
    public void SavedSettingsShowOnTheTogglesAndBackClosesSubpagesFirst()
    {
        // Saved before boot so that startup reads them.
        PlayerPrefs.SetInt("sound", 0);
        PlayerPrefs.SetInt("aimAssist", 0);
        PlayerPrefs.SetInt("qualitySetting", 0);
        BootStart(3);
        SettingsMenu menu = Object.FindObjectOfType<SettingsMenu>();
        Assert.True(menu.soundToggleAnim.GetCurrentAnimatorStateInfo(0).IsName("toggleSlideOff"));
        // Haptics has no saved value, so it starts on.
        Assert.False(menu.hapticsToggleAnim.GetCurrentAnimatorStateInfo(0).IsName("toggleSlideOff"));
        Assert.True(menu.aimAssistToggleAnim.GetCurrentAnimatorStateInfo(0).IsName("toggleSlideOff"));
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows); // the saved low preset
        Assert.Equal(125, Shader.globalMaximumLOD);

        Assert.True(GameController.ToggleAimAssist());
        Assert.Equal(1, PlayerPrefs.GetInt("aimAssist"));

        menu.Toggle();
        Assert.True(menu.settingsBG.activeSelf);
        menu.info.SetActive(true);
        menu.help.SetActive(false);
        menu.mainFrame.SetActive(false);
        // The first Dismiss only closes the open info page and restores the main frame.
        menu.Dismiss();
        Assert.False(menu.info.activeSelf);
        Assert.True(menu.mainFrame.activeSelf);
        Assert.True(menu.settingsBG.activeSelf);
        menu.Dismiss();
        Assert.False(menu.settingsBG.activeSelf);
    }
}
