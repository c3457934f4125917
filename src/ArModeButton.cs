using UnityEngine;

public partial class ArModeButton : MonoBehaviour {
	public UnityEngine.UI.Image iconOn;
	public UnityEngine.UI.Image activeHighlight;
	public UnityEngine.UI.Image iconOff;

	public void OnPressed() {
		// The icon state follows the toggled flag, and the AR session starts or stops with it.
		GameController.arMode = !GameController.arMode;

		if(GameController.arMode) {
			iconOn.enabled = true;
			activeHighlight.enabled = true;
			iconOff.enabled = false;
		}
		else {
			iconOn.enabled = false;
			activeHighlight.enabled = false;
			iconOff.enabled = true;
		}

		ArSupportWrapper.Instance().StartSession(GameController.arMode);

		// Make sure everything is in sync, otherwise forcing a restart might be the simplest approach.
		if(GameController.arMode) {
			// Only turning AR on forces a menu switch.
			GetComponent<MenuSwitchButton>().OnClick();
		}
	}
}
