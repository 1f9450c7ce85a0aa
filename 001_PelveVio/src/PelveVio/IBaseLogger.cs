using System;
using UnityEngine;

namespace PelveVio
{
    /// <summary>
    /// Logger interface to implement in case the required functionality is not offered by Unity.
    /// </summary>
    internal interface IBaseLogger
    {
        /// <summary>
        /// Each level receives the already formatted message, the stackless callback and the stack
        /// trace flag; each implementation may ignore them.
        /// </summary>
        void Debug(string message, UnityEngine.Object context, Action<string> OnStacklessLog, bool showStackTrace);
        void Warning(string message, UnityEngine.Object context, Action<string> OnStacklessLog, bool showStackTrace);
        void Error(string message, UnityEngine.Object context, Action<string> OnStacklessLog, bool showStackTrace);
    }
}
