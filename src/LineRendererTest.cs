using System.Collections.Generic;
using UnityEngine;

public partial class LineRendererTest : MonoBehaviour
{
	public LineRenderer lineRenderer;

		/*
	https://answers.unity.com/questions/268031/best-way-to-create-a-circle-with-a-line-renderer-1.html
	   */
// Use this for initialization
	void Start ()
	{
		// create 36 entries, for 37 total entries (including start and end)

		List<Vector3> points = new List<Vector3> ();

		// The loop runs 37 times, so the last point lands on the first and closes the loop.
		for (int i = 0; i <= 36; ++i)
		{
			// Quaternion.Euler takes degrees, so this value is in degrees; i = 9
			// gives 90.
			float degrees = (i / 36.0f) * 360.0f;

			// rotate vector3 by euler angles
			points.Add(Quaternion.Euler(0, 0, degrees) * Vector3.left);
		}

		// This must equal the 37 points added by the loop above.
		lineRenderer.positionCount = 37;

		lineRenderer.SetPositions (points.ToArray ());
	}

	// Update is called once per frame
	void Update ()
	{

	}
}
