// Stands in for the Unity ARKit plugin (UnityEngine.XR.iOS). No ARKit device is here: configurations are
// not supported, the session never runs, so no frame or tracking event is raised, hit tests find nothing,
// the camera pose stays at identity, and world maps can be neither captured nor decoded.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR.iOS
{
    public enum ARTrackingState
    {
        ARTrackingStateNotAvailable,
        ARTrackingStateLimited,
        ARTrackingStateNormal
    }

    public enum ARTrackingStateReason
    {
        ARTrackingStateReasonNone,
        ARTrackingStateReasonInitializing,
        ARTrackingStateReasonExcessiveMotion,
        ARTrackingStateReasonInsufficientFeatures,
        ARTrackingStateReasonRelocalizing
    }

    public enum ARWorldMappingStatus
    {
        ARWorldMappingStatusNotAvailable,
        ARWorldMappingStatusLimited,
        ARWorldMappingStatusExtending,
        ARWorldMappingStatusMapped
    }

    [Flags]
    public enum ARHitTestResultType : long
    {
        ARHitTestResultTypeFeaturePoint = 1,
        ARHitTestResultTypeEstimatedHorizontalPlane = 2,
        ARHitTestResultTypeExistingPlane = 8,
        ARHitTestResultTypeExistingPlaneUsingExtent = 16
    }

    [Flags]
    public enum UnityARSessionRunOption
    {
        ARSessionRunOptionResetTracking = 1,
        ARSessionRunOptionRemoveExistingAnchors = 2
    }

    public enum UnityARAlignment
    {
        UnityARAlignmentGravity,
        UnityARAlignmentGravityAndHeading,
        UnityARAlignmentCamera
    }

    [Flags]
    public enum UnityARPlaneDetection
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        HorizontalAndVertical = Horizontal | Vertical
    }

    public enum UnityAREnvironmentTexturing
    {
        UnityAREnvironmentTexturingNone,
        UnityAREnvironmentTexturingManual,
        UnityAREnvironmentTexturingAutomatic
    }

    public struct ARPoint
    {
        public double x;
        public double y;
    }

    public struct UnityARMatrix4x4
    {
        public Vector4 column0;
        public Vector4 column1;
        public Vector4 column2;
        public Vector4 column3;
    }

    public struct ARHitTestResult
    {
        public ARHitTestResultType type;
        public double distance;
        public Matrix4x4 localTransform;
        public Matrix4x4 worldTransform;
    }

    /// <summary>The state of the AR camera that frame and tracking events report.</summary>
    public struct UnityARCamera
    {
        public UnityARMatrix4x4 worldTransform;
        public ARTrackingState trackingState;
        public ARTrackingStateReason trackingReason;
        public ARWorldMappingStatus worldMappingStatus;
    }

    /// <summary>A captured AR world map.</summary>
    public class ARWorldMap
    {
        public Vector3 center { get; private set; }
        public Vector3 extent { get; private set; }

        public byte[] SerializeToByteArray()
        {
            return new byte[0];
        }

        /// <summary>Decoding a map needs ARKit: without it the bytes give no map.</summary>
        public static implicit operator ARWorldMap(serializableARWorldMap serialized)
        {
            return null;
        }
    }

    /// <summary>A world map's bytes as they travel over the network.</summary>
    public class serializableARWorldMap
    {
        private readonly byte[] bytes;

        public serializableARWorldMap(byte[] inputMap)
        {
            bytes = inputMap;
        }
    }

    /// <summary>A reference object ARKit can detect.</summary>
    public class ARReferenceObject
    {
    }

    /// <summary>A set of reference images, named by its resource group.</summary>
    public class ARReferenceImagesSet
    {
        public string resourceGroupName;
    }

    /// <summary>A set of reference objects; loading it gives the objects in it.</summary>
    public class ARReferenceObjectsSetAsset
    {
        public List<ARReferenceObject> LoadReferenceObjectsInSet()
        {
            return new List<ARReferenceObject>();
        }
    }

    public struct ARKitWorldTrackingSessionConfiguration
    {
        public UnityARAlignment alignment;
        public UnityARPlaneDetection planeDetection;
        public bool getPointCloudData;
        public bool enableLightEstimation;
        public bool enableAutoFocus;
        public UnityAREnvironmentTexturing environmentTexturing;
        public int maximumNumberOfTrackedImages;
        public string referenceImagesGroupName;
        public string referenceObjectsGroupName;
        public IntPtr dynamicReferenceObjectsPtr;
        public ARWorldMap worldMap;

        /// <summary>World tracking needs an ARKit device: never supported here.</summary>
        public bool IsSupported { get { return false; } }
    }

    /// <summary>Shows the device camera's video behind the scene; holds its clear material, shows nothing.</summary>
    public class UnityARVideo : MonoBehaviour
    {
        public Material m_ClearMaterial;
    }

    public static class UnityARMatrixOps
    {
        public static Vector3 GetPosition(Matrix4x4 matrix)
        {
            return matrix.MultiplyPoint3x4(Vector3.zero);
        }

        public static Quaternion GetRotation(Matrix4x4 matrix)
        {
            return Quaternion.LookRotation(matrix.MultiplyVector(Vector3.forward), matrix.MultiplyVector(Vector3.up));
        }
    }

    public class UnityARSessionNativeInterface
    {
        public delegate void ARFrameUpdate(UnityARCamera camera);
        public delegate void ARSessionTrackingChanged(UnityARCamera camera);

        /// <summary>Raised on each AR frame: no session runs here, so never.</summary>
        public static event ARFrameUpdate ARFrameUpdatedEvent;
        /// <summary>Raised when tracking changes: no session runs here, so never.</summary>
        public static event ARSessionTrackingChanged ARSessionTrackingChangedEvent;

        public static bool ARSessionShouldAttemptRelocalization { get; set; }

        private static UnityARSessionNativeInterface instance;

        private UnityARSessionNativeInterface()
        {
        }

        public static UnityARSessionNativeInterface GetARSessionNativeInterface()
        {
            if (instance == null)
            {
                instance = new UnityARSessionNativeInterface();
            }
            return instance;
        }

        public void RunWithConfig(ARKitWorldTrackingSessionConfiguration config)
        {
            RunWithConfigAndOptions(config, 0);
        }

        public void RunWithConfigAndOptions(ARKitWorldTrackingSessionConfiguration config, UnityARSessionRunOption runOptions)
        {
            Debug.Log("ARKit: world tracking is not supported on this device");
        }

        public Matrix4x4 GetCameraPose()
        {
            return Matrix4x4.identity;
        }

        public Matrix4x4 GetCameraProjection()
        {
            return Matrix4x4.identity;
        }

        public List<ARHitTestResult> HitTest(ARPoint point, ARHitTestResultType types)
        {
            return new List<ARHitTestResult>();
        }

        /// <summary>There is no session to capture a map from: the callback gets null.</summary>
        public void GetCurrentWorldMapAsync(Action<ARWorldMap> onWorldMapComplete)
        {
            if (onWorldMapComplete != null)
            {
                onWorldMapComplete(null);
            }
        }

        public IntPtr CreateNativeReferenceObjectsSet(List<ARReferenceObject> refObjects)
        {
            return IntPtr.Zero;
        }
    }
}
