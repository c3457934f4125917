/*
 * Pressing Space adds a flash at a random point up to 8 units from this object on the horizontal
 * plane. The first argument is null, and the last two are random values in 2–6 and 1–5.
 */
using UnityEngine;

public class VisiblityTest : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            VisibilityController.AddFlash(null, this.transform.position + (Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.up) * Vector3.forward * Random.Range(0.0f, 8.0f)), Random.Range(2.0f, 6.0f), Random.Range(1.0f, 5.0f));
        }
    }
}
