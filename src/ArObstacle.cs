using UnityEngine;

public partial class ArObstacle : Photon.PunBehaviour {
	private bool hidden;
	private UnityEngine.Vector3 hiddenPos;
	private float shadowSize;
	public float speed;
	public Transform visualTransform;


	/// <summary>
	/// Defaults before Awake; Awake then replaces speed with a value from 3 to 6.
	/// </summary>
	public ArObstacle() {
		shadowSize = 1f;
		hidden = true;
		hiddenPos = Vector3.down * 3f;
		speed = 3f;
	}

	void Awake() {
		visualTransform.localPosition = hiddenPos;
		// Consolidate any partial renderers to conform to XYZ dimensioning.
		Util.MaximizeBoundsForAR(gameObject);
		// Generate a random speed to break up unison animation on dropping.
		speed = Random.Range(3f, 6f);
	}

	void Start() {
		if(shadowSize > 0f) {
			ShadowsManager.CreateShadow(GetComponentInChildren<Renderer>(true), false, shadowSize);
		}
	}

	void Update() {
		if(hidden) {
			// Snapping to position avoids missing the position due to time; When first spawned,
			// the obstacle is initially hidden. Moving over to become visible, then lerping to
			// zero provides a smooth tween. You don't know when the hidden bool could be changed
			// through the photon syncs.
			if(visualTransform.localPosition != hiddenPos) {
				visualTransform.localPosition = hiddenPos;
			}
		}
		else {
			// Move up to locally zero.
			if(visualTransform.localPosition != Vector3.zero) {
				// At speed 3 the rise of 3 units from hiddenPos takes one second.
				visualTransform.localPosition = Vector3.MoveTowards(visualTransform.localPosition, Vector3.zero, speed * Time.deltaTime);
			}
		}
	}

	/// <summary>
	/// Write and read order must match: position, rotation, hidden.
	/// </summary>
	protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if(stream.isWriting) {
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			stream.SendNext(hidden);
		}
		else {
			transform.position = (Vector3) stream.ReceiveNext();
			transform.rotation = (Quaternion) stream.ReceiveNext();
			hidden = (bool) stream.ReceiveNext();
		}
	}

	// Called by platform movements.
	public void Show() {
		hidden = false;
	}
}
