using UnityEngine;

public partial class PremiumPrizePanel : MonoBehaviour {
    public UnityEngine.UI.Button blueButton;
    public GameObject blueDisabled;
    public UnityEngine.UI.Button purpleButton;
    public GameObject purpleDisabled;

    /// <summary>
    /// Both prize buttons start disabled each time the panel opens.
    /// </summary>
    private void OnEnable()
    {
        blueButton.enabled = false;
        blueDisabled.SetActive(true);
        purpleButton.enabled = false;
        purpleDisabled.SetActive(true);
    }

    /// <summary>
    /// The purple prize is offered only while ads are still on; with ads removed it stays disabled.
    /// </summary>
    public void CheckNoAds()
    {
        bool adsOn = AdController.noAds == 0;
        purpleButton.enabled = adsOn;
        purpleDisabled.SetActive(!adsOn);
    }

    /// <summary>
    /// Brings the panel up with the blue prize ready to be pressed.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        blueButton.enabled = true;
        blueDisabled.SetActive(false);
        SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
    }
}
