/*
 * Connects the SportsData analytics hooks to the tech-layer analytics API. Initialize subscribes
 * each forwarding method to its SportsData.Analytics hook and Terminate removes them, so the two
 * calls must be paired; calling Initialize twice runs each handler twice per hook call. The
 * forwarding methods pass their arguments on, with SendEvent converting its int to the event type
 * enum. SendEventWithDefaults first adds a standard set of user and session fields through
 * AddDefaultEventData, and RemoveEventDefaults strips those same keys from a payload.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using SportsData;
using dortelor.tech;

using IAnalytics = dortelor.tech.Analytics;

namespace dalnevex.soccer
{
    public static class Analytics
    {
        public static void Initialize()
        {
            SportsData.Analytics.sendEventWithDefaults += SendEventWithDefaults;
            SportsData.Analytics.addDefaultEventData += AddDefaultEventData;
            SportsData.Analytics.addEventLevel += AddEventLevel;
            SportsData.Analytics.addEventValue += AddEventValue;
            SportsData.Analytics.addEventDataInt += AddEventDataInt;
            SportsData.Analytics.addEventDataString += AddEventDataString;
            SportsData.Analytics.sendEvent += SendEvent;
            SportsData.Analytics.updateUserProperties += UpdateUserProperties;
            SportsData.Analytics.requestPushPermissions += RequestPushPermissions;
        }

        public static void Terminate()
        {
            SportsData.Analytics.sendEventWithDefaults -= SendEventWithDefaults;
            SportsData.Analytics.addDefaultEventData -= AddDefaultEventData;
            SportsData.Analytics.addEventLevel -= AddEventLevel;
            SportsData.Analytics.addEventValue -= AddEventValue;
            SportsData.Analytics.addEventDataInt -= AddEventDataInt;
            SportsData.Analytics.addEventDataString -= AddEventDataString;
            SportsData.Analytics.sendEvent -= SendEvent;
            SportsData.Analytics.updateUserProperties -= UpdateUserProperties;
            SportsData.Analytics.requestPushPermissions -= RequestPushPermissions;
        }

        /// <summary>
        /// Sends with level 0 and the CustomEvent type. The default fields are added just before
        /// the send.
        /// </summary>
        public static void SendEventWithDefaults(string name, int value = 0)
        {
            AddDefaultEventData();
            IAnalytics.SendEvent(name, 0, value, IAnalytics.AnalyticEventType.CustomEvent);
        }

        /// <summary>
        /// Adds the full set of user fields only when GameStateManager is initialized and the home
        /// team proxy has a user; otherwise only the two time fields are added.
        /// </summary>
        public static void AddDefaultEventData()
        {
            var gameStateManager = Manager<GameStateManager>.Instance;
            // SessionTimeTicks divided by 1000 with integer division; for example, 65999 becomes
            // 65.
            var sessionTime = MainBootstrap.SessionTimeTicks / 1000;
            // Uses the current culture's default date and time format.
            string gmtTime = DateTime.UtcNow.ToString();
            SportsData.GameStateProxy gameStateProxy = gameStateManager.GetGameStateProxy(SportsData.TeamType.HOME);

            if (Manager<GameStateManager>.Initialized && gameStateProxy != null && gameStateProxy.user != null)
            {
                var user = gameStateProxy.user;
                IAnalytics.AddEventDataString("CurrentUTCTime", gmtTime);
                IAnalytics.AddEventDataString("TeamID", user.teamid);
                IAnalytics.AddEventDataString("UserID", user._id);
                IAnalytics.AddEventDataInt("SessionTime", sessionTime);
                IAnalytics.AddEventDataInt("SessionNumber", user.sessionNumber);
                IAnalytics.AddEventDataInt("PremiumBalance", user.currency.balance[CurrencyType.PREMIUM]);
                IAnalytics.AddEventDataInt("StandardBalance", user.currency.balance[CurrencyType.STANDARD]);
                IAnalytics.AddEventDataInt("GamesStarted", user.gamesStarted);
            }
            else
            {
                IAnalytics.AddEventDataString("CurrentUTCTime", gmtTime);
                IAnalytics.AddEventDataInt("SessionTime", sessionTime);
            }
        }

        /// <summary>
        /// Will remove all the values that are added automatically inside AddDefaultEventData.
        /// </summary>
        /// <param name="payload">The payload which will have rest of the values removed.</param>
        public static void RemoveEventDefaults<T>(IDictionary<string,T> payload)
        {
            // This key list must match every key AddDefaultEventData can add, so any new default
            // field must also be removed here.
            payload.Remove("CurrentUTCTime");
            payload.Remove("TeamID");
            payload.Remove("UserID");
            payload.Remove("SessionTime");
            payload.Remove("SessionNumber");
            payload.Remove("PremiumBalance");
            payload.Remove("StandardBalance");
            payload.Remove("GamesStarted");
        }

        public static void AddEventValue(int value)
        {
            IAnalytics.AddEventValue(value);
        }

        public static void AddEventLevel(byte level)
        {
            IAnalytics.AddEventLevel(level);
        }

        public static void AddEventDataInt(string key, int value)
        {
            IAnalytics.AddEventDataInt(key, value);
        }

        public static void AddEventDataString(string key, string value)
        {
            IAnalytics.AddEventDataString(key, value);
        }

        public static void SendEvent(string name, byte level = 0, int value = 0, int eventType = 0)
        {
            // The int is cast without a range check, so a value with no matching AnalyticEventType
            // member is passed on as that raw number.
            IAnalytics.AnalyticEventType type = (IAnalytics.AnalyticEventType)eventType;
            IAnalytics.SendEvent(name, level, value, type);
        }

        public static void UpdateUserProperties(Dictionary<string,string> attributes)
        {
            IAnalytics.UpdateUserProperties(attributes);
        }

        public static void RequestPushPermissions()
        {
            IAnalytics.RequestPushPermissions();
        }
    }
}
