/*
 * Public hooks that play the shotgun sound and menu music, show the rating prompt, forward start
 * handling to the start menu, and reveal two windows hidden at start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class TitleAnim : MonoBehaviour
{
    public CanvasGroup alertWindow;
    public CanvasGroup updateWindow;
    public MenuStart startMenu;
    public GameObject ratePrompt;

    void Start()
    {
        alertWindow.alpha = 0;
        updateWindow.alpha = 0;
    }
    
	public void DoStartStuff()
	{
		startMenu.DoStartStuff();
	}

    public void ShotgunBang()
    {
        SoundManager.PlaySound2D(GameSound.Menu_TitleShotgunBang, 1f);
    }

    
    public void RoarAudio()
    {
    }

    public void PlayMusic()
    {
        SoundManager.PlayMenuMusic();
    }

    public void RateUsPrompt()
    {
        ratePrompt.SetActive(true);
    }

    public void AlertWindowOn()
    {
        // Only alpha changes, so interactivity and raycast blocking keep their CanvasGroup
        // settings.
        alertWindow.alpha = 1;
        updateWindow.alpha = 1;
    }
}
