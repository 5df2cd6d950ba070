/*
 * Holds the settings for one notification: its id, the delay before it shows, its title, message
 * and ticker text, a small icon with a tint color, a large icon name, and sound, vibration and
 * light switches that start out on.
 */
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    /// <summary>
    /// A container for notification values.
    /// </summary>
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
        public bool Sound = true;
        public bool Vibrate = true;
        public bool Light = true;
    }
}
