/*
 * Breaks a player into coloured pieces that scatter and vanish after random delays. SetColors
 * tints the top, middle and bottom groups. Start throws each rigidbody apart, detaches it and
 * schedules its removal, then destroys the root.
 */
using UnityEngine;

public partial class PlayerGibs : MonoBehaviour
{
	public GameObject[] topGibs;
	public GameObject[] middleGibs;
	public GameObject[] bottomGibs;
	public float seconds;

	public void SetColors(Color top, Color middle, Color bottom)
    {
        foreach(GameObject tg in topGibs)
        {
            foreach(Renderer r in tg.GetComponentsInChildren<Renderer>())
            {
                // Reading material gives each renderer its own copy, so the tint does not change
                // the shared material.
                r.material.color = top;
            }
        }

        foreach (GameObject mg in middleGibs)
        {
            foreach (Renderer r in mg.GetComponentsInChildren<Renderer>())
            {
                r.material.color = middle;
            }
        }

        foreach (GameObject bg in bottomGibs)
        {
            foreach (Renderer r in bg.GetComponentsInChildren<Renderer>())
            {
                r.material.color = bottom;
            }
        }
    }

    // Use this for initialization
    void Start ()
    {
        Rigidbody[] myRBs = GetComponentsInChildren<Rigidbody>();

        foreach(Rigidbody rb in myRBs)
        {
            rb.AddExplosionForce(250.0f, transform.position, 2.0f);
            rb.AddTorque(Random.rotation * Vector3.up * 150.0f);
            // Detached so that destroying the root below does not take the pieces with it; each
            // piece lives 0.1 to 1.1 times seconds.
            rb.transform.parent = null;
            Destroy(rb.gameObject, seconds * Random.Range(0.1f, 1.1f));
        }

        Destroy(gameObject);
	}
}
