/*
 * Runs the character menu. Opening it refreshes currency, shows the coin-video button only when a
 * video is available, and advances the menu tutorial past step 1. CheckDoTutorial, called after a
 * head is chosen, advances past step 2, shows the upgrades tutorial and saves. A static instance
 * set in Awake is reached through Instance().
 */
using UnityEngine;

public partial class MenuCharacter : Menu
{
    private static MenuCharacter menuCharacter;
    public GameObject vidButton;
    public GameObject tutorialUpgrades;

    public MenuCharacter()
    {
    }

    void Awake()
    {
        // Called explicitly because this Awake hides the base one rather than overriding it.
        base.Awake();
        menuCharacter = this;
    }

    public static MenuCharacter Instance()
    {
        return menuCharacter;
    }

    public void GiveRewardedCoins(int amount)
    {
        CurrencyUI.Instance().GiveRewardedCoins(amount, 0, 0f);
    }

    public override void OpenMenu()
    {
        base.OpenMenu();
        CurrencyUI.Instance().UpdateUI();
        vidButton.SetActive(AdController.Instance().IsRewardedVideoAvailable());
        CheckCoins();
        if(GameController.menuTutorialStatus == 1)
        {
            GameController.IncrementMenuTutorialStatus();
        }
        JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.BOTTOM);

    }

    public override void CloseMenu()
    {
        base.CloseMenu();
    }

    public void PressedWatchCoinsAd()
    {
        AdController.Instance().ShowRewardedVideoAd(AdController.RewardID.COINS_20);
    }

    public void FinishedRewardedVideo()
    {
        GiveRewardedCoins(20);
        ConfirmationWindow.Instance().Open(Localizer.String("gr_77", false, "20"));
        // The button stays hidden until OpenMenu finds another video available.
        vidButton.SetActive(false);
    }

    public void CheckDoTutorial()
    {
        if(GameController.menuTutorialStatus == 2)
        {
            GameController.IncrementMenuTutorialStatus();
            tutorialUpgrades.SetActive(true);
            GameController.Save();
        }
    }

    public void CheckCoins()
    {
    }

    public void PressedOpenPrize()
    {

    }
}
