/*
 * Fills a UI image while the main camera points along this node's back direction, and deactivates
 * the node once the fill is complete.
 */
using UnityEngine;

public partial class ARCalibrationNode : MonoBehaviour {
	private UnityEngine.Camera _camera;
	private float startTime;
	public UnityEngine.UI.Image fillImage;
	private bool lookingAt;
	public float maxAngle;

	private Camera camera {
		get {
			if (_camera == null) {
				_camera = Camera.main;
			}
			return _camera;
		}
	}

	private void Start() {
		startTime = Time.time;
	}

	private void Update() {
		// Nodes ignore the camera for their first 3 seconds.
		if (Time.time < startTime + 3f) return;

		lookingAt = Vector3.Angle(camera.transform.forward, -transform.forward) <= maxAngle;
		if (lookingAt) {
			// Filling is linear at 2 per second, so an empty image fills in half a second; looking
			// away decays it gradually.
			fillImage.fillAmount = Mathf.MoveTowards(fillImage.fillAmount, 1f, 2f * Time.deltaTime);
		} else {
			fillImage.fillAmount = Mathf.Lerp(fillImage.fillAmount, 0f, 3f * Time.deltaTime);
		}

		// Exact equality works because MoveTowards lands exactly on 1.
		if (fillImage.fillAmount == 1f) gameObject.SetActive(false);
	}
}
