// Stands in for Simple Android Notifications (Assets.SimpleAndroidNotifications). There is no Android
// notification service here: each notification scheduled is printed and kept in NotificationManager.Scheduled
// (the pending list, for tests); CancelAll empties that list.
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.SimpleAndroidNotifications.Enums;

namespace Assets.SimpleAndroidNotifications.Enums
{
    public enum NotificationIcon
    {
        Bell
    }
}

namespace Assets.SimpleAndroidNotifications
{
    /// <summary>One notification as it was scheduled.</summary>
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public DateTime FireTime;
        public string Title;
        public string Message;
        public Color SmallIconColor;
        public NotificationIcon SmallIcon;
    }

    public static class NotificationManager
    {
        /// <summary>The notifications scheduled and not cancelled.</summary>
        public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

        private static int nextId = 1;

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            NotificationParams p = new NotificationParams
            {
                Id = nextId++,
                Delay = delay,
                FireTime = DateTime.Now + delay,
                Title = title,
                Message = message,
                SmallIconColor = smallIconColor,
                SmallIcon = smallIcon
            };
            Scheduled.Add(p);
            Debug.Log(string.Format("Notification {0} scheduled in {1}: \"{2}\" - \"{3}\"", p.Id, delay, title, message));
            return p.Id;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            Debug.Log("Notifications: all scheduled notifications cancelled");
        }

        /// <summary>Clears the notifications already shown: none are shown here.</summary>
        public static void CancelAllDisplayed()
        {
        }
    }
}
