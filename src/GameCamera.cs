using UnityEngine;
using UnityEngine.SpatialTracking;

// The scene's camera object carries the Camera that Awake reads; the map scenes' camera is the LEGACY one.
[RequireComponent(typeof(Camera))]
public partial class GameCamera : MonoBehaviour
{
	public GameCamera.CameraType cameraType = GameCamera.CameraType.LEGACY;
	public UnityEngine.Vector3 forward;
	public static UnityEngine.Vector3 right;
	public static UnityEngine.Camera gameCamera;
	private UnityEngine.Quaternion lastRotation;
	public UnityEngine.Vector3 back;
	public UnityEngine.Vector3 left;

	static GameCamera()
	{
		GameCamera.right = Vector3.zero;
	}

	public static Camera Instance()
	{
		return GameCamera.gameCamera;
	}

	public void TearDown()
	{
		if (this.cameraType == GameCamera.CameraType.ARKIT)
		{
			UnityARCameraManager.Instance().SetCamera(null);
		}
	}

	/// <summary>
	/// Only the camera matching the mode (ARCORE in AR, LEGACY otherwise) becomes the shared
	/// instance.
	/// </summary>
	private void Awake()
	{
		if (GameController.arMode)
		{
			if (this.cameraType == GameCamera.CameraType.ARCORE)
			{
				GameCamera.gameCamera = base.gameObject.GetComponent<Camera>();
			}
		}
		else if (this.cameraType == GameCamera.CameraType.LEGACY)
		{
			GameCamera.gameCamera = base.gameObject.GetComponent<Camera>();
		}
	}

	private void Start()
	{
		if (GameController.arMode)
		{
			if (this.cameraType != GameCamera.CameraType.ARCORE)
			{
				// Untagging keeps a disabled camera from being found through the MainCamera tag.
				base.gameObject.tag = "Untagged";
				base.gameObject.SetActive(false);
			}
		}
		else if (this.cameraType != GameCamera.CameraType.LEGACY)
		{
			base.gameObject.tag = "Untagged";
			base.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		// Flat directions are recomputed only when rotation changes; forward has y zeroed but is
		// not renormalised, so a tilted camera gives shorter vectors.
		if (base.transform.rotation != this.lastRotation)
		{
			this.forward = base.transform.forward;
			this.forward.y = 0f;
			this.back = -this.forward;
			// Cross of up and forward gives the horizontal right-hand axis.
			GameCamera.right = Vector3.Cross(Vector3.up, this.forward);
			this.left = -GameCamera.right;
			this.lastRotation = base.transform.rotation;
		}
	}

	/// <summary>
	/// Which camera drives the view: the ARKit or ARCore tracked camera, or the ordinary one.
	/// </summary>
	public enum CameraType
	{
		ARKIT,
		ARCORE,
		LEGACY
	}
}
