/*
 * Shows the special offer countdown text each frame while the offer is available, and hides its
 * parent object once it is not.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class SpecialOfferTimer : MonoBehaviour
{
    private UnityEngine.UI.Text timer;
    public TorrinexTimer torrinexTimer;

    void Start()
    {
        timer = GetComponent<Text>();
        // Replaces any inspector value.
        torrinexTimer = TorrinexTimer.Instance();
    }

    void Update()
    {
        if (torrinexTimer.SpecialOfferAvailable())
        {
            timer.text = TorrinexTimer.Instance().GetSOTimerString();
        }
        else
        {
            transform.parent.gameObject.SetActive(false);
        }
    }
}
