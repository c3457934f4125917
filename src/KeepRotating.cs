/*
 * Spins its object around the up axis at degreesPerSecond, in local or world space.
 */
using UnityEngine;

public partial class KeepRotating : MonoBehaviour 
{
    public float degreesPerSecond;
    public bool locally;

    void Update () 
    {
        transform.Rotate(Vector3.up, degreesPerSecond * Time.deltaTime, locally ? Space.Self : Space.World);
	}
}
