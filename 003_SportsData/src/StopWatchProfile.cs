using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
///  A simple profiler class, for providing a before log and an after log for any profiled segment of code.
///  To use, declare something like...
///  
///  using ( StopWatchProfile foo = new StopWatchProfile(log, "some id to identify the stopwatch") )
///  {
///      some function();
///  }
///  
///  The log will capture total execution time for the contained code segment, and clean up the stopwatch automatically when we hit the end of scope.
/// </summary>
public class StopWatchProfile : IDisposable
{
        private Stopwatch stopWatch;
        private string key;
        private Dictionary<string, object> logData;

        private const string profileKey = "StopWatchProfile";
        public StopWatchProfile(Dictionary<string, object> logData, string key)
        {
                this.key = key;
                this.logData = logData;
                // Every profile with the same log dictionary shares one timings map.
                if (!logData.ContainsKey(profileKey))
                {
                        logData[profileKey] = new Dictionary<string, long>();
                }
                stopWatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
                stopWatch.Stop();
                Console.WriteLine("TIMER: Execute {0}: {1}", key, stopWatch.ElapsedMilliseconds);

                ((Dictionary<string, long>)logData[profileKey])[key] = stopWatch.ElapsedMilliseconds;
        }
}
