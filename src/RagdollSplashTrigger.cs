/*
 * Forwards this collider's trigger contacts to the RagdollSplash on itself or a parent, so they
 * share its once-only splash check.
 */
using UnityEngine;

public partial class RagdollSplashTrigger : MonoBehaviour
{
	private RagdollSplash ragdollSplash;

	private void Start()
	{
		this.ragdollSplash = base.GetComponentInParent<RagdollSplash>();
	}

	private void OnTriggerEnter(Collider other)
	{
		if(this.ragdollSplash != null)
		{
			this.ragdollSplash.OnTriggerEnter(other);
		}
	}
}
