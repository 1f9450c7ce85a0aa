using System.Text;
using UnityEngine;

namespace PelveVio
{
    /// <summary>
    /// Formats the basic message by inserting the tag and the type.
    /// </summary>
    public class BasicFormatter : IFormatter
    {
        /// <summary>
        /// Example: tag "Net", message "hi" and type Warning give "[Warning]-[Net]: hi".
        /// </summary>
        public string FormatMessage(string tag, string message, LogType type)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("[");
            builder.Append(type.ToString());
            builder.Append("]-[");
            // A null tag or message appends nothing and does not throw.
            builder.Append(tag);
            builder.Append("]: ");
            builder.Append(message);

            return builder.ToString();
        }
    }
}
