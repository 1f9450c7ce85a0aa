// Plain stand-in of the Android local notifications plugin: notifications are kept in a list of
// scheduled ones (and cancelled ones move to a second list); nothing is shown on a device.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidLocalNotification
{
    /// <summary>A notification as the game scheduled it.</summary>
    public class Notification
    {
        public int Id;
        public DateTime FireTime;
        public string Title;
        public string Message;
        public Color32 BgColor;
        public bool Sound;
        public bool Vibrate;
        public bool Lights;
        public string BigIcon;
    }

    private static readonly Dictionary<int, Notification> s_Scheduled = new Dictionary<int, Notification>();
    private static readonly List<Notification> s_Cancelled = new List<Notification>();

    /// <summary>Notifications waiting to be shown, by id.</summary>
    public static IReadOnlyDictionary<int, Notification> Scheduled { get { return s_Scheduled; } }

    /// <summary>Notifications cancelled before they were shown, oldest first.</summary>
    public static IReadOnlyList<Notification> Cancelled { get { return s_Cancelled; } }

    /// <summary>
    /// Schedules a notification delaySeconds from now; a new one with the same id replaces the old.
    /// </summary>
    public static void SendNotification(int id, long delaySeconds, string title, string message, Color32 bgColor,
        bool sound, bool vibrate, bool lights, string bigIcon)
    {
        s_Scheduled[id] = new Notification
        {
            Id = id,
            FireTime = DateTime.Now.AddSeconds(delaySeconds),
            Title = title,
            Message = message,
            BgColor = bgColor,
            Sound = sound,
            Vibrate = vibrate,
            Lights = lights,
            BigIcon = bigIcon,
        };
    }

    public static void CancelNotification(int id)
    {
        Notification notification;
        if (s_Scheduled.TryGetValue(id, out notification))
        {
            s_Scheduled.Remove(id);
            s_Cancelled.Add(notification);
        }
    }

    /// <summary>Whether the user lets the app show notifications: on, as a new install has it.</summary>
    public static bool SystemNotificationEnabled()
    {
        return true;
    }
}
