public partial class GrenadeSlot : global::UnityEngine.MonoBehaviour {
	public GrenadePickup currentComparisonPickup;
	private UnityEngine.Animator[] animators;
	private int lastCount;
	public global::UnityEngine.Animator radialAnimator;
	public global::UnityEngine.Animator cooldownAnimator;

	private void Awake() {
		animators = GetComponentsInChildren<global::UnityEngine.Animator>();
	}

	public void Populate(int count) {
		// A radial that is showing full is cleared whenever the count is refreshed.
		if (radialAnimator != null && radialAnimator.GetCurrentAnimatorStateInfo(0).IsName("RadialFull")) {
			radialAnimator.SetTrigger("Clear");
		}
		// The equip sound plays only when the count rises: 0 to 1 plays, while 2 to 1 and 1 to 1
		// are silent.
		if (count > 0 && count > lastCount) {
			global::SoundManager.PlaySound2D(global::GameSound.Gameplay_Equip_Weapon, 1f);
		}
		lastCount = count;
	}

	public void SetComparison(global::GrenadePickup forPickup) {
		if (forPickup == null) {
			// Clearing turns the animators off only if a pickup was being compared.
			if (currentComparisonPickup != null) {
				foreach (global::UnityEngine.Animator anim in animators) {
					anim.SetBool("Active", false);
				}
			}
		} else {
			foreach (global::UnityEngine.Animator anim2 in animators) {
				// Only animators not already active are set, which avoids setting the same value
				// again.
				if (!anim2.GetBool("Active")) {
					anim2.SetBool("Active", true);
				}
			}
		}
		currentComparisonPickup = forPickup;
	}

	public void SelectComparedGrenadePickup(global::GrenadePickup referencePickup) {
	}

	public void UseGrenade() {
		// The error trigger fires only from the idle cooldown state, but the error sound always
		// plays.
		if (cooldownAnimator.GetCurrentAnimatorStateInfo(0).IsName("CooldownIdle")) {
			cooldownAnimator.SetTrigger("Error");
		}
		global::SoundManager.PlaySound2D(global::GameSound.Menu_Error, 1f);
	}
}
