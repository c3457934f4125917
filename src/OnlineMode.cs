using UnityEngine;

/// <summary>
/// Turns the network manager into a NOT OFFLINE state.
/// </summary>
public class OnlineMode : MonoBehaviour {
    void OnEnable()
    {
        // Called on every enable, so toggling this object leaves offline mode again.
        NetworkManagerTorrinex.Instance().ExitOfflineMode();
    }
}
