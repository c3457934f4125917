/*
 * Each time the object is enabled, sets the sibling Text to a localized message: key gr_173 for
 * offline single-player and AR games, gr_314 for every other game type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuitGamePrompt : MonoBehaviour
{
	private void OnEnable()
	{
		if (MatchManager.Instance().gameType == GameType.OfflineSingle || MatchManager.Instance().gameType == GameType.AR)
		{
			base.GetComponent<Text>().text = Localizer.String("gr_173", false, new string[0]);
		}
		else
		{
			base.GetComponent<Text>().text = Localizer.String("gr_314", false, new string[0]);
		}
	}
}
