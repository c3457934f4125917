/*
 * Splashes once per ragdoll: on the first trigger contact with the Water layer, it spawns the
 * splash effect for three seconds if the AR cull test passes, and plays the splash sound.
 */
using System;
using UnityEngine;

public partial class RagdollSplash : MonoBehaviour
{
	private bool splashed;
	public GameObject splashEffect;

	public void OnTriggerEnter(Collider other)
	{
		if (this.splashed)
		{
			return;
		}

		if (other.gameObject.layer == LayerMask.NameToLayer("Water"))
		{
			if (PlayAreaWall.ArCullTest(base.transform.position))
			{
				GameObject splash = UnityEngine.Object.Instantiate<GameObject>(this.splashEffect, base.transform.position, Quaternion.identity);
				UnityEngine.Object.Destroy(splash, 3f);
			}
			// Set even when the effect is culled, so later water contacts neither spawn an effect
			// nor sound again.
			this.splashed = true;
			SoundManager.PlaySoundAt(GameSound.Gameplay_Water_Splash, base.transform.position, 1f);
		}
	}
}
