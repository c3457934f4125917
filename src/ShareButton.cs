/*
 * Share sets the sharing flag and starts a coroutine that clears it once Util.WaitForSeconds(5f,
 * 0.1f) completes.
 */
using System.Collections;
using UnityEngine;

public partial class ShareButton : MonoBehaviour
{
	private bool isSharing;

	public void Share()
	{
		isSharing = true;
		
		StartCoroutine(WaitThenSetNotSharing());
	}

	private IEnumerator WaitThenSetNotSharing()
	{
		yield return Util.WaitForSeconds(5f, 0.1f);
		isSharing = false;
	}
}
