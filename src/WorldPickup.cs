using UnityEngine;


/// <summary>
/// Me: standard default template/base. Extends PunBehaviour for RPC calls.
/// </summary>
public partial class WorldPickup : Photon.PunBehaviour, IWorldPickup {
	public bool isHidden;
	public bool isSetUp;
	private UnityEngine.Transform visualParent;
	public int crateId;
	public UnityEngine.Vector3 syncedPosition;
	private UnityEngine.Quaternion syncedRotation;
	protected bool hasVisual;
	private UnityEngine.Vector3 scenePosition;
	protected UnityEngine.Quaternion sceneOrientation;
	public bool isVisible;
	private bool syncInitialized;
	private bool wasHidden;
	private bool disabledShadows;
	private float _lastSetupRequest;
	public WorldPickupTrigger pickupTrigger;

	public WorldPickup () {
		// -1 means the pickup is in no crate. Uncrate and PickUp test for this value.
		crateId = -1;
	}

	/// <summary>
	/// Called every network refresh. Defines what data you want to send and receive on all other clients.
	/// </summary>
	/// <param name="stream">Stream.</param>
	/// <param name="info">Info is passed in, but unused.</param>
	protected void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
		// Reads must match the write order exactly: position, rotation, isHidden, crateId.
		if (stream.isWriting) {
			syncedPosition = transform.position;
			syncedRotation = transform.rotation;
			stream.SendNext (syncedPosition);
			stream.SendNext (syncedRotation);
			stream.SendNext (isHidden);
			stream.SendNext (crateId);
		} else {
			// we're on a remote player's instance, so update our position synced with server's values.
			syncedPosition = (Vector3) stream.ReceiveNext ();
			syncedRotation = (Quaternion) stream.ReceiveNext ();
			isHidden = (bool) stream.ReceiveNext ();
			crateId = (int) stream.ReceiveNext ();
			// skip the smoothing on sync init. sync position/rotation during Update.
			if (!syncInitialized) {
				// The first packet snaps the transform into place so it does not start from the
				// spawn pose.
				transform.position = syncedPosition;
				transform.rotation = syncedRotation;
				syncInitialized = true;
			}
		}
	}

	/// <summary>
	/// Gets a non-zero scene position
	/// </summary>
	public Vector3 NonZeroScenePosition () {
		// A spawn below ground, or on the x = z = 0 column, counts as unset. The fallback is a
		// random walkable point with y forced to 0.
		if (scenePosition.y < 0 || (scenePosition.x == 0 && scenePosition.z == 0)) {
			Vector2 normalized;
			Vector3 position = Arena.Current ().NormalizedPositionToWalkablePosition (new Vector3 (Random.value, Random.value), out normalized, E_NAV_GROUP.SMALL);
			position.y = 0;
			return position;
		}
		return scenePosition;
	}

	/// <summary>
	/// Fill in defaults because this is used in other Start functions.
	/// </summary>
	protected virtual void Awake () {
		// This records the spawn pose before Start or Drop can move the object.
		scenePosition = transform.position;
		sceneOrientation = transform.rotation;
	}

	/// <summary>
	/// Called once per frame by default. Handles visibility updates and synchronizes position on network.
	/// </summary>
	protected virtual void Update () {
		// The visual is built lazily, only once the pickup is visible, not hidden and in a match.
		if (!hasVisual && !isHidden && isVisible && MatchManager.InGame ()) {
			SetUpVisual ();
		}

		// wasHidden makes Hide and Show run once per change. Show snaps to the synced pose because
		// the object may have moved while hidden.
		if (isHidden != wasHidden) {
			if (isHidden) {
				Hide ();
			} else {
				Show ();

				transform.position = syncedPosition;
				transform.rotation = syncedRotation;
			}
			wasHidden = isHidden;
		}

		// Non-owners snap to the synced pose every frame, with no interpolation.
		if (!photonView.isMine) {

			// set scene position by moving transform to the position supplied by the pun network.
			if (transform.position != syncedPosition) {
				transform.position = syncedPosition;
			}
			if (transform.rotation != syncedRotation) {
				transform.rotation = syncedRotation;
			}
		} else {
			// This object is controlled by us, so lots of lerping can be introduced by network loop.
			// We'll force the y position to zero before it's picked up by the network to correct this.
			if (transform.position.y != 0) {
				transform.position = new Vector3 (transform.position.x, 0f, transform.position.z);
			}
		}
	}

	public bool IsHidden () {
		return isHidden;
	}

	/// <summary>
	/// Shows the (overridable) visual of the object.
	/// </summary>
	protected void Show () {
		// visualParent falls back to this transform the first time it is needed.
		if (visualParent == null) {
			visualParent = transform;
		}
		foreach (LaserPointer laser in visualParent.GetComponentsInChildren<LaserPointer> ()) {
			laser.gameObject.SetActive (true);
		}
		foreach (Collider collider in visualParent.GetComponentsInChildren<Collider> ()) {
			// Trigger colliders keep their state; the pickup trigger is toggled on its own.
			if (!collider.isTrigger) {
				collider.enabled = true;
			}
		}
		foreach (MeshRenderer renderer in visualParent.GetComponentsInChildren<MeshRenderer> ()) {
			renderer.enabled = true;
		}
		DisableShadows ();

		pickupTrigger.Enable ();
	}

	/// <summary>
	/// Hides the (overridable) visual of the object.
	/// </summary>
	public void Hide () {
		if (visualParent == null) {
			visualParent = transform;
		}
		foreach (LaserPointer laser in visualParent.GetComponentsInChildren<LaserPointer> ()) {
			laser.gameObject.SetActive (false);
		}
		foreach (Collider collider in visualParent.GetComponentsInChildren<Collider> ()) {
			if (!collider.isTrigger) {
				collider.enabled = false;
			}
		}
		foreach (MeshRenderer renderer in visualParent.GetComponentsInChildren<MeshRenderer> ()) {
			renderer.enabled = false;
		}

		pickupTrigger.Disable ();
	}

	/// <summary>
	/// Virtually minorly increases performance by disabling shadows for a mesh renderer. This is permanent until setup is reran.
	/// </summary>
	protected void DisableShadows () {
		if (visualParent == null) {
			visualParent = transform;
		}
		// The flag is never cleared here, so only renderers present on the first call have shadows
		// turned off.
		if (!disabledShadows) {
			foreach (MeshRenderer renderer in visualParent.GetComponentsInChildren<MeshRenderer> ()) {
				renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}
			disabledShadows = true;
		}
	}

	/// <summary>
	/// Drop the specified position and orientation. Will set the y position to zero, and sync object across network.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="orientation">Orientation.</param>
	/// <param name="isHidden">If set to <c>true</c> is hidden.</param>
	public virtual void Drop (Vector3 position, Quaternion orientation, bool isHidden = false) {
		// Only the master moves pickups. Others receive the pose through serialization.
		if (!PhotonNetwork.isMasterClient) {
			return;
		}
		position.y = 0;
		syncedPosition = position;
		syncedRotation = orientation;
		transform.position = syncedPosition;
		transform.rotation = syncedRotation;
		this.isHidden = isHidden;
	}

	public void RegisterCrateId (int id) {
		crateId = id;
	}

	protected void Uncrate () {
		// crateId is cleared even when the crate's view is no longer found.
		if (crateId != -1) {
			PhotonView crate = PhotonView.Find (crateId);
			if (crate != null) {
				crate.photonView.RPC ("RemovePickup", PhotonTargets.All, photonView.viewID);
			}
			crateId = -1;
		}
	}

	/// <summary>
	/// Not used by default.
	/// </summary>
	/// <param name="player">Player.</param>
	public virtual void RegisterWithPlayer (NetworkedPlayer player) {}

	/// <summary>
	/// Deregister the pickup with the supplied player (Deprecated).
	/// </summary>
	/// <param name="player">Player.</param>
	public virtual void DeregisterWithPlayer (NetworkedPlayer player) {}

	public bool IsSetUp () {
		return isSetUp;
	}

	/// <summary>
	/// Override with any logic that needs to be performed to recover if this pickup was not set up properly.
	/// </summary>
	public virtual void RecoverSetup () {}

	public Vector3 GetPosition () {
		return transform.position;
	}

	public PhotonView GetPhotonView () {
		return photonView;
	}

	public WorldDinosaur GetWorldDinosaur () {
		return null;
	}

	public WorldPickup GetWorldPickup () {
		return this;
	}

	/// <summary>
	/// Debug function; when this is destroyed (world element destroyed from arena) write to log.
	/// </summary>
	void OnDestroy () {
		Util.LogFormat ("Destroying {0}", name);
	}

	/// <summary>
	/// If in AR mode, force the volume collider of the object to enlarge to encompass a 1 meter by 1 meter space.
	/// </summary>
	protected void MaximizeBoundsForAR () {
		Util.MaximizeBoundsForAR (gameObject);
	}

	/// <summary>
	/// Override function that is called when supplied PickupVisibility flags are satisfied. Marks the visual as set up.
	/// </summary>
	protected virtual void SetUpVisual () {
		hasVisual = true;
	}

	/// <summary>
	/// Asks the master client to rerun setup for this pickup, if the server settings allow it.
	/// Requests are not sent more often than every 10 seconds, so as to avoid sending a request every single time Update is ran
	/// </summary>
	protected void DoRequestSetup () {
		if (!ServerSideSettings.CurrentSettings ().allowRequestSetup) {
			return;
		}
		// _lastSetupRequest starts at 0, so requests are also blocked for the first 10 s. For
		// example, at Time.time 4, 4 < 0 + 10, so the request is skipped.
		if (Time.time < _lastSetupRequest + 10) {
			return;
		}
		_lastSetupRequest = Time.time;
		photonView.RPC ("RequestSetup", PhotonTargets.MasterClient, PhotonNetwork.player);
	}
	
	/// <summary>
	/// Requests the setup. Remote RPC function.
	/// </summary>
	/// <param name="recipient">Recipient.</param>
	[PunRPC]
	protected virtual void RequestSetup (PhotonPlayer recipient) {}

	/// <summary>
	/// Has the local player pick up this object (remote RPC)
	/// </summary>
	/// <param name="pickerId">Picker identifier.</param>
	public virtual void DoPickup (int pickerId) {
		// The base pickup sends no descriptor.
		photonView.RPC ("PickUp", PhotonTargets.MasterClient, pickerId, string.Empty);
	}
}
