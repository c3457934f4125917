// Stands in for UnityEngine.SpatialTracking's TrackedPoseDriver, the component that moves a camera with the
// device's pose. No tracked device is here: it never moves anything.
namespace UnityEngine.SpatialTracking
{
    public class TrackedPoseDriver : MonoBehaviour
    {
    }
}
