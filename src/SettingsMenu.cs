/*
 * Drives the settings panel. Start shows the toggles as off for settings stored as disabled, and
 * hides named parts of the panel. Toggle opens the panel and Dismiss closes one layer at a time.
 * The remaining methods play menu sounds, restore purchases, open external pages, or show the
 * no-ads button depending on AdController.noAds.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class SettingsMenu : MonoBehaviour
{
    public Animator soundToggleAnim;
    public Animator hapticsToggleAnim;
    public Animator aimAssistToggleAnim;
    public Animator inviteToggleAnim;
    public GameObject settingsBG;
    public GameObject mainFrame;
    public GameObject info;
    public GameObject help;
    public GameObject noAdButton;
    void Start()
    {
        // Missing keys default to 1, so sound and haptics start shown as on.
        if(PlayerPrefs.GetInt("sound",1)==0)
            soundToggleAnim.Play("toggleSlideOff");

        if(PlayerPrefs.GetInt("enabledHaptics",1)==0)
            hapticsToggleAnim.Play("toggleSlideOff");
        
        if(!GameController.aimAssist)
            aimAssistToggleAnim.Play("toggleSlideOff");

        if(!GameController.gameInvites)
            inviteToggleAnim.Play("toggleSlideOff");

        settingUI();
        Debug.Log("设置进入");
    }

    public void settingUI()
    {
        // Without the includeInactive argument only active descendants are searched. Any
        // descendant with one of the four names is hidden, not only direct children.
        Transform[] settingUI = this.GetComponentsInChildren<Transform>();

        for (int i = 0; i < settingUI.Length; i++)
        {
            if (settingUI[i].name == "ButtonRegion")
            {
                settingUI[i].gameObject.SetActive(false);
            }

            if (settingUI[i].name == "BottomButtons")
            {
                settingUI[i].gameObject.SetActive(false);
            }

            if (settingUI[i].name == "Text_Privacy")
            {
                settingUI[i].gameObject.SetActive(false);
            }

            if (settingUI[i].name == "Text_TOS")
            {
                settingUI[i].gameObject.SetActive(false);
            }
        }
    }

    public void Toggle()
    {
        SettingButton();

        settingsBG.SetActive(true);
        SoundManager.PlaySound2D(GameSound.Menu_gunLoad);
    }

    /// <summary>
    /// The Android call is made only when Purchaser.GGInt holds "3".
    /// </summary>
    public void SettingButton()
    {
        Debug.Log("设置按钮");

        if (Purchaser.GGInt == "3")
        {
            androidGGinit();
        }
    }

    /// <summary>
    /// Clears Purchaser.GGIsReward, then calls the Java method GGinit on the current Unity Android
    /// activity. The call goes through Unity's Java bridge, which exists only in an Android player.
    /// </summary>
    public void androidGGinit()
    {
        Purchaser.GGIsReward = false;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("GGinit");
    }

    public void Dismiss()
    {
        // Closes the innermost open layer. Info or help returns to the main frame, and only when
        // neither is open does the whole panel close.
        if(info.activeSelf)
        {
            info.SetActive(false);
            mainFrame.SetActive(true);
            SoundManager.PlaySound2D(GameSound.Menu_Back);
        }
        else if(help.activeSelf)
        {
            help.SetActive(false);
            mainFrame.SetActive(true);
            SoundManager.PlaySound2D(GameSound.Menu_Back);
        }
        else
        {
            settingsBG.SetActive(false);
            SoundManager.PlaySound2D(GameSound.Menu_Back);

        }
    }

    public void MenuForward()
    {
        SoundManager.PlaySound2D(GameSound.Menu_Forward);
    }

    public void MenuBack()
    {
        SoundManager.PlaySound2D(GameSound.Menu_Back);
    }

    public void RestorePurchases()
    {
        Purchaser.Instance().RestorePurchases();
    }

    public void CheckNoAds()
    {
        // Only the value 1 hides the button; any other value shows it.
        if(AdController.noAds == 1)
        {
            noAdButton.SetActive(false);
        }
        else
        {
            noAdButton.SetActive(true);
        }
    }

    public void ShowPrivacyPolicy()
    {
        Application.OpenURL("https://www.studio.example/privacy");
    }

    public void ShowTOS()
    {
        Application.OpenURL("https://www.studio.example/termsofservice");
    }
}
