using System;
using System.Collections.Generic;

namespace SportsData
{
    /// <summary>
    /// Analytics hub of the game rules. Event data is added first (AddEventData*), then the event
    /// is sent; each call is passed to the handlers the game's analytics backend subscribes. With
    /// no handler subscribed (server side, tests) the calls do nothing.
    /// </summary>
    public static class Analytics
    {
        /// <summary>
        /// Kind of a typed event; handlers receive it as its int value.
        /// </summary>
        public enum AnalyticEventType
        {
            CustomEvent = 0,
            PurchaseEvent,
            IAPEvent,
        }

        public static event Action<string, int> sendEventWithDefaults;
        public static event Action addDefaultEventData;
        public static event Action<byte> addEventLevel;
        public static event Action<int> addEventValue;
        public static event Action<string, int> addEventDataInt;
        public static event Action<string, string> addEventDataString;
        public static event Action<string, byte, int, int> sendEvent;
        public static event Action<Dictionary<string, string>> updateUserProperties;
        public static event Action requestPushPermissions;

        /// <summary>
        /// Sends the event with the data added so far plus the default user and session data.
        /// </summary>
        public static void SendEventWithDefaults(string name, int value = 0)
        {
            var handler = sendEventWithDefaults;
            if (handler != null)
            {
                handler(name, value);
            }
        }

        public static void AddEventDataInt(string key, int value)
        {
            var handler = addEventDataInt;
            if (handler != null)
            {
                handler(key, value);
            }
        }

        public static void AddEventDataString(string key, string value)
        {
            var handler = addEventDataString;
            if (handler != null)
            {
                handler(key, value);
            }
        }

        public static void SendEvent(string name, byte level, int value, AnalyticEventType eventType)
        {
            var handler = sendEvent;
            if (handler != null)
            {
                handler(name, level, value, (int)eventType);
            }
        }

        public static void UpdateUserProperties(Dictionary<string, string> attributes)
        {
            var handler = updateUserProperties;
            if (handler != null)
            {
                handler(attributes);
            }
        }
    }
}
