/*
 * Keeps one ad component alive across scene loads, reachable through a static instance, and reads
 * the saved no-ads flag when it wakes. Every availability and show query here returns false, so
 * callers go on as if no interstitial or rewarded video can play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

public partial class AdController : MonoBehaviour {
	public static int noAds;
	public static AdController instance;
	public static bool vidOffered;
	private bool inInterstitialAd;


	void Awake () {
		// Each Awake overwrites the static reference, so Instance() returns whichever copy woke
		// most recently.
		instance = this;

		DontDestroyOnLoad (this.gameObject);

		// A missing key reads as 0.
		noAds = PlayerPrefs.GetInt("noAds", 0);
	}

	public static AdController Instance(){
		return instance;
	}
	
	// Use this for initialization
	void Start () {

	}

	public void RewardedVideoWatched(ShowResult result)
	{

	}

	void AdDone(ShowResult result)
	{

	}

	void RestartInterstitialTime()
	{
	
	}

	public bool UsingInterstitials(){return false;}

	public bool ShowInterstitialAd(){

		return false;
	}

	IEnumerator WaitThenNoInsterstitial(float waitTime)
	{
		// After the wait, the in-ad flag is cleared before the interstitial timer is restarted.
		yield return Util.WaitForSeconds(waitTime, 0.1f);
		inInterstitialAd = false;
		RestartInterstitialTime();
	}

	public bool IsRewardedVideoAvailable(){return false;}

	public void ShowRewardedVideoAd(RewardID reward){



	}
	
    public void ShowBannerAd()
    { 

	}
    public void HideBannerAd()
    { 

	}

	public void NoAdsPurchased()
	{ 

	}

	/// <summary>
	/// What a rewarded video pays out.
	/// </summary>
	public enum RewardID {
		COINS_20,
		FREE_GEMS,
		RE_SPIN,
		CHAR_UNLOCK,
		EMOTE_UNLOCK,
		POWER_UP
	}
}
