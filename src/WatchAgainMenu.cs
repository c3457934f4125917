/*
 * Runs the rewarded-video gem popup. The watch button asks the ad controller for a video; the
 * finish callback adds a gem, shows the earned frame and hides the free-gems buttons behind a
 * 180-second timer. Accepting pays the count out and closes.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class WatchAgainMenu : MonoBehaviour
{
    private int gemsEarned;
    private int adNum;
    public GameObject[] freeGemsButtons;
    public GameObject watchAgainBG;
    public GameObject[] frames;
    public GameObject closeButton;
    public Text priceText;
    public GameObject frameEarned;

    void Start()
    {
        adNum = 0;
        gemsEarned = 0;
    }
    public void Toggle()
    {
        watchAgainBG.SetActive(true);
        SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
    }
    /// <summary>
    /// Shows only the frame at index adNum. Once adNum passes the last index, every frame is
    /// hidden.
    /// </summary>
    public void ShowFrame()
    {
        int frameCount = frames.Length;
        for (int i = 0; i < frameCount; i++) {
            if (i == adNum) {
                frames[i].SetActive(true);
            } else {
                frames[i].SetActive(false);
            }    
        }
    }    
    public void PressedWatchAd()
    {
        AdController.Instance().ShowRewardedVideoAd(AdController.RewardID.FREE_GEMS);
        SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
    }
    public void FinishedRewardedVideo()
    {
        watchAgainBG.SetActive(true);
        // adNum and gemsEarned rise together; gemsEarned is the gem count paid out on accept.
        adNum++;
        gemsEarned++;
        closeButton.SetActive(false);
        priceText.text = gemsEarned.ToString();
        frameEarned.gameObject.SetActive(true);

        // adNum only grows from 0 or resets to 0, so after the increment this runs on every
        // finished video.
        if (adNum >= 1) {
            TorrinexTimer.Instance().SetNewRewardedAdsTime(180f);
            foreach (GameObject button in freeGemsButtons) {
                button.SetActive(false);
            }
        }
    }
    public void AcceptRewardedGems()
    {
        CurrencyUI.Instance().GiveRewardedGems(gemsEarned, 0, 0f);
        // The counters reset only when at least one gem was paid.
        if (gemsEarned >= 1) {
            adNum = 0;
            gemsEarned = 0;
        }
        Dismiss();
    }
    public void Dismiss()
    {
        watchAgainBG.SetActive(false);
        SoundManager.PlaySound2D(GameSound.Menu_Back, 1f);
    }
}
