using UnityEngine;

public partial class ArPlayerMarker : MonoBehaviour {
	private UnityEngine.Vector3 viewportPoint;
	public bool isVisible;
	private bool hasStarted;
	private UnityEngine.Animation _animation;
	private UnityEngine.Camera _mainCamera;
	private UnityEngine.LineRenderer _lineRenderer;
	private bool wasVisible;
	public UnityEngine.AnimationClip startAnim;
	public UnityEngine.AnimationClip pulseAnim;
	public Transform uiMarker;
	private Vector2 screenCenter;
	public Transform p0;
	public Transform p1;
	public Transform p2;
	public Transform p3;


	void Awake() {
		// Disable the line to block rendering in the world until it's ready for display.
		lineRenderer.enabled = false;
	}

	// Start the animation that draws the line.
	public void PlayStartAnim() {
		lineRenderer.enabled = true;
		animation.clip = startAnim;
		animation.Play();
		hasStarted = true;
	}

	private Animation animation {
		get {
			if(_animation == null) {
				_animation = GetComponent<Animation>();
			}
			return _animation;
		}
	}

	// Pulse marker animation.
	void OnEnable() {
		animation.clip = pulseAnim;
		animation.Play();
	}

	// Move onto LateUpdate, just in case it improves screen visiblity or
	// any other variables determined from the camera's frame each turn.
	void LateUpdate() {
		// Using World Space canvas wherever it appears, so the canvas can rotate with the camera.
		transform.rotation = Quaternion.LookRotation(mainCamera.transform.forward, Vector3.up);

		// Checking visiblity.
		viewportPoint = mainCamera.WorldToViewportPoint(transform.position);
		// Viewport 0..1 is on screen; edges count as off screen.
		if(viewportPoint.x <= 0.0f || viewportPoint.x >= 1.0f || viewportPoint.y <= 0.0f || viewportPoint.y >= 1.0f) {
			isVisible = false;
		}
		else {
			isVisible = true;
		}

		// The marker counts as hidden until the start animation plays.
		if(!hasStarted) {
			isVisible = false;
		}

		if(isVisible != wasVisible)	{
			// Back in view; replay the pulse.
			if(isVisible) {
				OnEnable();
			}

			wasVisible = isVisible;
			uiMarker.gameObject.SetActive(!isVisible);
		}

		// HACK: Would be nice to know why the play sound is still working to set the UIMarker on.
		// Other way, just don't change the parent.
		if(!hasStarted) {
			uiMarker.gameObject.SetActive(false);
		}

		if(!isVisible) {
			//  Find the intersection point.
			uiMarker.localPosition = Vector3.Lerp(Vector3.Lerp(p0.localPosition, p1.localPosition, viewportPoint.x), Vector3.Lerp(p2.localPosition, p3.localPosition, viewportPoint.x), 1.0f - viewportPoint.y);

			// Rotate the object.
			screenCenter.x = 0.5f;
			screenCenter.y = 0.5f;
			// Points the edge marker along the direction from screen centre (0.5, 0.5), turned by
			// 180 degrees.
			uiMarker.localRotation = Quaternion.Euler(0f, 0f, 180 + Vector2.SignedAngle(Vector2.right, new Vector2(viewportPoint.x - screenCenter.x, viewportPoint.y - screenCenter.y)));
		}
	}

	//
	// Setters
	//

	private Camera mainCamera {
		get {
			// Camera.main is looked up once and cached.
			if(_mainCamera == null) {
				_mainCamera = Camera.main;
			}
			return _mainCamera;
		}
	}

	// Makes the line disappear while the UI is active.
	private LineRenderer lineRenderer {
		get {
			if(_lineRenderer == null) {
				_lineRenderer = GetComponent<LineRenderer>();
			}
			return _lineRenderer;
		}
	}
}
