/*
 * Creates one AndroidNotification on the first Instance call and returns that same object on every
 * later call.
 */
using UnityEngine;

public class NotificationSystem
{
    static INotification _Instance;

    public static INotification Instance()
    {
        if (_Instance == null)
        {
            _Instance = new AndroidNotification();
        }

        return _Instance;
    }
}
