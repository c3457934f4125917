/*
 * Each time this object is enabled, shows the menu arena if a MenuArena instance exists.
 */
using UnityEngine;

public class ShowMenuArena : MonoBehaviour
{
	private void OnEnable()
	{
		if (MenuArena.Instance() != null)
		{
			MenuArena.Instance().Show();
		}
	}
}
