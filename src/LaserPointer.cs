/*
 * Draws a laser line along the object's negative up axis, up to 20 units or to the first hit in
 * castMask. The line is hidden while the beam points more than 15 degrees off horizontal.
 */
using UnityEngine;

public partial class LaserPointer : MonoBehaviour {
	public bool isHidden;
	private float hideAngle;
	public LineRenderer lineRenderer;
	private RaycastHit laserHit;
	public LayerMask castMask;


	public void Hide() {
		isHidden = true;
		lineRenderer.enabled = false;
	}

	public void Show() {
		isHidden = false;
		lineRenderer.enabled = true;
	}
	
	void Update () {
		// While hidden by Hide, Update skips the angle check, so the renderer stays off until Show
		// is called.
		if(isHidden) return;

		hideAngle = Vector3.Angle(new Vector3(-lineRenderer.transform.up.x, 0, -lineRenderer.transform.up.z), -lineRenderer.transform.up);

		if(hideAngle > 15.0f && lineRenderer.enabled) {
			lineRenderer.enabled = false;
		} else if(hideAngle <= 15.0f && !lineRenderer.enabled) {
			lineRenderer.enabled = true;
		}

		if(lineRenderer.enabled) {
			// The ray starts half a unit back along up, and the drawn length is the hit distance
			// measured from that start.
			if (Physics.Raycast (lineRenderer.transform.position + (lineRenderer.transform.up * .5f), -lineRenderer.transform.up, out laserHit, 20f, castMask)) {
				lineRenderer.SetPositions(new Vector3[]{ lineRenderer.transform.position, lineRenderer.transform.position - (lineRenderer.transform.up * laserHit.distance) });
			} else {
				lineRenderer.SetPositions(new Vector3[]{ lineRenderer.transform.position, lineRenderer.transform.position - (lineRenderer.transform.up * 20f) });
			}
		}	
	}
}
