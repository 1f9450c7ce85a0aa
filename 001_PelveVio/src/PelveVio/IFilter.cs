using UnityEngine;

namespace PelveVio
{
    /// <summary>
    /// Interface for type filtering.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// Tells the log to print or not the requested message.
        /// </summary>
        bool CanDisplayMessage(string tag, LogType type, string message);
    }
}
