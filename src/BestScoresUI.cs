/*
 * Fills an XP progress bar for the current level from the stored high score and shows the level
 * number in localized rank text.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class BestScoresUI : MonoBehaviour {
	public Text curXPText;
	public Image killsFill;
	public Text rank;

	public void OnEnable(){
		int target = ExperienceManager.Instance().GetCurrentTargetXP();
		int former = ExperienceManager.Instance().GetFormerTargetXP();
		int xp = PlayerPrefs.GetInt("highScore",0);

		if(target < 0){
			curXPText.text = "";
			killsFill.fillAmount = 1;
		}
		else{
			// E.g. a high score of 1000 sits in level 2 (750 to 1350), giving "250 / 600" and a
			// fill of about 0.42.
			curXPText.text = (xp - former).ToString() + " / " + (target - former).ToString();
			killsFill.fillAmount = (float)(xp - former)/(float)(target - former);
		}

		rank.text = Localizer.String("gr_339",false,new string[]{ ExperienceManager.Instance().CurLevel().ToString() });
	}
}
