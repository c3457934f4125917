// Stands in for Google ARCore (GoogleARCore and GoogleARCore.Examples.Common). No ARCore device is here:
// the session reports ErrorApkNotAvailable (AR not available on this machine), finds no planes, and
// raycasts hit nothing.
using System.Collections.Generic;
using UnityEngine;

namespace GoogleARCore
{
    public enum SessionStatus
    {
        None,
        Initializing,
        Tracking,
        LostTracking,
        NotTracking,
        FatalError,
        ErrorApkNotAvailable,
        ErrorPermissionNotGranted,
        ErrorSessionConfigurationNotSupported
    }

    public static class SessionStatusExtensions
    {
        public static bool IsError(this SessionStatus status)
        {
            return status >= SessionStatus.FatalError;
        }
    }

    public enum TrackableQueryFilter
    {
        All,
        New,
        Updated
    }

    [System.Flags]
    public enum TrackableHitFlags
    {
        None = 0,
        PlaneWithinPolygon = 1,
        PlaneWithinBounds = 2,
        PlaneWithinInfinity = 4,
        FeaturePoint = 8,
        Default = PlaneWithinPolygon | FeaturePoint
    }

    public abstract class Trackable
    {
    }

    public class DetectedPlane : Trackable
    {
    }

    public struct TrackableHit
    {
        public Pose Pose { get; private set; }
        public Trackable Trackable { get; private set; }
    }

    public static class Session
    {
        public static SessionStatus Status { get { return SessionStatus.ErrorApkNotAvailable; } }

        /// <summary>Fills the list with the trackables found: none here.</summary>
        public static void GetTrackables<T>(List<T> trackables, TrackableQueryFilter filter = TrackableQueryFilter.All) where T : Trackable
        {
            trackables.Clear();
        }
    }

    public static class Frame
    {
        /// <summary>Casts a ray from a screen point into the tracked world: nothing is tracked, nothing is hit.</summary>
        public static bool Raycast(float x, float y, TrackableHitFlags filter, out TrackableHit hitResult)
        {
            hitResult = default(TrackableHit);
            return false;
        }
    }
}

namespace GoogleARCore.Examples.Common
{
    /// <summary>Shows a detected plane; holds the plane it was given and draws nothing.</summary>
    public class DetectedPlaneVisualizer : MonoBehaviour
    {
        private DetectedPlane plane;

        public void Initialize(DetectedPlane plane)
        {
            this.plane = plane;
        }
    }
}
