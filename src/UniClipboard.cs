/*
 * Static clipboard wrapper that creates one AndroidBoard on first use and forwards text reads and
 * writes to it.
 */
using UnityEngine;

public class UniClipboard
{
    static IBoard _board;

    static IBoard board
    {
        get
        {
            if(_board == null)
            {
                _board = 
                new AndroidBoard();
            }
            return _board;
        }
    }

    public static void SetText(string str)
    {
        Util.Log("SetText");
        board.SetText(str);
    }

    public static string GetText()
    {
        return board.GetText();
    }
}
