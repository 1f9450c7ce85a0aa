/*
 * Handles plain logs on debug device builds by stack-trace setting: when stack traces are wanted
 * they go to Unity's log with their context. Warnings and errors always go to Unity's log whatever
 * the flag says.
 */
using System;
using UnityEngine;

namespace PelveVio
{
    /// <summary>
    /// Normal logger for device debug mode.
    /// </summary>
    internal class DeviceDebugLogger : IBaseLogger
    {
        public void Debug(string message, UnityEngine.Object context, Action<string> OnStacklessLog, bool showStackTrace)
        {
            if (showStackTrace)
            {
                UnityEngine.Debug.Log(message, context);
            }
            else
            {
                // Without stack traces the text goes to standard output instead of Unity's log,
                // and is also handed to the stackless callback from Debug.PrintLog, unless that
                // callback is null.
                Console.WriteLine(message);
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
