/*
 * Three seconds after start, shrinks a UI element to half scale and slides it to anchored y 0 over
 * 0.8 seconds. Disabling stops the animation and snaps the element to the end values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PingProblemScaler : MonoBehaviour
{
    private UnityEngine.Vector2 endPos;
    private UnityEngine.Vector3 endScale;
    public RectTransform rectTransform;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(3.0f);
        float startScaleTime = Time.time;
        float endScaleTime = startScaleTime + 0.8f;
        Vector3 startScale = rectTransform.localScale;
        endScale = Vector3.one * 0.5f;
        Vector2 startPos = rectTransform.anchoredPosition;
        endPos = startPos;
        endPos.y = 0.0f;

        // The last frame can stop just short of the end values; OnDisable sets them exactly.
        while(Time.time <= endScaleTime)
        {
            rectTransform.localScale = Vector3.Lerp(startScale, endScale, Mathf.InverseLerp(startScaleTime, endScaleTime, Time.time));
            rectTransform.anchoredPosition = Vector2.Lerp(startPos, endPos, Mathf.InverseLerp(startScaleTime, endScaleTime, Time.time));
            yield return null;
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
        rectTransform.localScale = endScale;
        rectTransform.anchoredPosition = endPos;
    }
}
