using UnityEngine;
using GoogleARCore;
using GoogleARCore.Examples.Common;

public partial class ARCoreController : MonoBehaviour
{
    private bool m_IsQuitting;
    private System.Collections.Generic.List<GoogleARCore.DetectedPlane> m_NewPlanes = new System.Collections.Generic.List<GoogleARCore.DetectedPlane>();
    public GameObject TrackedPlanePrefab;
    private float enabledTime;

    private void OnEnable()
    {
        m_IsQuitting = false;
        enabledTime = Time.time;
    }

    /// <summary>
    /// Unity's Update() method.
    /// </summary>
    public void Update()
    {
        // Errors are acted on only once a second has passed since enabling. The status in the
        // first second is ignored.
        if (Time.time > enabledTime + 1f)
            _QuitOnConnectionErrors();

        if (Session.Status != SessionStatus.Tracking)
        {
            // Lets the screen dim after 15 seconds while not tracking. -1 below keeps it awake.
            Screen.sleepTimeout = 15;
            // Logs on every frame that the session is not tracking.
            Util.LogErrorFormat("Session status is {0}", Session.Status);
            return;
        }

        Screen.sleepTimeout = -1;

        // Iterate over planes found in this frame and instantiate corresponding GameObjects to visualize them.
        Session.GetTrackables<DetectedPlane>(m_NewPlanes, TrackableQueryFilter.New);
        for (int i = 0; i < m_NewPlanes.Count; i++)
        {
            // Instantiate a plane visualization prefab and set it to track the new plane. The transform is set to
            // the origin with an identity rotation since the mesh for our prefab is updated in Unity World
            // coordinates.
            GameObject planeObject = Instantiate(TrackedPlanePrefab, Vector3.zero, Quaternion.identity, transform);
            planeObject.GetComponent<DetectedPlaneVisualizer>().Initialize(m_NewPlanes[i]);
        }
    }

    private void _QuitOnConnectionErrors()
    {
        // The quit request is sent at most once per enable. OnEnable clears the flag.
        if (m_IsQuitting)
            return;

        // Quit if ARCore was unable to connect.
        if (Session.Status == SessionStatus.ErrorPermissionNotGranted)
        {
            _ShowAndroidToastMessage("Camera permission is needed to run this application.");
            m_IsQuitting = true;
            ArUIController.Instance.OnQuitPressed();
        }
        else if (Session.Status.IsError())
        {
            _ShowAndroidToastMessage("ARCore encountered a problem connecting.  Please start the app again.");
            m_IsQuitting = true;
            ArUIController.Instance.OnQuitPressed();
        }
    }
        
    private void _ShowAndroidToastMessage(string message)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        // With no current activity no toast appears, but the quit still proceeds.
        if (unityActivity != null)
        {
            AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
            // The toast is created and shown on the Android UI thread.
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                AndroidJavaObject toastObject = toastClass.CallStatic<AndroidJavaObject>(
                    "makeText", unityActivity, message, 0);
                toastObject.Call("show");
            }));
        }
    }
}
