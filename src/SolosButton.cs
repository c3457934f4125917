/*
 * When team-based modes are off in the server-side settings, clicks this button automatically each
 * time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SolosButton : MonoBehaviour
{
	private void OnEnable()
	{
		if (!ServerSideSettings.CurrentSettings().allowTeamBasedModes)
		{
			base.GetComponent<Button>().onClick.Invoke();
		}
	}
}
