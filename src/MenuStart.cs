using UnityEngine;

/// <summary>
/// The start menu: the selected soldier, the play, mode and online/offline buttons, and the title
/// animation (TitleAnim) that plays when the menu first opens and again after ResetTitle. The
/// title's animation event calls DoStartStuff, which runs the start-up checks once per session;
/// after the start pop-ups DoPostPopupStuff shows the panel tutorial to a player who has not seen
/// it.
/// </summary>
public class MenuStart : Menu
{
    public GameObject solosObj;
    public GameObject duosObj;
    public GameObject onlineModeObj;
    public GameObject offlineModeObj;
    public GameObject titleObj;

    public static bool hasOpened;

    private static bool titlePlayed;
    private bool didStartStuff;

    public static MenuStart Instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    /// <summary>
    /// Makes the title animation play again the next time the start menu opens.
    /// </summary>
    public static void ResetTitle()
    {
        titlePlayed = false;
    }

    public override void OpenMenu()
    {
        base.OpenMenu();
        hasOpened = true;

        if (CurrencyUI.Instance() != null)
        {
            CurrencyUI.Instance().UpdateUI();
        }
        ShowGameMode();

        if (!titlePlayed && titleObj != null)
        {
            titlePlayed = true;
            // Re-enabling the title object restarts its animation from the beginning.
            titleObj.SetActive(false);
            titleObj.SetActive(true);
        }

        if (JoinGamePromptController.Instance() != null)
        {
            JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.START);
        }
    }

    /// <summary>
    /// Shows the saved state again (after a cloud load or a purchase): the currency counts, the
    /// selected soldier and which game mode is picked.
    /// </summary>
    public void Refresh()
    {
        if (CurrencyUI.Instance() != null)
        {
            CurrencyUI.Instance().UpdateUI();
        }

        if (SoldierStand.Instance() != null && SoldierStand.Instance().isActiveAndEnabled)
        {
            SoldierStand.Instance().Repopulate();
        }

        ShowGameMode();
    }

    private void ShowGameMode()
    {
        if (solosObj != null)
        {
            solosObj.SetActive(GameController.SelectedGameType == GameType.SOLO);
        }

        if (duosObj != null)
        {
            duosObj.SetActive(GameController.SelectedGameType == GameType.DUO);
        }
    }

    /// <summary>
    /// Switches between online and offline play. The mode objects carry OnlineMode and
    /// OfflineMode, which switch the network manager when enabled; without them it is switched
    /// here.
    /// </summary>
    public void ToggleOnline()
    {
        bool goOnline = NetworkManagerTorrinex.IsInOfflineMode();

        if (onlineModeObj != null)
        {
            onlineModeObj.SetActive(false);
        }

        if (offlineModeObj != null)
        {
            offlineModeObj.SetActive(false);
        }

        GameObject modeObj = goOnline ? onlineModeObj : offlineModeObj;
        bool switchesItself = modeObj != null && (goOnline ? modeObj.GetComponent<OnlineMode>() != null : modeObj.GetComponent<OfflineMode>() != null);

        if (modeObj != null)
        {
            modeObj.SetActive(true);
        }

        if (!switchesItself)
        {
            if (goOnline)
            {
                NetworkManagerTorrinex.Instance().ExitOfflineMode();
            }
            else
            {
                NetworkManagerTorrinex.Instance().EnterOfflineMode(false);
            }
        }
    }

    /// <summary>
    /// Called from the title animation. The first call of the session checks for an invite link
    /// the game was opened with, then goes on to the post pop-up steps.
    /// </summary>
    public void DoStartStuff()
    {
        if (didStartStuff)
        {
            return;
        }

        didStartStuff = true;
        StartCoroutine(ProcessDeepLink(true));
        DoPostPopupStuff();
    }

    public void DoPostPopupStuff()
    {
        Refresh();

        if (!PlayerPrefs.HasKey("SawTutorialPanels") && TutorialPanels.Instance() != null)
        {
            TutorialPanels.Instance().OpenTutorialPanels();
        }
    }
}
