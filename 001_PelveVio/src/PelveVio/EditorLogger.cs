/*
 * Editor logger that passes each level straight to the matching Unity console call with its
 * context object; the stackless callback and the stack-trace flag it receives are ignored by all
 * three methods.
 */
using System;

namespace PelveVio
{
    /// <summary>
    /// Message logger used for Editor.
    /// </summary>
    internal class EditorLogger : IBaseLogger
    {
        public void Debug(string message, UnityEngine.Object context, Action<string> OnStacklessLog, bool showStackTrace)
        {
            UnityEngine.Debug.Log(message, context);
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
