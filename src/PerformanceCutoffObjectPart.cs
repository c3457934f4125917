using UnityEngine;

/// <summary>
/// A class to control the graphical quality levels of a grouping of objects depnding on the device's graphical power
/// This is a specific version of PerformanceCutoffObject - instead of always on in the background, this class determines
/// the graphical quality based on if the object is in the view of the camera or not.
/// </summary>
public class PerformanceCutoffObjectPart : MonoBehaviour
{

	/// <summary>
	/// The nearest PerformanceCutoffObject on this object or an ancestor. Null if there is none,
	/// and then visibility events do nothing.
	/// </summary>
	PerformanceCutoffObject parent;

	void Awake()
	{
		parent = GetComponentInParent<PerformanceCutoffObject>();
	}

	/// <summary>
	/// Unity sends the visibility callbacks only to objects that have a Renderer. Each one simply
	/// re-checks the shared quality flag.
	/// </summary>
	void OnBecameVisible()
	{
		if (parent != null)
		{
			parent.UpdateQualityLevel();
		}
	}

	void OnBecameInvisible()
	{
		if (parent != null)
		{
			parent.UpdateQualityLevel();
		}
	}
}
