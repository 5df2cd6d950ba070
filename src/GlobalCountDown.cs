/*
 * Keeps one process-wide countdown in static fields: StartCountDown records the UTC start and
 * duration, and TimeLeft recomputes the remainder on each read. currentTimeMillis returns
 * Unix-epoch milliseconds.
 */
using System;

public static class GlobalCountDown
{
    public static DateTime TimeStarted;
    public static TimeSpan TotalTime;
    private static DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);


    public static void StartCountDown(TimeSpan totalTime)
    {
        TimeStarted = DateTime.UtcNow;
        TotalTime = totalTime;
    }

    public static TimeSpan TimeLeft
    {
        get {
            TimeSpan timeLeftRaw = TotalTime - (DateTime.UtcNow - TimeStarted);
            // With TotalTime at 10 minutes and 12 minutes elapsed, the raw value is -2 minutes, so
            // zero is returned.
            if (timeLeftRaw.TotalSeconds <= 0)
            {
                return TimeSpan.Zero;
            }
            else
            {
                return timeLeftRaw; 
            }
        }
       
    }

    public static long currentTimeMillis()
    {
        return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
    }
}
