/*
 * Implements INotification with empty methods, so sending and stopping do nothing, and
 * notifications always report as enabled.
 */
using System;
using UnityEngine;

public class EditorNotification : INotification
{
    public EditorNotification()
    {
    }

    public void Send(int id, DateTime dateTime, string title, string body)
    {
    }

    public void SendRepeating()
    {
    }

    public void Stop(int id)
    {
    }
    
    public void StopAll()
    {
    }

    public bool SystemNotificationsEnabled()
    {
        return true;
    }
}
