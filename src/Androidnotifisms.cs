/*
 * Posts an immediate local Android notification telling the user they are offline.
 * NotificationShowonScreen registers a high-importance channel and builds the notification with
 * two drawable icon names. It sends the notification on that channel, and if the returned id still
 * reports Scheduled, it clears every notification and sends it again.
 */
using UnityEngine;
using Unity.Notifications.Android;
using UnityEngine.Android;
using System;

public class Androidnotifisms : MonoBehaviour
{
    public static Androidnotifisms notify;
    // Start is called before the first frame update
    void Start()
    {

    }
    public void NotificationShowonScreen()
    {
        AndroidNotificationChannel androidNotificationChannel = new AndroidNotificationChannel
        {
           Id= "ralravia_Score",
            Name="User_Channel",
            Importance=Importance.High,
            Description="Score Updated on Admin Pannel"
        };
        // Registration runs on each call, and the channel id passed here must match the one given
        // to SendNotification below.
        AndroidNotificationCenter.RegisterNotificationChannel(androidNotificationChannel);
        AndroidNotification androidNotification = new AndroidNotification();
        androidNotification.Title = "you'r Offline!";
        androidNotification.Text = " Please Come in Network to Update Score";
        androidNotification.SmallIcon = "icon_1";
        androidNotification.LargeIcon = "icon_2";
        androidNotification.ShowTimestamp = true;
        // Adding zero seconds sets the fire time to the current moment, so the notification is due
        // at once.
        androidNotification.FireTime = System.DateTime.Now.AddSeconds(0);
        var notificationId = AndroidNotificationCenter.SendNotification(androidNotification, "ralravia_Score");
        if (AndroidNotificationCenter.CheckScheduledNotificationStatus(notificationId) == NotificationStatus.Scheduled)
        {
            AndroidNotificationCenter.CancelAllNotifications();
            AndroidNotificationCenter.SendNotification(androidNotification, "ralravia_Score");
        }
    }
}
