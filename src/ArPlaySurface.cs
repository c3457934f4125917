/*
 * Places the shared AR play area and keeps it in sync over Photon. The owning client moves it each
 * frame to where a ray from the screen center hits a roughly upward-facing surface, showing or
 * hiding its renderers, until FinalizePlacement locks it. The pose and the hidden and finalized
 * flags are streamed to other clients, which ease toward the received pose. Once a client sees it
 * finalized, that client activates the static play surface and builds a matrix mapping that
 * surface onto this one's modified bases. The matrix goes to shaders, to the static surface and to
 * the shared static field.
 */
using UnityEngine;

public partial class ArPlaySurface : Arena {
	private bool hidden;
	public UnityEngine.Vector3 syncedPosition;
	private UnityEngine.Quaternion syncedRotation;
	private bool finalized;
	public Transform modifiedOrigin;
	private bool wasHidden;
	public Transform modifiedForward;
	public Transform modifiedRight;
	public GameObject groundObj;
	public StaticPlaySurface staticPlaySurface;
	private bool wasFinalized;
	public Transform layouts;


	/// <summary>
	/// Writes and reads must keep the same order: position, rotation, hidden, finalized.
	/// </summary>
	protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if(stream.isWriting) {
			syncedPosition = transform.position;
			syncedRotation = transform.rotation;
			stream.SendNext(syncedPosition);
			stream.SendNext(syncedRotation);
			stream.SendNext(hidden);
			stream.SendNext(finalized);
		}
		else {
			wasHidden = hidden;

			syncedPosition = (Vector3) stream.ReceiveNext();
			syncedRotation = (Quaternion) stream.ReceiveNext();
			hidden = (bool) stream.ReceiveNext();
			finalized = (bool) stream.ReceiveNext();

			// Renderers are toggled only when the flag changes. The pose is snapped first so the
			// surface does not appear partway through a tween.
			if(hidden != wasHidden) {
				transform.position = syncedPosition;
				transform.rotation = syncedRotation;
				Hide(hidden);
			}

			// Snaps to the received pose before spawning players, so they are placed against it
			// rather than against a partly tweened pose.
			if(finalized != wasFinalized) {
				transform.position = syncedPosition;
				transform.rotation = syncedRotation;

				ArMatchManager.Instance.SpawnPlayers();
			}
		}
	}

	void Start() {
		Hide(true);
		hidden = true;
		// Random.Range with ints excludes the upper bound, so the layouts turn by 0, 90, 180 or
		// 270 degrees.
		layouts.Rotate(Vector3.up * Random.Range(0, 4) * 90f);
	}

	void Update() {
		if(!photonView.isMine) {
			// Synced container tween over; tweening here makes the motion smooth from
			// the photon updates.
			if(transform.position != syncedPosition) {
				// Lerping by 3 × deltaTime closes a fixed share of the remaining gap each frame,
				// about 5% at 60 fps, so the motion eases in rather than landing exactly on the
				// target.
				transform.position = Vector3.Lerp(transform.position, syncedPosition, 3f * Time.deltaTime);
			}
			if(transform.rotation != syncedRotation) {
				transform.rotation = Quaternion.Slerp(transform.rotation, syncedRotation, 3f * Time.deltaTime);
			}
		}
		else if(!finalized && ArUIController.Instance.IsWaitingForPlacement()) {
			// Start: HACK
			if(groundObj.activeSelf) {
				groundObj.SetActive(false);
			}
			// End: HACK

			// Raycast from the center of screen. Set the container transform to the hit point and display.
			GoogleARCore.TrackableHit hit;
			GoogleARCore.TrackableHitFlags flags = GoogleARCore.TrackableHitFlags.Default;
			if(GoogleARCore.Frame.Raycast(Screen.width / 2, Screen.height / 2, flags, out hit)) {
				// A plane hit whose normal points away from the camera means the plane is seen
				// from below, so the surface stays hidden.
				if(hit.Trackable is GoogleARCore.DetectedPlane
					&& Vector3.Dot(Camera.main.transform.position - hit.Pose.position, hit.Pose.rotation * Vector3.up) < 0f) {
					hidden = true;	
				}
				else {
					var pose = hit.Pose;
					// Hits tilted more than 15 degrees from world up are rejected. Flatter hits
					// place the surface and turn it to the camera's horizontal forward.
					if(Vector3.Angle(pose.rotation * Vector3.up, Vector3.up) > 15f) {
						hidden = true;
					}
					else {
						transform.position = hit.Pose.position;
						transform.rotation = Quaternion.LookRotation(new Vector3(Camera.main.transform.forward.x, 0f, Camera.main.transform.forward.z), Vector3.up);
						hidden = false;
					}
				}
			}
			else {
				// Nothing hit.
				hidden = true;
			}

			Hide(hidden);
		}

		// Runs on every client once finalized. Activating the static surface makes this condition
		// false, so the setup happens once.
		if(finalized && !staticPlaySurface.gameObject.activeSelf) {
			// Start: HACK
			groundObj.SetActive(true);
			foreach(var renderer in groundObj.GetComponentsInChildren<Renderer>(true)) {
				renderer.enabled = true;
			}
			// End: HACK

			staticPlaySurface.gameObject.SetActive(true);

			ArPlane.showPlanes = false;
			HideOutline(true);

			// The following confines users' viewing and enemy spawn regions to their screen and reverses X and Z axes to
			// their play directions, which are visually in opposite directions for the two players.
			var matrix = staticPlaySurface.GetMatrix(modifiedOrigin, modifiedForward, modifiedRight);
			// The toggle and matrix are set globally for shaders. ArPlaySurface.matrix keeps the
			// same value for other code and is identity until this point.
			Shader.SetGlobalFloat("_GlobalArToggle", 1f);
			Shader.SetGlobalMatrix("_GlobalArMatrix", matrix);
			staticPlaySurface.MoveBases(matrix);
			ArPlaySurface.matrix = matrix;
		}
	}

	/// <summary>
	/// Only renderers on active children are found. Remote copies leave hidden untouched because
	/// the stream sets it.
	/// </summary>
	void Hide(bool hide) {
		foreach(var renderer in GetComponentsInChildren<Renderer>()) {
			renderer.enabled = !hide;
		}
		if(photonView.isMine) {
			hidden = hide;
		}
	}

	void HideOutline(bool hide) {
		foreach(var renderer in GetComponentsInChildren<LineRenderer>()) {
			renderer.enabled = !hide;
		}
	}

	/// <summary>
	/// Does nothing while no valid surface is under the screen center. Only the owner sets
	/// finalized, and other clients learn of it through the next serialized update.
	/// </summary>
	public void FinalizePlacement() {
		if(hidden) {
			return;
		}

		Util.LogFormat("Finalize placement");

		if(photonView.isMine) {
			Util.LogFormat("finalize and hide");
			finalized = true;
			ArMatchManager.Instance.SpawnPlayers();
		}
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(modifiedOrigin.position, modifiedForward.position);
		Gizmos.color = Color.green;
		Gizmos.DrawLine(modifiedOrigin.position, modifiedRight.position);
	}

	/// <summary>
	/// Static, so it is shared by every instance and survives beyond any one surface.
	/// </summary>
	public static Matrix4x4 matrix = Matrix4x4.identity;
}
