/*
 * Shows a pop-up text that hides itself: each time the object is enabled, a coroutine waits three
 * seconds and then deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// The objective messages that pop up during matches.
/// </summary>
public partial class ObjectiveMessage : MonoBehaviour
{
    public Text text;

    public void SetText(string msg)
    {
        this.text.text = msg;
    }

    private void OnEnable()
    {
        StartCoroutine(WaitThenDisable());
    }

    IEnumerator WaitThenDisable()
    {
        yield return Util.WaitForSeconds(3.0f, 0.1f);
        gameObject.SetActive(false);
    }
}
