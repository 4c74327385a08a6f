// Stand-in for VoxelBusters NativePlugins (notifications only): keeps the scheduled local notifications in a list; shows nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType { None = 0, Alert = 4 }

    public enum eNotificationRepeatInterval { NONE, DAY }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public IDictionary UserInfo { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
        }
    }

    public class NotificationService
    {
        public NotificationType RegisteredTypes { get; private set; }
        public List<CrossPlatformNotification> ScheduledNotifications { get; } = new List<CrossPlatformNotification>();

        /// <summary>
        /// This stub only records the types; the plugin also asks the device for permission to show
        /// notifications.
        /// </summary>
        public void RegisterNotificationTypes(NotificationType types) => RegisteredTypes = types;

        public void CancelAllLocalNotification() => ScheduledNotifications.Clear();

        // Returns the notification's id.
        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            ScheduledNotifications.Add(notification);
            return (ScheduledNotifications.Count - 1).ToString();
        }
    }

    public static class NPBinding
    {
        static NPBinding()
        {
            EngineLoop.Resetting += () => NotificationService = new NotificationService();
        }

        public static NotificationService NotificationService { get; private set; } = new NotificationService();
    }
}
