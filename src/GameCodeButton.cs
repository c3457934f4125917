/*
 * Copies the shown game code to the clipboard and plays a cross-fade: code out, confirmation
 * message in, message out, code back in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public partial class GameCodeButton : MonoBehaviour
{
	public CanvasGroup codeGroup;
	public CanvasGroup messageGroup;

	public void Copy()
	{
		UniClipboard.SetText(this.codeGroup.GetComponent<Text>().text);
		// Stopping first keeps a repeat tap from running two fade sequences at once; the new one
		// starts from whatever alphas are current.
		base.StopAllCoroutines();
		base.StartCoroutine(this.ShowCopyMessage());
	}

	private IEnumerator ShowCopyMessage()
	{
		float speed = 9f;
		while (this.codeGroup.alpha > 0.05f)
		{
			// Each frame closes 9×deltaTime of the remaining gap, about 15% at 60 fps; since that
			// never quite reaches the target, each loop stops near it and snaps.
			this.codeGroup.alpha = Mathf.Lerp(this.codeGroup.alpha, 0f, speed * Time.deltaTime);
			yield return null;
		}
		this.codeGroup.alpha = 0f;
		while (this.messageGroup.alpha < 0.95f)
		{
			this.messageGroup.alpha = Mathf.Lerp(this.messageGroup.alpha, 1f, speed * Time.deltaTime);
			yield return null;
		}
		this.messageGroup.alpha = 1f;
		while (this.messageGroup.alpha > 0.05f)
		{
			this.messageGroup.alpha = Mathf.Lerp(this.messageGroup.alpha, 0f, speed * Time.deltaTime);
			yield return null;
		}
		this.messageGroup.alpha = 0f;
		while (this.codeGroup.alpha < 0.95f)
		{
			this.codeGroup.alpha = Mathf.Lerp(this.codeGroup.alpha, 1f, speed * Time.deltaTime);
			yield return null;
		}
		this.codeGroup.alpha = 1f;
		yield break;
	}
}
