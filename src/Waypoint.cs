/*
 * Deactivates its own object when a collider under a NetworkedPlayer enters its trigger.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    void OnTriggerEnter(Collider c)
    {
        NetworkedPlayer player = c.gameObject.GetComponentInParent<NetworkedPlayer>();
        if (player != null)
        {
            gameObject.SetActive(false);
        }
    }
}
