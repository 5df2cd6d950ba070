// Stand-in for the Simple Android Notifications plug-in (Assets.SimpleAndroidNotifications): notifications are
// kept as scheduled (NotificationParams, the game's own class) and logged; nothing reaches a phone.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Message }

    public static class NotificationManager
    {
        public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();
        static int nextId;

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
        {
            NotificationParams p = new NotificationParams
            {
                Id = ++nextId, Delay = delay, Title = title, Message = message, Ticker = message,
                SmallIcon = smallIcon, SmallIconColor = smallIconColor, LargeIcon = "app_icon"
            };
            Scheduled.Add(p);
            UnityEngine.Debug.Log("Notification scheduled in " + delay.TotalDays + " days: " + title + " / " + message);
            return p.Id;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            UnityEngine.Debug.Log("Notifications cancelled");
        }
    }
}
