/*
 * Keeps a static offset scaled by 30, and each frame rewrites the camera's local position through
 * TransformPoint, which, like InverseTransformPoint, returns its input unchanged.
 */
using UnityEngine;
using UnityEngine.Experimental.XR;
using UnityEngine.SpatialTracking;

[RequireComponent(typeof(TrackedPoseDriver))]
public partial class ArCoreCameraScaler : MonoBehaviour
{
	private static UnityEngine.Vector3 offset;

	static ArCoreCameraScaler()
	{
		offset = Vector3.zero;
	}

	public static void SetOffset(Vector3 untransformedOffset)
	{
		// An input of (0.1, 0, 0) is stored as (3, 0, 0).
		offset = untransformedOffset * 30f;
	}

	private void Update()
	{
		transform.localPosition = TransformPoint(transform.localPosition);
	}

	public static Vector3 TransformPoint(Vector3 pt)
	{
		return pt;
	}

	public static Vector3 InverseTransformPoint(Vector3 pt)
	{
		return pt;
	}
}
