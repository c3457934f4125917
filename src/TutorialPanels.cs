/*
 * Plays a sequence of tutorial panels on an Animation component, showing one panel at a time.
 * OpenTutorialPanels fades in and shows panel 0, and DismissPanel plays the out animation with a
 * debounce. NextPanel advances to the next panel. After the last panel, it closes the tutorial by
 * saving a seen flag and opening the start menu.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public partial class TutorialPanels : MonoBehaviour
{
    private UnityEngine.Animation anim;
    private int curPanel;
    public bool isOpen;
    private static TutorialPanels tutPanels;
    public GameObject[] tutorialPanels = new GameObject[0];
    public float panelSwitchDelay;
    private float nextPanelSwitchTime;


    public static TutorialPanels Instance()
    {
        return tutPanels;
    }

	// Use this for initialization
	void Awake () {
        tutPanels = this;
        anim = GetComponent<Animation>();
	}

    public void OpenTutorialPanels()
    {
        // Repeated opens while the tutorial is open do nothing, so the sounds and analytics fire
        // once per open.
        if (isOpen)
        {
            return;
        }
        isOpen = true;
        anim.Play("TutorialPanelsFadeIn");
        SoundManager.PlayMenuMusic();
        SoundManager.PlaySound2D(GameSound.Menu_gunLoad, 1f);
        AnalyticsManager.CustomEvent("StartedPanelTutorial");

        // Just to be safe.
        for (int i = 0; i < tutorialPanels.Length; i++)
        {
            tutorialPanels[i].SetActive(i == 0);
        }
    }

    public void NextPanel()
    {
        curPanel++;
        // Past the last panel, curPanel resets to 0 so that a later open starts from the first
        // panel.
        if (curPanel >= tutorialPanels.Length)
        {
            anim.PlayQueued("TutorialPanelsFadeOut");
            PlayerPrefs.SetInt("SawTutorialPanels", 1);
            MenusManager.Instance().OpenMenu(MenuType.START);
            isOpen = false;
            curPanel = 0;
            AnalyticsManager.CustomEvent("FinishedPanelTutorial");
            FacebookTorrinex.Instance().LogFinishedTutorial();
            return;
        }
        anim.Stop();
        anim.Play("TutorialPanelIn");
        for(int i = 0; i < tutorialPanels.Length; i++)
        {
            tutorialPanels[i].SetActive(i == curPanel);
        }

        // Event names carry the index, so the third panel sends TutorialPanel2.
        AnalyticsManager.CustomEvent("TutorialPanel" + curPanel);
    }

    public void DismissPanel()
    {
        // Ignored while any clip plays and until panelSwitchDelay has passed. For example, a delay
        // of 0.5 at t=3 accepts the next dismiss at t=3.5.
        if (anim.isPlaying)
        {
            return;
        }

        // Debounce.
        if (Time.time < nextPanelSwitchTime)
        {
            return;
        }

        Debug.LogFormat("{0} >= {1}", Time.time, nextPanelSwitchTime);

        nextPanelSwitchTime = Time.time + panelSwitchDelay;
        Debug.LogFormat("new panel switch time => {0}", nextPanelSwitchTime);
        anim.Stop();
        anim.Play("TutorialPanelOut");
        SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
    }
}
