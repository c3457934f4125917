/*
 * Shows a radial meter that is full on enable and, in RefillMeter, refills over a duration,
 * snapping full and stopping if the local player dies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class SpecialButton : MonoBehaviour
{
  public Image radialImage;

  void OnEnable()
  {
    radialImage.fillAmount = 1;
  }

	public void OnPressed()
	{
	}

	IEnumerator RefillMeter(float duration)
	{
		float fillStartTime = Time.time;

		while (radialImage.fillAmount < 1)
		{
			yield return null;
			// Elapsed time over duration, clamped to 0..1: with duration 4, two seconds in gives
			// 0.5.
			radialImage.fillAmount = Mathf.Clamp((Time.time - fillStartTime)/duration, 0.0f, 1.0f);

			if (NetworkedPlayer.myPlayer != null && !NetworkedPlayer.myPlayer.IsAlive())
			{
				radialImage.fillAmount = 1;
				yield break;
			}
		}
	}
}
