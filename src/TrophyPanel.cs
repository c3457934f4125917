using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player's trophy count. A change won in a match is buffered by the results menu; the
/// next time the panel is shown it counts from the old total to the new one, then the buffer is
/// cleared.
/// </summary>
public class TrophyPanel : MonoBehaviour
{
    public Text trophyCountText;
    public float countDuration = 1f;

    private static int bufferedChange;

    private float countStartTime;
    private int countFrom;
    private int countTo;
    private bool counting;

    public static void BufferTrophyChange(int change)
    {
        bufferedChange += change;
    }

    void OnEnable()
    {
        countTo = TrophyRoadManager.trophies;
        countFrom = Mathf.Max(0, countTo - bufferedChange);
        bufferedChange = 0;
        countStartTime = Time.time;
        counting = countFrom != countTo;
        ShowCount(countFrom);
        if (!counting)
        {
            ShowCount(countTo);
        }
    }

    void Update()
    {
        if (!counting)
        {
            return;
        }

        float t = (countDuration > 0f) ? (Time.time - countStartTime) / countDuration : 1f;
        if (t >= 1f)
        {
            counting = false;
            ShowCount(countTo);
            return;
        }

        ShowCount(Mathf.RoundToInt(Mathf.Lerp(countFrom, countTo, t)));
    }

    private void ShowCount(int count)
    {
        if (trophyCountText != null)
        {
            trophyCountText.text = count.ToString();
        }
    }
}
