using UnityEngine;

namespace PelveVio
{
    /// <summary>
    /// A very simple filter which always shows the log.
    /// </summary>
    public class BasicFilter : IFilter
    {
        /// <summary>
        /// Accepts every tag, type and message.
        /// </summary>
        public bool CanDisplayMessage(string tag, LogType type, string message)
        {
            return true;
        }
    }
}
