// Stands in for Simple Android Notifications: scheduled notifications are kept in a list and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Star }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title, Message, Ticker, LargeIcon;
        public bool Sound, Vibrate, Light;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
    }

    public static class NotificationManager
    {
        public static readonly List<NotificationParams> Sent = new List<NotificationParams>();

        /// <summary>
        /// Records and logs the notification. Unlike the real plugin, nothing is scheduled on the
        /// device.
        /// </summary>
        public static void SendCustom(NotificationParams p)
        {
            Sent.Add(p);
            string how = p.Sound && p.Vibrate ? "sound, vibrate" : p.Sound ? "sound" : p.Vibrate ? "vibrate" : "";
            Debug.Log("[notification] in " + p.Delay + ": " + p.Title + " (" + how + ")");
        }

        public static void CancelAll() => Sent.Clear();
    }
}
