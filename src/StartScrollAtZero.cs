/*
 * When enabled with animateIn set, scrolls the attached ScrollRect from far past its range down to
 * zero on both axes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class StartScrollAtZero : MonoBehaviour
{
    public bool animateIn;

    private ScrollRect sr;

    void OnEnable()
    {
        sr = GetComponent<ScrollRect>();

        if (sr != null && animateIn)
        {
            StartCoroutine(AnimateIn());
        }
    }

    IEnumerator AnimateIn()
    {
        // Starting at 5 and dropping 20 per second, the loop runs about a quarter second before
        // both positions pass below zero.
        sr.horizontalNormalizedPosition = 5;
        sr.verticalNormalizedPosition = 5;

        while (sr.horizontalNormalizedPosition >= 0 && sr.verticalNormalizedPosition >= 0)
        {
            sr.horizontalNormalizedPosition -= 20 * Time.deltaTime;
            sr.verticalNormalizedPosition -= 20 * Time.deltaTime;
            yield return null;
        }

        sr.horizontalNormalizedPosition = 0;
        sr.verticalNormalizedPosition = 0;
    }
}
