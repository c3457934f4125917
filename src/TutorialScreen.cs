/*
 * Two-button hold countdown that ends the tutorial screen by hiding it and showing gameplay UI;
 * Start already does this, so Update only counts if the object is enabled again.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class TutorialScreen : MonoBehaviour
{
    private float timeToHold;
    private bool hasDoneTutorial;
    public TutorialButton leftButton;
    public TutorialButton rightButton;
    public Text countdownText;

    void Start()
    {
        DidTutorial();
    }

    void DidTutorial()
    {
        hasDoneTutorial = true;
        gameObject.SetActive(false);
        UIManager.Instance().ShowGameplayUI();
    }

    void Update()
    {
        bool doCountdown = false;
        doCountdown = leftButton.isPressed && rightButton.isPressed;

        if (doCountdown)
        {
            // Reset to 4 on release, holding crosses 3, 2 and 1 with three short beeps, then the
            // long beep at 1 after about three seconds.
            int before = (int)timeToHold;
            timeToHold -= Time.deltaTime;
            int after = (int)timeToHold;

            if (timeToHold <= 1)
            {
                SoundManager.PlaySound2D(GameSound.Tutorial_LongBeep, 1f);

                DidTutorial();
                return;
            }
            else if (after != before)
            {
                SoundManager.PlaySound2D(GameSound.Tutorial_ShortBeep, 1f);
            }

            countdownText.text = ((int)timeToHold).ToString();
        }
        else
        {
            timeToHold = 4;
            countdownText.text = string.Empty;
        }
    }
}
