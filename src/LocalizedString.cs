/*
 * At start, replaces the attached label's text with the localized string for id. A legacy Text is
 * used if present, otherwise a TextMeshPro label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class LocalizedString : MonoBehaviour
{
	public string id;
	public bool allCaps;

	// Use this for initialization
	void Start ()
	{
		Text legacyLabel = GetComponent<Text> ();

		if (legacyLabel != null)
		{
			string localizedText = Localizer.String (id, allCaps);

			// An empty lookup keeps the label's existing text.
			if (!string.IsNullOrEmpty(localizedText))
				legacyLabel.text = localizedText;
		}
		else
		{
			TMP_Text meshProLabel = GetComponent<TMP_Text> ();

			if (meshProLabel != null)
			{
				string localizedText = Localizer.String (id, allCaps);

				if (!string.IsNullOrEmpty(localizedText))
					meshProLabel.text = localizedText;
			}
		}

	}
}
