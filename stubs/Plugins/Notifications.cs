// Stands in for the Unity Mobile Notifications plug-in (Unity.Notifications.Android): a plain
// stand-in. Channels are kept; a notification sent on a registered channel prints
// "[notification] <title>: <text>" through the engine host; its status follows its fire time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Notifications.Android
{
    public enum Importance { None = 0, Low = 2, Default = 3, High = 4 }

    public enum NotificationStatus { Unavailable = -1, Unknown = 0, Scheduled = 1, Delivered = 2 }

    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Importance Importance { get; set; }
        public string Description { get; set; }
    }

    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string SmallIcon { get; set; }
        public string LargeIcon { get; set; }
        public bool ShowTimestamp { get; set; }
        public DateTime FireTime { get; set; }
    }

    public static class AndroidNotificationCenter
    {
        private static readonly Dictionary<string, AndroidNotificationChannel> channels = new Dictionary<string, AndroidNotificationChannel>();
        private static readonly Dictionary<int, DateTime> sent = new Dictionary<int, DateTime>();
        private static int nextId = 1;

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            channels[channel.Id] = channel;
        }

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            int id = nextId++;
            if (channelId == null || !channels.ContainsKey(channelId))
            {
                Debug.LogError("Notification channel not registered: " + channelId);
                return id;
            }
            sent[id] = notification.FireTime;
            EngineHost.Print("[notification] " + notification.Title + ": " + notification.Text);
            return id;
        }

        public static NotificationStatus CheckScheduledNotificationStatus(int id)
        {
            if (!sent.TryGetValue(id, out DateTime fireTime)) return NotificationStatus.Unknown;
            return DateTime.Now < fireTime ? NotificationStatus.Scheduled : NotificationStatus.Delivered;
        }

        public static void CancelAllNotifications()
        {
            sent.Clear();
        }
    }
}
