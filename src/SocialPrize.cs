/*
 * Opens social pages and grants a character unlock when the player comes back from Instagram or
 * YouTube. OpenInstagramForPrize and OpenYoutubeForPrize record which page was opened. When the
 * app resumes from pause or regains focus, DoStuff shows the confirmation, unlocks through the
 * character wheel, saves, plays a coin sound and closes both prize windows. Awake stores the
 * latest instance in a static field, which Instance returns.
 */
using System.Collections;
using UnityEngine;

public partial class SocialPrize : MonoBehaviour
{
	private bool gotPressed;
	private int socialThingyId;
	public static SocialPrize socialPrize;
	public string urlInstagram;
	public string urlYoutube;
	private bool leftApp;
	public string urlTwitter;
	public string urlDiscord;
	public string urlReddit;
	public CharacterWheel characterWheel;
	public GameObject instaWindow;
	public GameObject youtubeWindow;
	public string idFacebook;

	private void Awake()
	{
		SocialPrize.socialPrize = this;
	}

	public static SocialPrize Instance()
	{
		return SocialPrize.socialPrize;
	}

	public void OpenInstagramForPrize()
	{
		gotPressed = true;
		// DoStuff reads id 1 as Instagram and 2 as YouTube; any other id grants no unlock.
		socialThingyId = 1;
		Application.OpenURL(urlInstagram);
	}

	public void OpenYoutubeForPrize()
	{
		gotPressed = true;
		socialThingyId = 2;
		Application.OpenURL(urlYoutube);
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Runs only on resume, and only after a prize page was opened.
		if (!pauseStatus && gotPressed)
		{
			DoStuff();
		}
	}

	private void OnApplicationFocus(bool focusStatus)
	{
		if (focusStatus && gotPressed)
		{
			DoStuff();
		}
	}
	
	private void DoStuff()
	{
		// Cleared first, so when both the resume and the focus callbacks fire, only the first one
		// grants the prize.
		gotPressed = false;
		ConfirmationWindow.Instance().Open("Prize Unlocked!");
		if(socialThingyId == 1) 
		{
			characterWheel.ProcessInstaUnlock();
		} 
		else if(socialThingyId == 2)
		{
			characterWheel.ProcessYoutubeUnlock();
		}
		GameController.Save();
		SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1f);
		instaWindow.SetActive(false);
		youtubeWindow.SetActive(false);
		leftApp = true;
		// Reset so a later return without a new prize press unlocks nothing.
		socialThingyId = 0;
		
		FacebookTorrinex.Instance().LogUnlockedCharacter();
	}

	private IEnumerator OpenFacebookPage()
	{
		// The page opens after a short wait rather than inside the button call.
		yield return new WaitForSeconds(0.01f);
		Application.OpenURL("https://www.facebook.com/"+idFacebook);
	}

	public void OpenFacebook()
	{
		StartCoroutine( OpenFacebookPage() );
	}

	public void OpenTwitter()
	{
		Application.OpenURL(urlTwitter);
	}

	public void OpenYoutube()
	{
		Application.OpenURL(urlYoutube);
	}

	public void OpenDiscord()
	{
		Application.OpenURL(urlDiscord);
	}

	public void OpenReddit()
	{
		Application.OpenURL(urlReddit);
	}

	public void OpenInstagram()
	{
		Application.OpenURL(urlInstagram);

	}
}
