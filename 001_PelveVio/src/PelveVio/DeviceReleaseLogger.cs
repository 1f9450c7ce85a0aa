/*
 * Release device logger: every message, whatever its level, goes to Unity's log with its context.
 */
using System;
using UnityEngine;

namespace PelveVio
{
    /// <summary>
    /// Device logger for release mode.
    /// </summary>
    internal class DeviceReleaseLogger : IBaseLogger
    {
        public void Debug(string message, UnityEngine.Object context, Action<string> OnStacklessLog, bool showStackTrace)
        {
            UnityEngine.Debug.Log(message, context);

            // Unlike the debug device logger, the Unity call above has already run in both cases;
            // with stack traces off, the callback just gets an extra copy, and a null callback is
            // skipped.
            if (!showStackTrace)
            {
                if (OnStacklessLog != null)
                {
                    OnStacklessLog(message);
                }
            }
        }

        public void Warning(string message, UnityEngine.Object context, Action<string> OnStacklessLog, bool showStackTrace)
        {
            UnityEngine.Debug.LogWarning(message, context);
        }

        public void Error(string message, UnityEngine.Object context, Action<string> OnStacklessLog, bool showStackTrace)
        {
            UnityEngine.Debug.LogError(message, context);
        }
    }
}
