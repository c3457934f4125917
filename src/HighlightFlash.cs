/*
 * Starts hidden, then after each enable stays visible for waitTime seconds before deactivating
 * itself again.
 */
using UnityEngine;
using System.Collections;

public partial class HighlightFlash : MonoBehaviour
{
    public float waitTime;

	void Start ()
    {
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        StartCoroutine(HoldOn());
    }

    private IEnumerator HoldOn()
    {
        WaitForSeconds wait = new WaitForSeconds(waitTime);
        yield return wait;
        gameObject.SetActive(false);
    }
}
