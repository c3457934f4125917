/*
 * Base for snapshot rigs: CollectContents records the direct children once and switches on every
 * light beneath, inactive ones included, so HideContents and ShowContents toggle those recorded
 * children together. Children added after collection are not toggled.
 */
using UnityEngine;

public partial class Snapshot : MonoBehaviour
{
    private System.Collections.Generic.List<Transform> contents = new System.Collections.Generic.List<Transform>();

    protected void CollectContents()
    {
        foreach (Transform child in transform)
        {
            if (child != transform)
            {
                contents.Add(child);
            }
        }

        Light[] ls = GetComponentsInChildren<Light>(true);
        foreach (Light light in ls)
        {
            light.gameObject.SetActive(true);
            light.enabled = true;
        }
    }

    protected void HideContents()
    {
        foreach (Transform child in contents)
        {
            child.gameObject.SetActive(false);
        }
    }

    protected void ShowContents()
    {
        foreach (Transform child in contents)
        {
            child.gameObject.SetActive(true);
        }
    }
}
