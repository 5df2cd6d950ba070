/*
 * Schedules four local reminders through the SimpleAndroidNotifications plugin when the app is
 * paused and cancels all of them when it resumes. Each reminder takes the title, text and day
 * offset at the same index of the three arrays.
 */
using Assets.SimpleAndroidNotifications;
using System;
using UnityEngine;

public class Notification : MonoBehaviour
{
    string[] title = new string[]{ 
        "Hi. How are you today? ", "Gorgeous. Where are you?", "Hey, It's been a long time" , "Hey, Come Back!"};
    string[] des = new string[] {
        "The cats miss you and we miss you, too",
        "The cats miss you and we miss you, too",
        "We miss the time we play together, hooman.",
        "We miss the time we play together, hooman." };
    /// <summary>
    /// Day offsets, turned into seconds as 24 * 60 * 60 * days, so the last one fires after
    /// 1,209,600 seconds.
    /// </summary>
    int[] time = new int[] {1, 3, 7, 14};
    void Awake()
    {
    }

    public void ScheduleCustom()
    {
        NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(1 * 24 * 60 * 60 * time[0]), title[0],
            des[0], Color.white, NotificationIcon.Message);
        NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(1 * 24 * 60 * 60 * time[1]), title[1],
            des[1], Color.white, NotificationIcon.Message);
        NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(1 * 24 * 60 * 60 * time[2]), title[2],
            des[2], Color.white, NotificationIcon.Message);
        NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(1 * 24 * 60 * 60 * time[3]), title[3],
            des[3], Color.white, NotificationIcon.Message);
    }

    private void RegisterNotification()
    {
        
    }
    private void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            ScheduleCustom();
        } else
        {
            // Resuming clears everything pending, so the next pause schedules all four again from
            // that moment.
            CancelAllNotification();
        }
    }
    void CancelAllNotification()
    {
        NotificationManager.CancelAll();
    }
}
