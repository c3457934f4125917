/*
 * Hides this object on enable whenever the current server-side settings do not allow sharing.
 */
using UnityEngine;

public class SharingUI : MonoBehaviour
{
	private void OnEnable()
	{
		if (!ServerSideSettings.CurrentSettings().AllowSharing(false))
		{
			base.gameObject.SetActive(false);
		}
	}
}
