/*
 * Has empty Start and Update methods, so the component has no behavior of its own.
 */
using UnityEngine;

public class SignInButton : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
