using UnityEngine;

/// <summary>
/// The on-screen debug log of the match and network code; every line goes to the log.
/// </summary>
public static class DebugCanvas
{
    public static void LogFormat(string format, params object[] args)
    {
        Debug.LogFormat(format, args);
    }
}
