using UnityEngine;

/// <summary>
/// A detected AR plane. While it is active it counts toward the AR setup's found planes, and its
/// renderers show only while showPlanes is set (planes are hidden once the play surface is placed).
/// </summary>
public partial class ArPlane : MonoBehaviour
{
	public static bool showPlanes = true;

	private bool shown = true;

	void OnEnable()
	{
		if (MenuArSetup.Instance() != null)
		{
			MenuArSetup.Instance().RegisterPlane(this);
		}
		shown = !showPlanes;
	}

	void OnDisable()
	{
		if (MenuArSetup.Instance() != null)
		{
			MenuArSetup.Instance().DeregisterPlane(this);
		}
	}

	void Update()
	{
		if (shown != showPlanes)
		{
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				r.enabled = showPlanes;
			}
			shown = showPlanes;
		}
	}
}
