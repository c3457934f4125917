using UnityEngine;

public partial class WaterSpin : MonoBehaviour
{
    void Update()
    {
        // speed is in degrees per second about the local up axis, scaled by frame time.
        transform.Rotate(Vector3.up * (speed * Time.deltaTime));
    }
}
