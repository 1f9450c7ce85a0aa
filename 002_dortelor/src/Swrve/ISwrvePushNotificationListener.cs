/*
 * Listener interface with two callbacks, and each one gets the notification as a dictionary of
 * objects keyed by string.
 */
using System.Collections.Generic;

namespace Swrve
{
    public interface ISwrvePushNotificationListener
    {
        void OnNotificationReceived(Dictionary<string, object> notificationJson);
        void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
    }
}
