/*
 * Draws an orange gizmo sphere of radius 2, five units along the object's up axis.
 */
using UnityEngine;

public class WanderNode : MonoBehaviour
{
    void OnDrawGizmos()
    {
        Gizmos.color = Color.Lerp(Color.red, Color.yellow, 0.5f);
        Gizmos.DrawSphere(this.transform.position + this.transform.up * 5.0f, 2.0f);
    }
}
