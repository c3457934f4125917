/*
 * Deactivates its GameObject `after` seconds after each enable; deactivating stops the pending
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public partial class HideAfter : MonoBehaviour
{
	public float after;

	void OnEnable ()
    {
        StartCoroutine(WaitThenHide(after));
	}

    private IEnumerator WaitThenHide(float waitTime)
    {
        WaitForSeconds wait = new WaitForSeconds(waitTime);
        yield return wait;
        this.gameObject.SetActive(false);
    }

}
