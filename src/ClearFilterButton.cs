/*
 * Has empty Start and Update methods, so it adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClearFilterButton : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
