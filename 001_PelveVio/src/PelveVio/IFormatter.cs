using UnityEngine;

namespace PelveVio
{
    /// <summary>
    /// Interface for log formatters.
    /// </summary>
    public interface IFormatter
    {
        /// <summary>
        /// Format message before print.
        /// Display and OnLog message are taken from this function.
        /// </summary>
        string FormatMessage(string tag, string message, LogType type);
    }
}
