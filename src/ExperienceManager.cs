/*
 * Singleton that derives the player's level from the stored "highScore" and detects level-ups
 * against a goal level set in Start. It saves through GameController on a level-up and when the
 * app pauses or quits.
 */
using UnityEngine;

public partial class ExperienceManager : MonoBehaviour {
	private int goalLevel;
	private static ExperienceManager experienceManager;


	public static ExperienceManager Instance(){ return experienceManager; }

	public bool	SubmitXP(int xp)
	{
		bool hasLeveledUp = false;
		if(PlayerPrefs.GetInt("highScore",0) >= XPReq(goalLevel)){
			hasLeveledUp = true;
			goalLevel = CurLevel() + 1;
			Save ();
		}

		return hasLeveledUp;
	}

	public int GetCurrentTargetXP(){
		return XPReq(CurLevel() + 1);
	}


	public int GetFormerTargetXP(){
		return XPReq(CurLevel());
	}

	void Awake(){
		experienceManager = this;
	}

	void Start(){
		goalLevel = CurLevel() + 1;
	}

	void OnApplicationPause(bool pause)
	{
		if(!pause)
			return;

		Save();
	}

	void OnApplicationQuit()
	{
		Save();
	}

	void Save()
	{
		GameController.Save ();
	}

	int XPReq(int lvl)
	{
		int XP = 0;
		for(var i = 0; i < lvl; i++)
		{
			// Level i costs 300 + 150*i, so XPReq(1)=300, XPReq(2)=750 and XPReq(3)=1350.
			XP += 300 + 150 * i;
		}
		return XP;
	}

	public int CurLevel()
	{
		int xp                = PlayerPrefs.GetInt("highScore",0);
		int lvl               = 0;
		xp -= 300 + 150 * lvl;

		// Returns the highest level whose total requirement fits: 750 XP gives level 2, 749 gives
		// 1 and 0 gives 0.
		while(xp >= 0)
		{
			lvl++;
			xp -= 300 + 150 * lvl;
		}

		return lvl;
	}
}
