/*
 * Shows only the objects whose theme matches the one passed to SwitchTheme and hides the rest.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class ThemeObstacle : MonoBehaviour
{
	public ThemeObstacle.ThemeObject[] themeObjects;

	public void SwitchTheme(ThemeType tt)
	{
		foreach (ThemeObject to in themeObjects)
		{
            // Entries sharing a theme all show; with no match, all hide.
            if (to.themeType == tt)
            {
                to.gameObject.SetActive(true);
            }
            else
            {
                to.gameObject.SetActive(false);
            }
		}
	}

	[Serializable]
	public partial class ThemeObject
	{
	public ThemeType themeType;
	public GameObject gameObject;

	}
}
