/*
 * Shows a countdown made of five bars that shrink one after another across a given duration, then
 * hides itself by turning off all child renderers. Show resets the bars and the timer, and Update
 * drives the shrinking. Each bar scales only on x, relative to the scale recorded at Start.
 */
using UnityEngine;

public partial class PickupIndicator : MonoBehaviour
{
    [SerializeField] private PickupIndicator.ProgressBarInfo[] progressBars;
    private float timeShown;
    private float showTime;

    /// <summary>
    /// Default scales are recorded before anything shrinks them, and the indicator starts hidden.
    /// </summary>
    private void Start()
    {
        foreach(ProgressBarInfo pbi in progressBars)
        {
            pbi.SetDefaultLocalScale();
        }

        Hide();
    }

    private void Update()
    {
        // timeShown and showTime are both zero until Show is called, so nothing runs before then.
        if (timeShown < showTime)
        {
            // The outer bars take an eighth of the time each and the three middle bars two eighths
            // each. Example: showTime 8 s at 2 s gives t = 0.25, inside the second bar's span,
            // which is scaled to 1 − 0.125/0.25 = 0.5. At least five bars are needed.
            float t = timeShown / showTime;

            if (t <= (1.0f / 8.0f))
            {
                progressBars[0].Scale(1.0f - (t / (1.0f / 8.0f)));
            }
            else if (t <= (3.0f / 8.0f))
            {
                progressBars[1].Scale(1.0f - ((t - (1.0f / 8.0f)) / (2.0f / 8.0f)));
            }
            else if (t <= (5.0f / 8.0f))
            {
                progressBars[2].Scale(1.0f - ((t - (3.0f / 8.0f)) / (2.0f / 8.0f)));
            }
            else if (t <= (7.0f / 8.0f))
            {
                progressBars[3].Scale(1.0f - ((t - (5.0f / 8.0f)) / (2.0f / 8.0f)));
            }
            else if (t <= 1.0f)
            {
                progressBars[4].Scale(1.0f - ((t - (7.0f / 8.0f)) / (1.0f / 8.0f)));
            }

            timeShown += Time.deltaTime;

            if (timeShown >= showTime)
            {
                Hide();
            }
        }
    }

    public void Show(float t)
    {
        timeShown = 0.0f;
        showTime = t;

        foreach(Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = true;
        }

        foreach(ProgressBarInfo pbi in progressBars)
        {
            pbi.Scale(1.0f);
        }
    }

    public void Hide()
    {
        foreach(Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }
    }

    [System.Serializable]
    private partial class ProgressBarInfo
    {
        public UnityEngine.Vector3 defaultLocalScale;
        public GameObject gameObject;

        public void SetDefaultLocalScale()
        {
            defaultLocalScale = gameObject.transform.localScale;
        }

        public void Scale(float t)
        {
            Vector3 ls = defaultLocalScale;
            gameObject.transform.localScale = new Vector3(ls.x * t, ls.y, ls.z);
        }
    }
}
