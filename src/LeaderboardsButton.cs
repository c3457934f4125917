/*
 * Plays the menu sound on click, then writes a league record with trophies and highestTrophies
 * both set to 2 to PlayerPrefs under "leagueInfo".
 */
using GameSparks.Core;
using UnityEngine;

public class LeaderboardsButton : MonoBehaviour {
	void Start () {
				
	}

	public void OnClick()
	{
		SoundManager.PlaySound2D (GameSound.Menu_Switch);

		SaveToPlayerPrefs ();
	}

	public static void SaveToPlayerPrefs()
	{
		TrophyRoadManager.Serializer info = new TrophyRoadManager.Serializer() 
		{
			trophies = 2,
			highestTrophies = 2,
		};

		string infoJson = JsonUtility.ToJson(info);

		if (!string.IsNullOrEmpty(infoJson))
			PlayerPrefs.SetString("leagueInfo", infoJson);
	}

}
