/*
 * Shows a localized label and the stored share count out of 5, e.g. three shares reads "label
 * 3/5"; refreshed on enable and by UpdateText calls.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SharesCount : MonoBehaviour
{
    private Text _text;
    private Text text
    {
        get
        {
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            return _text;
        }
    }

	void OnEnable()
    {
        UpdateText();
    }

    public void UpdateText()
    {
        text.text = string.Format("{0} {1}/5", Localizer.String("gr_391", true), PlayerPrefs.GetInt("numShares", 0));
    }
}
