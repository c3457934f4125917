/*
 * Drives an ARKit world-tracking session and makes a Unity camera follow it. Start builds the
 * configuration from the inspector fields and runs it if supported; after the first frame arrives,
 * Update copies the tracked pose and projection onto the camera. SetCamera moves the UnityARVideo
 * component, with its clear material, to a new camera, and GameCamera.TearDown passes null to
 * detach it.
 */
using System;
using UnityEngine;
using UnityEngine.XR.iOS;

public partial class UnityARCameraManager : MonoBehaviour
{
	private UnityEngine.Camera m_camera;
	private UnityARSessionNativeInterface m_session;
	public static UnityARCameraManager _instance;
	private UnityEngine.Material savedClearMaterial;
	private bool sessionStarted;
	public UnityEngine.XR.iOS.UnityARPlaneDetection planeDetection;
	public UnityEngine.XR.iOS.UnityARAlignment startAlignment;
	public bool getPointCloud;
	public bool enableLightEstimation;
	public bool enableAutoFocus;
	public int maximumNumberOfTrackedImages;
	public UnityEngine.XR.iOS.UnityAREnvironmentTexturing environmentTexturing;
	public ARReferenceImagesSet detectionImages;
	public ARReferenceObjectsSetAsset detectionObjects;

	public static UnityARCameraManager Instance()
	{
		// The cached instance is searched for only while null, so a scene without one searches on
		// every call.
		if (UnityARCameraManager._instance == null)
		{
			UnityARCameraManager._instance = UnityEngine.Object.FindObjectOfType<UnityARCameraManager>();
		}
		return UnityARCameraManager._instance;
	}

	public ARKitWorldTrackingSessionConfiguration sessionConfiguration
	{
		get
		{
			// Built afresh on each read; with detectionObjects set, each read also creates a new
			// native reference-object set through m_session.
			ARKitWorldTrackingSessionConfiguration result = default(ARKitWorldTrackingSessionConfiguration);
			result.planeDetection = this.planeDetection;
			result.alignment = this.startAlignment;
			result.getPointCloudData = this.getPointCloud;
			result.enableLightEstimation = this.enableLightEstimation;
			result.enableAutoFocus = this.enableAutoFocus;
			result.maximumNumberOfTrackedImages = this.maximumNumberOfTrackedImages;
			result.environmentTexturing = this.environmentTexturing;
			if (this.detectionImages != null)
			{
				result.referenceImagesGroupName = this.detectionImages.resourceGroupName;
			}
			if (this.detectionObjects != null)
			{
				result.referenceObjectsGroupName = string.Empty;
				result.dynamicReferenceObjectsPtr = this.m_session.CreateNativeReferenceObjectsSet(this.detectionObjects.LoadReferenceObjectsInSet());
			}
			return result;
		}
	}

	private void Start()
	{
		// The session must exist before the configuration is read, since that getter may use it.
		this.m_session = UnityARSessionNativeInterface.GetARSessionNativeInterface();
		Application.targetFrameRate = 60;
		ARKitWorldTrackingSessionConfiguration sessionConfiguration = this.sessionConfiguration;
		// When unsupported, the session is not run and no first-frame handler is added, so Update
		// never moves the camera.
		if (sessionConfiguration.IsSupported)
		{
			this.m_session.RunWithConfig(sessionConfiguration);
			UnityARSessionNativeInterface.ARFrameUpdatedEvent += this.FirstFrameUpdate;
		}
		// Falls back to the main camera when SetCamera has not already given one.
		if (this.m_camera == null)
		{
			this.m_camera = Camera.main;
		}
	}

	private void FirstFrameUpdate(UnityARCamera cam)
	{
		this.sessionStarted = true;
		UnityARSessionNativeInterface.ARFrameUpdatedEvent -= this.FirstFrameUpdate;
	}

	public void SetCamera(Camera newCamera)
	{
		if (this.m_camera != null)
		{
			UnityARVideo component = this.m_camera.gameObject.GetComponent<UnityARVideo>();
			if (component != null)
			{
				this.savedClearMaterial = component.m_ClearMaterial;
				UnityEngine.Object.Destroy(component);
			}
		}
		this.SetupNewCamera(newCamera);
	}

	private void SetupNewCamera(Camera newCamera)
	{
		this.m_camera = newCamera;
		// With null, the old camera just loses its video component and the clear material stays
		// saved for the next camera.
		if (this.m_camera != null)
		{
			UnityARVideo unityARVideo = this.m_camera.gameObject.GetComponent<UnityARVideo>();
			if (unityARVideo != null)
			{
				// Any video component already on the new camera is replaced too, keeping its clear
				// material for the fresh one.
				this.savedClearMaterial = unityARVideo.m_ClearMaterial;
				UnityEngine.Object.Destroy(unityARVideo);
			}
			unityARVideo = this.m_camera.gameObject.AddComponent<UnityARVideo>();
			unityARVideo.m_ClearMaterial = this.savedClearMaterial;
		}
	}

	private void Update()
	{
		if (this.m_camera != null && this.sessionStarted)
		{
			Matrix4x4 cameraPose = this.m_session.GetCameraPose();
			this.m_camera.transform.localPosition = UnityARMatrixOps.GetPosition(cameraPose);
			this.m_camera.transform.localRotation = UnityARMatrixOps.GetRotation(cameraPose);
			this.m_camera.projectionMatrix = this.m_session.GetCameraProjection();
		}
	}
}
