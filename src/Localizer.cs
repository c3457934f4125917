using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks up the game's interface strings by id ("gr_###"). The table is the text asset
/// Resources/Localization: one entry a line, the id, a tab, then the text ("\n" in the text stands
/// for a line break). It is read once, on the first lookup. An id missing from the table comes back
/// as the id itself.
/// </summary>
public static class Localizer
{
    static Dictionary<string, string> table;

    static Dictionary<string, string> Table()
    {
        if (table == null)
        {
            table = new Dictionary<string, string>();

            TextAsset asset = Resources.Load<TextAsset>("Localization");
            if (asset == null || string.IsNullOrEmpty(asset.text))
            {
                Debug.LogWarning("Localizer: the strings table Resources/Localization was not found.");
                return table;
            }

            string[] lines = asset.text.Split('\n');
            foreach (string rawLine in lines)
            {
                string line = rawLine.TrimEnd('\r');
                int tab = line.IndexOf('\t');
                if (tab <= 0)
                {
                    continue;
                }

                string key = line.Substring(0, tab).Trim();
                string text = line.Substring(tab + 1).Replace("\\n", "\n");
                table[key] = text;
            }
        }

        return table;
    }

    /// <summary>
    /// The text for an id, in capitals when allCaps is set (the arguments keep their case), with
    /// the arguments put in its {0}, {1}... places.
    /// </summary>
    public static string String(string key, bool allCaps = false, params string[] args)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        string text;
        if (!Table().TryGetValue(key, out text))
        {
            text = key;
        }

        if (allCaps)
        {
            text = text.ToUpperInvariant();
        }

        if (args != null && args.Length > 0)
        {
            try
            {
                text = string.Format(text, args);
            }
            catch (FormatException)
            {
                Debug.LogWarningFormat("Localizer: the text of {0} does not take {1} argument(s).", key, args.Length);
            }
        }

        return text;
    }

    /// <summary>
    /// Translates a text that came from elsewhere (the server's news and alerts): a known id gives
    /// its text; any other text is already in the player's language and comes back unchanged.
    /// </summary>
    public static string Translate(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        string translated;
        if (Table().TryGetValue(text.Trim(), out translated))
        {
            return translated;
        }

        return text;
    }

    public static SystemLanguage CurrentSystemLanguage()
    {
        return Application.systemLanguage;
    }
}
