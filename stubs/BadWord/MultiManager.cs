// Stands in for Crosstales BadWord filter (Crosstales.BadWord and its global ManagerMask). Here:
// ReplaceAll really masks, with asterisks, each whole word (case-insensitive) found in the small list
// shipped in Resources/BadWords.txt (one word a line, read once from the program's folder). That one list
// stands for every source the callers name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

[Flags]
public enum ManagerMask
{
    BadWord = 1
}

namespace Crosstales.BadWord
{
    public static class MultiManager
    {
        private static Regex pattern;
        private static bool loaded;

        public static string ReplaceAll(string text, ManagerMask mask, params string[] sources)
        {
            if (string.IsNullOrEmpty(text) || (mask & ManagerMask.BadWord) == 0)
            {
                return text;
            }
            Regex regex = Pattern();
            if (regex == null)
            {
                return text;
            }
            return regex.Replace(text, m => new string('*', m.Value.Length));
        }

        private static Regex Pattern()
        {
            if (!loaded)
            {
                loaded = true;
                string path = Path.Combine(AppContext.BaseDirectory, "Resources", "BadWords.txt");
                List<string> words = new List<string>();
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string word = line.Trim();
                        if (word.Length > 0)
                        {
                            words.Add(Regex.Escape(word));
                        }
                    }
                }
                if (words.Count == 0)
                {
                    UnityEngine.Debug.LogWarning("BadWord: no word list at " + path);
                }
                else
                {
                    pattern = new Regex(@"\b(?:" + string.Join("|", words) + @")\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                }
            }
            return pattern;
        }
    }
}
