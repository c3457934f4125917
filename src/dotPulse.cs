using UnityEngine;

/// <summary>
/// The ring that pulses around a teammate's dot on the minimap while MiniMap keeps it active: it
/// grows from its size to maxScale times that size over each period, then starts again.
/// </summary>
public class dotPulse : MonoBehaviour
{
    public float period = 1f;
    public float maxScale = 2f;

    private Vector3 baseScale;
    private float startTime;

    void Awake()
    {
        baseScale = transform.localScale;
    }

    void OnEnable()
    {
        startTime = Time.time;
        transform.localScale = baseScale;
    }

    void Update()
    {
        float t = Mathf.Repeat(Time.time - startTime, period) / period;
        transform.localScale = baseScale * Mathf.Lerp(1f, maxScale, t);
    }

    void OnDisable()
    {
        transform.localScale = baseScale;
    }
}
