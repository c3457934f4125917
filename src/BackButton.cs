using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets a back action fire the same listeners as tapping this button, without duplicating them.
/// </summary>
public class BackButton : MonoBehaviour {
	public int priority;

	public virtual void Press () {
		// Simulate clicking the button that this script is attached to
		Button thisButton = GetComponent<Button>();
		if ( thisButton != null )
			if ( thisButton.onClick != null )
				thisButton.onClick.Invoke();
	}
}
