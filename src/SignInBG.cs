/*
 * Dismiss deactivates this background object; it does nothing else.
 */
using UnityEngine;

public class SignInBG : MonoBehaviour
{
	public void Dismiss()
	{
		base.gameObject.SetActive(false);
	}
}
