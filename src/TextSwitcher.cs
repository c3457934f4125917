/*
 * Every period seconds, appends the next string from texts to the label's first captured text,
 * cycling through the array.
 */
using UnityEngine;

public partial class TextSwitcher : MonoBehaviour
{
    private string originalString = string.Empty;
    public string[] texts;
    private int ind;
    private float nextSwitch;
    public UnityEngine.UI.Text text;
    public float period;

    void Update()
    {
        if (texts.Length == 0)
        {
            return;
        }

        if (Time.time > nextSwitch)
        {
            if (originalString.Equals(string.Empty))
            {
                originalString = text.text;
            }
            // ind starts at 0, so with three texts the suffixes run 1, 2, 0, 1.
            ind = (ind + 1) % texts.Length;
            text.text = originalString + texts[ind];
            nextSwitch = Time.time + period;
        }
    }
}
