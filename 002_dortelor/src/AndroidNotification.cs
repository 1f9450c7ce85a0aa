/*
 * Schedules and cancels Android local notifications, recording each id it sends so StopAll can
 * cancel them together. Send turns the target time into a delay in seconds, and Stop forgets one
 * id and cancels it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidNotification : INotification
{
    private List<int> Ids;

    public AndroidNotification()
    {
        this.Ids = new List<int>();
    }

    public void Send(int id, DateTime notifyDateTime, string title, string body)
    {
        if (!this.Ids.Contains(id))
        {
            this.Ids.Add(id);
        }

        // The delay is measured from local now. For example, a target 90.6 seconds ahead becomes
        // 91 after Convert.ToInt64 rounds it.
        TimeSpan delay = notifyDateTime - DateTime.Now;
        AndroidLocalNotification.SendNotification(id, Convert.ToInt64(delay.TotalSeconds), title, body, new Color32(0xff, 0x44, 0x44, 0xFF), true, true, true, "app_icon");
    }

    public void SendRepeating()
    {
        throw new NotSupportedException();
    }

    public void Stop(int id)
    {
        if (this.Ids.Contains(id))
        {
            this.Ids.Remove(id);
        }
        
        AndroidLocalNotification.CancelNotification(id);
    }
    
    public void StopAll()
    {   
        foreach (var id in this.Ids)
        {
            AndroidLocalNotification.CancelNotification(id);
        }    
    }

    public bool SystemNotificationsEnabled()
    {
        return AndroidLocalNotification.SystemNotificationEnabled();
    }
}
