using UnityEngine;

/// <summary>
/// The swing trail of a weapon: Emit turns the trail renderers under it on and off.
/// </summary>
public class WeaponTrail : MonoBehaviour {
    private bool emit = true;

    public bool Emit {
        get { return emit; }
        set {
            emit = value;
            foreach (TrailRenderer trailRenderer in GetComponentsInChildren<TrailRenderer>(true)) {
                trailRenderer.emitting = value;
            }
        }
    }
}
