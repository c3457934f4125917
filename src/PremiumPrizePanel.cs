using UnityEngine;

public partial class PremiumPrizePanel : MonoBehaviour {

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
}
