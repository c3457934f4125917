using UnityEngine;

/// <summary>
/// The on-screen debug log of the match and network code; each line goes to the log, once while it stays the same
/// (the match refreshes its player counts every frame).
/// </summary>
public static class DebugCanvas
{
    private static string lastLine;

    public static void LogFormat(string format, params object[] args)
    {
        string line = string.Format(format, args);
        if (line != lastLine)
        {
            lastLine = line;
            Debug.Log(line);
        }
    }
}
