/*
 * A comparison button for a grenade pickup. OnPress plays fill and press animations, remembers the
 * parent slot's current comparison pickup and triggers a pickup animation on the local player over
 * the network. SelectComparedGrenadePickup later turns the animations off and hands that
 * remembered pickup back to the slot.
 */
using System.Collections;

public partial class GrenadePickupComparisonButton : global::UnityEngine.MonoBehaviour {
	private GrenadePickup comparedPickup;
	public global::UnityEngine.GameObject selectionFill;
	public global::UnityEngine.UI.Image fullAmmo;
	private global::UnityEngine.Animator radialFill;

	private void Awake() {
		radialFill = selectionFill.GetComponentInChildren<global::UnityEngine.Animator>();
		fullAmmo.enabled = false;
	}

	public void OnPress() {
		radialFill.SetTrigger("Fill");
		global::GrenadeSlot componentInParent = GetComponentInParent<global::GrenadeSlot>();
		if (componentInParent != null) {
			// Captured at press time, so the later selection uses this pickup even if the slot's
			// comparison has changed since.
			comparedPickup = componentInParent.currentComparisonPickup;
		}
		GetComponent<global::UnityEngine.Animator>().SetTrigger("Press");
		if (global::NetworkedPlayer.myPlayer != null) {
			global::NetworkedPlayer.myPlayer.photonView.RPC("PickupGunAnim", global::PhotonTargets.All);
		}
	}

	public void SelectComparedGrenadePickup() {
		GetComponent<global::UnityEngine.Animator>().SetBool("Active", false);
		radialFill.SetBool("Active", false);
		global::GrenadeSlot componentInParent = GetComponentInParent<global::GrenadeSlot>();
		if (componentInParent != null) {
			componentInParent.SelectComparedGrenadePickup(comparedPickup);
		}
	}

	public void Deactivate() {
	}

	private IEnumerator Flicker(global::UnityEngine.UI.Image flickerImg) {
		flickerImg.enabled = true;
		yield return global::Util.WaitForSeconds(0.2f, 0.1f);
		flickerImg.enabled = false;
	}
}
