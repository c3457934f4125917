using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The coin and gem counters shown over the menus. Rewards are credited through here: the amount
/// goes to GameController's counts and is saved at once; after the given delay the reward's
/// "dinger" (the coins or gems flying up from where the reward was earned) plays from the origin
/// the caller names (0: the middle of the screen, 3 + slot: a mission slot) and the counters
/// update.
/// </summary>
public class CurrencyUI : MonoBehaviour
{
    public Text coinsText;
    public Text gemsText;
    public GameObject[] dingerOrigins;

    private static CurrencyUI currencyUI;

    public static CurrencyUI Instance()
    {
        return currencyUI;
    }

    void Awake()
    {
        currencyUI = this;
    }

    void Start()
    {
        UpdateUI();
    }

    public void UpdateUI()
    {
        if (coinsText != null)
        {
            coinsText.text = GameController.numCoins.ToString();
        }

        if (gemsText != null)
        {
            gemsText.text = GameController.numGems.ToString();
        }
    }

    public void GiveRewardedCoins(int amount, int originIndex, float delay)
    {
        GameController.GetCoins(amount);
        GameController.Save();
        StartCoroutine(Ding(originIndex, delay, GameSound.Menu_Coin_ChaChing));
    }

    public void GiveRewardedGems(int amount, int originIndex = 0, float delay = 0f)
    {
        GameController.GetGems(amount);
        GameController.Save();
        StartCoroutine(Ding(originIndex, delay, GameSound.Menu_GemCollect));
    }

    /// <summary>
    /// Stops every dinger still waiting or playing (a menu is closing); the counters show the
    /// credited totals at once.
    /// </summary>
    public void StopAllDingerOrigins()
    {
        StopAllCoroutines();

        if (dingerOrigins != null)
        {
            foreach (GameObject origin in dingerOrigins)
            {
                if (origin != null)
                {
                    origin.SetActive(false);
                }
            }
        }

        UpdateUI();
    }

    private IEnumerator Ding(int originIndex, float delay, GameSound sound)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        if (dingerOrigins != null && originIndex >= 0 && originIndex < dingerOrigins.Length && dingerOrigins[originIndex] != null)
        {
            // Re-enabling the origin restarts its dinger animation.
            dingerOrigins[originIndex].SetActive(false);
            dingerOrigins[originIndex].SetActive(true);
        }

        SoundManager.PlaySound2D(sound);
        UpdateUI();
    }
}
