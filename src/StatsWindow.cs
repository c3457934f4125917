/*
 * Fills and opens a player statistics window from GameController.playerStats, PlayerPrefs and
 * TrophyRoadManager, and refreshes the selected emblem and emote icons. Open is the entry point:
 * it refreshes the icons, writes each counter into its text field, sets the win banner and trophy
 * progress, and finally calls SettingButton, which may call into the Android activity. Instance()
 * returns whichever StatsWindow woke most recently.
 */
using System;
using UnityEngine;

public partial class StatsWindow : MonoBehaviour
{
    private static StatsWindow statsWindow;
    public GameObject window;
    public GameObject bestScoresUI;
    public UnityEngine.UI.Text firsts;
    public UnityEngine.UI.Text seconds;
    public UnityEngine.UI.Text thirds;
    public UnityEngine.UI.Text easyWins;
    public UnityEngine.UI.Text medWins;
    public UnityEngine.UI.Text hardWins;
    public UnityEngine.UI.Text proWins;
    public UnityEngine.UI.Text totalKills_On;
    public UnityEngine.UI.Text totalMatches_On;
    public UnityEngine.UI.Text totalKills_Off;
    public UnityEngine.UI.Text totalMatches_Off;
    public UnityEngine.UI.Text experienceText;
    public GameObject winBanner;
    public UnityEngine.UI.Text trophyCountText;
    public UnityEngine.UI.Image trophyCountFill;
    public GameObject trophyNotification;
    public UnityEngine.UI.Image emblemIcon;
    public GameObject[] emblemsBadges = new GameObject[0];
    public UnityEngine.UI.Image emoteIcon;

    /// <summary>
    /// Each new instance overwrites the static reference, so the last one to wake wins.
    /// </summary>
    private void Awake()
    {
        statsWindow = this;
    }

    public static StatsWindow Instance()
    {
        return statsWindow;
    }

    public void Open()
    {
        RefreshEmblemsUI();
        RefreshEmotesUI();

        window.SetActive(true);

        bestScoresUI.SetActive(true);

        firsts.text = GameController.playerStats.onlineFirstPlaces.ToString();
        seconds.text = GameController.playerStats.onlineSecondPlaces.ToString();
        thirds.text = GameController.playerStats.onlineThirdPlaces.ToString();

        easyWins.text = GameController.playerStats.offlineEasyWins.ToString();
        medWins.text = GameController.playerStats.offlineMediumWins.ToString();
        hardWins.text = GameController.playerStats.offlineHardWins.ToString();
        proWins.text = GameController.playerStats.offlineProWins.ToString();

        totalKills_On.text = GameController.playerStats.onlineKills.ToString();
        totalMatches_On.text = GameController.playerStats.onlineMatches.ToString();
        totalKills_Off.text = GameController.playerStats.offlineKills.ToString();
        totalMatches_Off.text = GameController.playerStats.offlineMatches.ToString();
        // Passes the stored "highScore" value, defaulting to 0, as the argument to the localized
        // "gr_651" string.
        experienceText.text = Localizer.String("gr_651", false,
            PlayerPrefs.GetInt("highScore", 0).ToString());

        // The banner is hidden only when there are no online first places and no offline wins at
        // any difficulty; a single positive count shows it.
        if (GameController.playerStats.onlineFirstPlaces <= 0 && GameController.playerStats.offlineEasyWins <= 0 &&
            GameController.playerStats.offlineMediumWins <= 0 && GameController.playerStats.offlineHardWins <= 0 &&
            GameController.playerStats.offlineProWins <= 0)
        {
            winBanner.SetActive(false);
        }
        else
        {
            winBanner.SetActive(true);
        }

        SoundManager.PlaySound2D(GameSound.Menu_Forward, 1);

        int prevMilestoneTrophies;
        int nextMilestoneTrophies;
        // The progress bar spans from the previous milestone to the next unclaimed one; when none
        // is left, it spans 0 to 10000.
        var nextMilestone = TrophyRoadManager.NextUnclaimedMilestone(out prevMilestoneTrophies);
        if (nextMilestone != null)
        {
            nextMilestoneTrophies = nextMilestone.trophies;
        }
        else
        {
            nextMilestoneTrophies = 10000;
        }

        trophyCountText.text =
            String.Format("{0}/{1}", TrophyRoadManager.trophies, nextMilestoneTrophies);
        // Example: previous 100, next 300 and 160 trophies show "160/300" with a fill of (160 −
        // 100) / (300 − 100) = 0.3. InverseLerp clamps to 0..1, so counts past the next milestone
        // show a full bar.
        trophyCountFill.fillAmount = Mathf.InverseLerp(prevMilestoneTrophies, nextMilestoneTrophies,
            TrophyRoadManager.trophies);

        trophyNotification.SetActive((TrophyRoadManager.GetNumUnclaimedPrizes() > 0));
        
        SettingButton();

    }

    /// <summary>
    /// Reaches the Android side only when Purchaser.GGInt equals "3".
    /// </summary>
    public void SettingButton()
    {
        Debug.Log("头像按钮");
        bool ggisContain = Purchaser.GGInt == "3";
        if (ggisContain)
        {
            androidGGinit();
        }
    }

    /// <summary>
    /// Clears Purchaser.GGIsReward first, then gets the current activity through the UnityPlayer
    /// Java class and invokes its GGinit method.
    /// </summary>
    public void androidGGinit()
    {
        Purchaser.GGIsReward = false;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("GGinit");
    }

    /// <summary>
    /// Switches all badge objects on or off together, depending on whether the factory reports any
    /// new emblem.
    /// </summary>
    public void RefreshEmblemsUI()
    {
        emblemIcon.sprite = PrefabFactory.Instance.GetEmblemSprite(GameController.selectedEmblemId);
        if (PrefabFactory.Instance.IsNewEmblemAvailable())
        {
            foreach (var emblemBadge in emblemsBadges)
            {
                emblemBadge.SetActive(true);
            }
        }
        else
        {
            foreach (var emblemBadge in emblemsBadges)
            {
                emblemBadge.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Leaves the previous sprite in place when the factory returns none.
    /// </summary>
    private void RefreshEmotesUI()
    {
        var s = PrefabFactory.Instance.GetEmoteSprite(GameController.selectedEmoteType);
        if (s != null)
        {
            emoteIcon.sprite = s;
        }
    }
}
