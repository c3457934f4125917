using UnityEngine;

namespace ProGrids
{
	public static class PGExtensions
	{
		public static bool Contains(this Transform[] t_arr, Transform t)
		{
			for(int i = 0; i < t_arr.Length; i++)
				if(t_arr[i] == t)
					return true;

			return false;
		}

	    /// <summary>
	    /// Sum all fields contained in a Vector3 (neat for testing for 0 Vectors).
	    /// </summary>
		public static float Sum(this Vector3 v)
		{
			return v.x + v.y + v.z;
		}

		/// <summary>
		/// Returns whether a point is visible in a camera's frustum.
		/// </summary>
		public static bool InFrustum(this Camera cam, Vector3 point)
		{
			// Each test reprojects the point; z >= 0 drops points behind the camera, whose
			// viewport x and y can still fall within 0..1.
			return
				cam.WorldToViewportPoint(point).x >= 0 &&
				cam.WorldToViewportPoint(point).x <= 1 &&
				cam.WorldToViewportPoint(point).y >= 0 &&
				cam.WorldToViewportPoint(point).y <= 1 &&
				cam.WorldToViewportPoint(point).z >= 0;
		}
	}
}
