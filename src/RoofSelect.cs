/*
 * At start, disables every active collider on this object and its children.
 */
using UnityEngine;

public class RoofSelect : MonoBehaviour
{
	private void Start()
	{
		foreach (Collider collider in base.GetComponentsInChildren<Collider>())
		{
			collider.enabled = false;
		}
	}
}
