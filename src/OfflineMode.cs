using UnityEngine;

/// <summary>
/// Turns the network manager into a offline state.
/// </summary>
public class OfflineMode : MonoBehaviour {
    void OnEnable()
    {
        // Called on every enable, so toggling this object re-enters offline mode.
        NetworkManagerTorrinex.Instance().EnterOfflineMode(false);
    }
}
