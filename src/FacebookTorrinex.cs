/*
 * Keeps one instance alive across scene loads behind a static accessor; the logging methods have
 * empty bodies, so calls such as LogKills take no action.
 */
using UnityEngine;

public partial class FacebookTorrinex : MonoBehaviour
{
	private static FacebookTorrinex facebookTorrinex;

	public static FacebookTorrinex Instance()
	{
		return facebookTorrinex;
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		facebookTorrinex = this;
	}

	public void LogFinishedTutorial()
	{
	}

	public void LogMadePurchase(float amount, string currency)
	{
	}

	public void LogWatchedAd()
	{
	}

	public void LogUnlockedCharacter()
	{
	}

	public void LogKills(int num = 1)
	{
	}
}
