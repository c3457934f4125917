// Stands in for Unbiased Time (a clock the player cannot cheat by changing the device time; global
// namespace). Here it is the machine's own clock.
using System;

public class UnbiasedTime
{
    private static UnbiasedTime instance;

    public static UnbiasedTime Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UnbiasedTime();
            }
            return instance;
        }
    }

    /// <summary>The current local date and time.</summary>
    public DateTime Now()
    {
        return DateTime.Now;
    }
}
