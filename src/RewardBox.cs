/*
 * Drives a reward box that pays random coins on a cooldown that lengthens with each claim.
 * prizeNum, kept in PlayerPrefs, counts the prizes claimed; each Update maps it to a cooldown
 * length, fills fillTimer from TorrinexTimer's remaining time, and picks which of the prize and
 * time buttons to show. OpenBox starts the open animations and rolls the reward, then GiveCoins
 * pays it after a delay, increments prizeNum, sets the next prize time and resets the buttons.
 * Activate and Deactivate switch startMenu, which decides whether any of this shows.
 */
using UnityEngine;
using System.Collections;

public partial class RewardBox : MonoBehaviour {
    private int prizeNum;
    private bool startMenu;
    private bool opening;
    private int coinReward;
    public UnityEngine.UI.Image fillTimer;
    public GameObject availableText;
    public Animator anim;
    public Animator availableAnim;
    public Animator coinAmount;
    public Animator timeAnim;
    public UnityEngine.UI.Button prizeButton;
    public UnityEngine.UI.Button timeButton;
    public UnityEngine.UI.Text coinPrizeText;
    public UnityEngine.UI.Text timerText;

    // Use this for initialization
    void Start() {
        startMenu = true;
        // Defaults to 0 when no prize has ever been claimed.
        prizeNum = PlayerPrefs.GetInt("prizeNum", 0);
    }

    // Update is called once per frame
    void Update() {
        // With no prize claimed yet there is no cooldown, so the bar stays full.
        if(prizeNum == 0) {
            fillTimer.fillAmount = 1;

        } else if(prizeNum == 1) {
            // The divisors are 60 times the SetNewPrizeTime arguments in GiveCoins (7, 20, 60,
            // 120). Example: at stage 1 with 210 left, 1 - 210/420 gives a half-filled bar;
            // Clamp01 holds out-of-range values to 0 to 1.
            fillTimer.fillAmount = Mathf.Clamp01(1f - (TorrinexTimer.Instance().GetTimeLeft() / 420f));
        } else if(prizeNum == 2) {
            fillTimer.fillAmount = Mathf.Clamp01(1f - (TorrinexTimer.Instance().GetTimeLeft() / 1200f));
        } else if(prizeNum == 3) {
            fillTimer.fillAmount = Mathf.Clamp01(1f - (TorrinexTimer.Instance().GetTimeLeft() / 3600f));
        } else if(prizeNum >= 4) {
            fillTimer.fillAmount = Mathf.Clamp01(1f - (TorrinexTimer.Instance().GetTimeLeft() / 7200f));
        }

        if(startMenu) {
            if(availableText != null) {
                availableText.SetActive(true);
            }

            // Any one of these (no match played, menu tutorial below step 2, no rewarded video
            // ready) hides both buttons.
            if(GameController.matchesRun == 0 || GameController.menuTutorialStatus < 2 || !AdController.Instance().IsRewardedVideoAvailable()) {
                anim.SetBool("Ready", false);
                availableAnim.SetBool("Ready", false);
                prizeButton.gameObject.SetActive(false);
                timeButton.gameObject.SetActive(false);

            } else if(TorrinexTimer.Instance().PrizeAvailable()) {
                anim.SetBool("Ready", true);
                availableAnim.SetBool("Ready", true);
                // The prize button stays hidden while opening is set, so it cannot be pressed
                // again during the open sequence.
                prizeButton.gameObject.SetActive(!opening);
                timeButton.gameObject.SetActive(false);
                
            } else {
                anim.SetBool("Ready", false);
                availableAnim.SetBool("Ready", false);
                prizeButton.gameObject.SetActive(false);
                timeButton.gameObject.SetActive(true);
            }
        } else {
            anim.SetBool("Ready", false);
            availableText.SetActive(false);
        }
    }

    public void WatchVidForReward() {
    }

    public void OpenBox() {
        anim.SetTrigger("Open");
        availableAnim.SetTrigger("Open");
        coinAmount.SetTrigger("Open");
        SoundManager.PlaySound2D(GameSound.Menu_DailyPrize);
        // The integer overload excludes its upper bound, so the reward is 20 to 32 coins.
        coinReward = Random.Range(20, 33);
        coinPrizeText.text = "+" + coinReward.ToString();
        opening = true;

        StartCoroutine(GiveCoins());
    }

    IEnumerator GiveCoins() {
        // Coins are paid only after this 1.75 second wait.
        yield return new WaitForSeconds(1.75f);

        GameController.GetCoins(coinReward);

        // The new count is stored before the next cooldown is chosen from it.
        prizeNum++;
        PlayerPrefs.SetInt("prizeNum", prizeNum);
        GameController.Save();
        yield return new WaitForSeconds(1f);

        // Every claim from the fourth onward reuses the 120 setting.
        if (prizeNum == 1) {
            TorrinexTimer.Instance().SetNewPrizeTime(7f);

        } else if (prizeNum == 2) {
            TorrinexTimer.Instance().SetNewPrizeTime(20f);

        } else if (prizeNum == 3) {
            TorrinexTimer.Instance().SetNewPrizeTime(60f);

        } else if (prizeNum >= 4) {
            TorrinexTimer.Instance().SetNewPrizeTime(120f);  

        } 
        
        CurrencyUI.Instance().UpdateUI();
        timeAnim.SetTrigger("Check");
        StartCoroutine(ShowTime());
        prizeButton.gameObject.SetActive(false);
        timeButton.gameObject.SetActive(true);

        anim.SetBool("Ready", false);
        availableAnim.SetBool("Ready", false);

        // Cleared last, so Update keeps the prize button hidden for the whole 2.75 seconds of
        // GiveCoins.
        opening = false;
    }

    /// <summary>
    /// The time button is hidden while ShowTime runs and turned back on when it ends.
    /// </summary>
    public void CheckTime() {
        timeButton.gameObject.SetActive(false);
        StartCoroutine(ShowTime());
    }

    /// <summary>
    /// Refreshes the timer text three times, one second apart, then waits 0.75 seconds before
    /// restoring the time button.
    /// </summary>
    IEnumerator ShowTime() {
        timerText.text = TorrinexTimer.Instance().GetTimerString();

        yield return new WaitForSeconds(1f);

        timerText.text = TorrinexTimer.Instance().GetTimerString();

        yield return new WaitForSeconds(1f);

        timerText.text = TorrinexTimer.Instance().GetTimerString();

        yield return new WaitForSeconds(0.75f);

        timeButton.gameObject.SetActive(true);
    }


    /// <summary>
    /// While startMenu is false, Update only clears Ready and hides availableText, leaving both
    /// buttons as they were.
    /// </summary>
    public void Deactivate() {
        startMenu = false;
    }

    public void Activate() {
        startMenu = true;

    }
}
