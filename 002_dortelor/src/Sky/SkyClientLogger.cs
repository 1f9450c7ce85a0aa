using System;
using System.Diagnostics;
using System.IO;
using dortelor.tech;

namespace Sky
{
    public class SkyClientLogger
        : IDebugLogger
    {
        #region Functions
        /// <summary>
        /// Initializes a new instance of the <see cref="SkyClientLogger"/> class.
        /// </summary>
        public SkyClientLogger()
        {
            logpath = UnityEngine.Application.temporaryCachePath + "/SkyApi/log/";
            logfile = logpath + "requests.txt";
            logfileVerbose = logpath + "session.verbose.log";

            Debug.Log("Created SkyClient");

            {
                if (!Directory.Exists(logpath))
                {
                    Directory.CreateDirectory(logpath);
                }

                File.WriteAllText(logfile, string.Empty);
                File.WriteAllText(logfileVerbose, string.Empty);
            }
        }

        /// <summary>
        /// Logs a request to the debug file, time sent and URL.
        /// </summary>
        /// <param name="url">URL being sent.</param>
        [Conditional("DEBUG_LOGGER_ACTIVE")]
        public void LogRequestSend(string url)
        {
            // Writes run off the main thread, so lines from concurrent requests may land out of
            // order.
            Loom.RunAsync(() =>
            {
                File.AppendAllText(logfile, string.Format("{0}\t{1}\n", DateTime.Now.ToString(), url));
            });
        }

        public void LogRequestComplete(SkyRequestTracker request)
        {
        }

        /// <summary>
        /// Returns the verbose log path, although this class never writes to that file.
        /// </summary>
        public string GetDebugLogFilename()
        {
            return logfileVerbose;
        }

        public string GetDebugLogContents()
        {
            var session = string.Empty;

            return session;
        }
        #endregion

        #region Attributes
        /// <summary>
        /// Used for keeping track of the debug file location.
        /// </summary>
        string logpath;
        string logfile;
        string logfileVerbose;
        private bool _firstLog = true;
        #endregion
    }
}
