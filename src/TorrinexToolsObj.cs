/*
 * Snapshots the current text of a list of UI objects so the unlocalized strings stay available
 * after the labels change. Each object becomes one entry holding the object and its text. The text
 * comes from a legacy UI Text if present, else from a TextMeshPro text. Each call replaces the
 * whole array.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
public partial class TorrinexToolsObj : MonoBehaviour
{
    private TorrinexToolsObj.UnlocalizedTextEntry[] unlocalizedTexts;

    /// <summary>
     /// Stashes the unlocalized string in our UI label. That way we can access it for Localizer.UpdateAllLabels()
     /// </summary>
    public void SetUnlocalizedTexts(List<GameObject> texts)
    {
        List<UnlocalizedTextEntry> tempList = new List<UnlocalizedTextEntry>();

        foreach(GameObject textGO in texts)
        {
            UnlocalizedTextEntry entry = new UnlocalizedTextEntry(textGO);

            Text uiText = textGO.GetComponent<Text>();
            TMP_Text tmpText = textGO.GetComponent<TMP_Text>();

            // An object with neither component still gets an entry, keeping the empty string set
            // by the constructor.
            if (uiText != null)
            {
                entry.textValue = uiText.text;
            }
            else if (tmpText != null)
            {
                entry.textValue = tmpText.text;
            }
            tempList.Add(entry);
        }

        unlocalizedTexts = tempList.ToArray();
    }

    [Serializable]
    public partial class UnlocalizedTextEntry
    {
        public string textValue;
        public GameObject gameObject;
        /// <summary>
        /// The constructor leaves this at Vector3.zero.
        /// </summary>
        public Vector3 defaultLocalScale;

        public UnlocalizedTextEntry(GameObject go)
        {
            gameObject = go;
            textValue = string.Empty;
        }
    }
}
