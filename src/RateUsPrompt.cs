/*
 * Counts game launches in PlayerPrefs and shows the rate prompt on some of them until the player
 * agrees. PressedYes records the rating, saves and opens the store link; PressedNo only hides the
 * prompt.
 */
using UnityEngine;

public partial class RateUsPrompt : MonoBehaviour
{
	private int gameLaunchesRateUs = 1;
	private string link;
	public string appStoreLinkAnd;
	public GameObject prompt;

	private void Start()
	{
		if(PlayerPrefs.HasKey("gameLaunchesRateUs"))
		{
			this.gameLaunchesRateUs += PlayerPrefs.GetInt("gameLaunchesRateUs");
		}
			
		PlayerPrefs.SetInt("gameLaunchesRateUs", this.gameLaunchesRateUs);
		
		this.link = this.appStoreLinkAnd;

		// The launch count n starts at 1 and adds the stored count, so the first launch is 1. The
		// prompt shows when n+2 is a multiple of 5, so on launches 3, 8, 13 and so on.
		if(this.gameLaunchesRateUs > 2)
		{
			if((this.gameLaunchesRateUs + 2) % 5 == 0 && !PlayerPrefs.HasKey("DidRateUs"))
			{
				this.prompt.SetActive(true);
				return;
			}
		}
		// Every other launch, or once the player has rated, the prompt stays hidden.
		this.prompt.SetActive(false);
	}

	public void PressedYes()
	{
		this.prompt.SetActive(false);
		PlayerPrefs.SetInt("DidRateUs", 1);
		GameController.Save();
		Application.OpenURL(this.link);
		AnalyticsManager.CustomEvent("RateUsResponse_Yes", null);
	}

	public void PressedNo()
	{
		this.prompt.SetActive(false);
	}
}
