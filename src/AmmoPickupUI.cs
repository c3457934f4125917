/*
 * Shows a short-lived pooled pickup popup. Indicate turns on the icon for the pickup type, writes
 * "+amount" into the active Text children and fires the Animator's "Grab" trigger. Three seconds
 * later it hides the icons and returns the object to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class AmmoPickupUI : MonoBehaviour {
	public GameObject health;
	public GameObject grenade;
	public GameObject smg;
	public GameObject shotgun;
	public GameObject rifle;

	public void Indicate(IndicatorType type, int amount) {
		health.SetActive(false);
		grenade.SetActive(false);
		smg.SetActive(false);
		shotgun.SetActive(false);
		rifle.SetActive(false);

		switch(type) {
			case IndicatorType.HEALTH:
				health.SetActive(true);
				break;
			case IndicatorType.GRENADE:
				grenade.SetActive(true);
				break;
			case IndicatorType.SMG:
				smg.SetActive(true);
				break;
			case IndicatorType.SHOTGUN:
				shotgun.SetActive(true);
				break;
			case IndicatorType.RIFLE:
				rifle.SetActive(true);
				break;
		}

		// Only active Texts are returned, and this runs after the icon switch, so text under the
		// chosen icon is set and text under hidden icons is not; for example, amount 30 gives
		// "+30".
		foreach (Text t in GetComponentsInChildren<Text>(false)) {
			t.text = string.Format("+{0}", amount);
		}

		GetComponentInChildren<Animator>().SetTrigger("Grab");

		StartCoroutine(WaitThenRecycle(3f));
	}

	private IEnumerator WaitThenRecycle(float waitTime) {
		yield return Util.WaitForSeconds(waitTime);
		// Hiding the icons before pooling means a reused popup starts with none shown.
		health.SetActive(false);
		grenade.SetActive(false);
		smg.SetActive(false);
		shotgun.SetActive(false);
		rifle.SetActive(false);
		ObjectPoolManager.DestroyPooled(this.gameObject);
	}

	/// <summary>
	/// The icon shown with a pickup amount.
	/// </summary>
	public enum IndicatorType {
		HEALTH,
		GRENADE,
		SMG,
		SHOTGUN,
		RIFLE
	}
}
