/*
 * Builds a scrolling on-screen log by cloning a prototype text entry for each message, with
 * controls to toggle and clear the window. Awake destroys the object at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public partial class DebugWindow : MonoBehaviour {
	public Transform content;
	public Text prototypeMessage;
	public ScrollRect scrollRect;
	public GameObject window;

	
	void Awake () {
		DestroyImmediate(gameObject);
	}

	// Test to see if if works.
	private IEnumerator Test()
	{
		while(true) {
			yield return new WaitForSeconds(0.2f);
			printMessage("Test...", Color.white);
		}
	}

	public static void PrintMessage(string message, Color color) {
	}

	void printMessage(string message, Color color) {
		// Each entry is prefixed with the game time as formatted by Util.TimeToString.
		message = string.Format("{0}: {1}", Util.TimeToString(Time.time, true), message);
		var entry = Instantiate(prototypeMessage);
		entry.color = color;
		entry.text = message;
		entry.transform.SetParent(content);
		entry.gameObject.SetActive(true);

		// A vertical normalized position of 0 is the bottom of the ScrollRect, which keeps the
		// newest entry in view.
		scrollRect.verticalNormalizedPosition = 0f;
	}

	public void Toggle() {
		window.SetActive(!window.activeSelf);
	}

	public void Clear() {
		foreach(Transform child in content) {
			// Only children active in the hierarchy are destroyed, so inactive ones are kept. If
			// the window itself is inactive, nothing is cleared.
			if(child != content && child.gameObject.activeInHierarchy) {
				Destroy(child.gameObject);
			}
		}
	}
}
