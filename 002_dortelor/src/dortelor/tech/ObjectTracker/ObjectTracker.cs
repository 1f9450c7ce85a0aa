/*
 * Takes snapshots of every loaded Unity object's runtime memory size, grouped by type and by
 * hierarchy path, and reports them to the log, to a file per sample and as CSV rows. TakeSample
 * builds a Sample, whose constructor walks Resources.FindObjectsOfTypeAll once. It stores the
 * sample under a name, writes its per-object list to the cache folder and logs summaries. Compare
 * and CompareMostRecent then diff two stored samples that share a name. The static csv flag is
 * shared state: WriteToFile sets it so myFormat emits comma-joined fields while the console is
 * redirected to a file, then clears it.
 */
namespace dortelor.tech.ObjectTracker
{
	using UnityEngine;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using System.IO;
    using System.Diagnostics;
    using System.Linq;
    using Debug = global::Debug;

    public class ObjectTracker
    {
        #region static area
        /// <summary>
        /// Sample files go into an ObjectTracker folder under the temporary cache directory, which
        /// WriteToFile creates on first use.
        /// </summary>
        private static readonly string CachePath = Application.temporaryCachePath + "/ObjectTracker/";
        /// <summary>
        /// Capacity of each named sample list. At 1 or below, each TakeSample replaces the list, so
        /// Compare, which needs two samples, finds nothing to compare; set it above 1 before
        /// sampling to enable comparisons.
        /// </summary>
        public static int NumSamplesToStore = 1;
        private static ObjectTracker _instance;

        private ObjectTrackerLogger csvLogger;
        private Dictionary<string, List<Sample>> namedSample = new Dictionary<string, List<Sample>>();
        /// <summary>
        /// Per-name counter that keeps rising even when old samples are dropped, so file and sample
        /// names stay distinct across calls.
        /// </summary>
        private Dictionary<string, int> namedSampleCount = new Dictionary<string, int>();

        public ObjectTracker()
        {
            csvLogger = new ObjectTrackerLogger("memory", "memory.csv");
            // Writes the CSV header row once per instance; each TakeSample adds one row in this
            // column order, with sizes in KB.
            csvLogger.LogLine(myFormat("{0},{1},{2},{3},{4}", "Filename", "Mono Heap Size", "Mono Used Size", "Used Heap Size", "Total Object Memory"));
        }

        /// <summary>
        /// Lazily creates the shared instance; the first creation also turns on TrackObjectDetails,
        /// so later samples fill the per-object set and the by-name table unless it is switched off
        /// again.
        /// </summary>
        public static ObjectTracker instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                _instance = new ObjectTracker();
                ObjectTracker.TrackObjectDetails = true;
                return _instance;
            }
        }
        public static bool ShowMemoryStats { get; set; }
        public static bool TrackObjectDetails { get; set; }
        /// <summary>
        /// While true, myFormat ignores its format string and joins the arguments with commas; only
        /// WriteToFile sets it, around the redirected Print.
        /// </summary>
        static private bool csv = false;
        static private StringBuilder _sb = new StringBuilder();
        public static void ClearLog()
        {
            _sb.Length = 0;
        }
        /// <summary>
        /// Sends the message straight to Log rather than into the _sb buffer.
        /// </summary>
        public static void AppendLog(string message)
        {
            Log(message);
        }
        public static void FlushLog()
        {
            Debug.Log("OT: " + _sb.ToString());
        }
		public void LogCSV(string message)
		{
			Debug.Log ("CSV: " + message);
			csvLogger.LogLine (message);
		}

        public static void Log(string message)
        {
            Debug.Log("OT: "+message);
        }

        /// <summary>
        /// In CSV mode every argument is ToString-ed and comma-joined, including ones the format
        /// never references, so TrackedObject.ToString yields id,type,name,kb even though its
        /// format skips index 0.
        /// </summary>
        public static string myFormat(string format, params object[] args)
        {
            if (csv)
            {
                string[] stringArgs = new string[args.Length];
                int i = 0;
                Array.ForEach(args, delegate(object el) { stringArgs[i++] = el.ToString(); });
                return string.Join(",", stringArgs);
            }
            return string.Format(format, args);
        }

        /// <summary>
        /// Builds the path from the root down, e.g. Wheel under Car under World fills the list
        /// Wheel,/,Car,/,World, which is reversed and joined into World/Car/Wheel; objects that are
        /// neither GameObjects nor Components give just their own name.
        /// </summary>
        private static string GetObjectPathName(UnityEngine.Object o)
        {
            List<string> list = new List<string>();
            StringBuilder sb = new StringBuilder();
            sb.Append(o.name);
            list.Add(o.name);

            var go = o as GameObject;
            // Unity's bool conversion is false for a null or destroyed object, so a Component
            // falls through to its owning GameObject here.
            if (!go)
            {
               var c = o as Component;
               go = c != null ? c.gameObject : null;
            }
            if (go)
            {
                while (go.transform.parent != null)
                {
                    go = go.transform.parent.gameObject;
                    sb.Append("/").Append(go.name);
                    list.Add("/");
                    list.Add(go.name);
                }
            }

            // The list was filled leaf first, so reversing puts the root at the front.
            list.Reverse();
            string str = string.Join(string.Empty, list.ToArray());
            return str;
        }
        #endregion

        #region public
        /// <summary>
        /// One object's entry in a Sample; identity rests on the instance id alone, as GetHashCode
        /// returns id and Equals compares hash codes.
        /// </summary>
        public class TrackedObject
        {
            public int sizeInBytes;
            public string name;
            public int id;
            public string type;

            public override string ToString()
            {
                // Index 0 (id) is passed but not shown in normal mode; the size prints in KB, e.g.
                // 5120 bytes as 5 kb.
                return myFormat("{1,-32}{2,-32}{3,10:F0} kb", id, type, name, sizeInBytes / 1024f);
            }

            public override int GetHashCode()
            {
                return id;
            }

            public override bool Equals(object obj)
            {
                return obj.GetHashCode() == GetHashCode();
            }
        }

        /// <summary>
        /// Used by Sample's set: two entries match only when both instance id and type string
        /// agree, so an object listed twice is stored once.
        /// </summary>
        public class TrackedObjectEqualityComparer : IEqualityComparer<TrackedObject>
        {
            public int GetHashCode(TrackedObject obj)
            {
                return myhash(obj);
            }

            private int myhash(TrackedObject obj)
            {
                return obj.id;
            }

            public bool Equals(TrackedObject a, TrackedObject b)
            {
                return a.type == b.type && myhash(a) == myhash(b);
            }
        }

        /// <summary>
        /// Calls are compiled only where UNITY_EDITOR or UNITY_ANDROID is defined at the call site;
        /// elsewhere they vanish, argument evaluation included.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        [Conditional("UNITY_ANDROID")]
        public void TakeSample(string name, string description, int showTop = 10)
        {
            if (NumSamplesToStore > 1)
            {
                if (!namedSample.ContainsKey(name))
                {
                    namedSample[name] = new List<Sample>(NumSamplesToStore);
                    namedSampleCount[name] = 0;
                }
                // Trims from index 1, so a name's first sample stays as a baseline: with capacity
                // 3 and [s1,s2,s3], a new sample removes s2, giving [s1,s3,s4].
                while (namedSample[name].Count >= NumSamplesToStore)
                {
                    namedSample[name].RemoveAt(1);
                }
            }
            else
            {
                // With capacity 1 the list is recreated each time, dropping the previous sample,
                // while the counter survives so names keep increasing.
                namedSample[name] = new List<Sample>(NumSamplesToStore);
                if (!namedSampleCount.ContainsKey(name))
                {
                    namedSampleCount[name] = 0;
                }
            }
            
			var s = new Sample();
			namedSample[name].Add(s);
			int count = ++namedSampleCount[name];
            // The file name uses the per-name count, e.g. name level on its third sample writes
            // ObjectTracker_level3.csv.txt.
            s.WriteToFile("ObjectTracker_" + name + count + ".csv.txt");
			var sampleName = description +"_"+ name + count;
			Log ("TakeSample " + sampleName);
			// MemUsageByType counts every object whether or not details are tracked, so this total
			// covers all of them.
			var totalObjectMemory = s.MemUsageByType.Sum (o => o.Value.sizeInBytes);
			// Values follow the constructor's header order; Profiler figures and the total are
			// integer-divided into KB.
			LogCSV (myFormat ("{0},{1},{2},{3},{4}",sampleName,Profiler.GetMonoHeapSize () / 1024, Profiler.GetMonoUsedSize () / 1024,
					Profiler.usedHeapSize / 1024, totalObjectMemory / 1024));
			s.PrintStats (new List<int> { showTop });
        }

        [Conditional("UNITY_EDITOR")]
        [Conditional("UNITY_ANDROID")]
        public void CompareMostRecent(string name, string description, int showTop = 10)
        {
            Compare(name, description, -2, -1, showTop);
        }

        [Conditional("UNITY_EDITOR")]
        [Conditional("UNITY_ANDROID")]
        public void Compare(string name, string description, int ax = -2, int bx = -1, int showTop=10)
        {
            List<Sample> samples;
            namedSample.TryGetValue(name, out samples);
            if (samples != null && samples.Count >= 2)
            {
                if (ax < 0)
                    ax = samples.Count + ax;
                if (bx < 0)
                    bx = samples.Count + bx;

                if (samples[ax] == null && samples[bx] == null) return;
                var a = samples[ax];
                var b = samples[bx];
                ObjectTracker.Log(description + " Compare " + description + "_" + name + ax + bx);
                // The per-type table comes first, then the per-name table, which is empty unless
                // details were tracked.
                CompareMemUsage(a.MemUsageByType, b.MemUsageByType, showTop);
                CompareMemUsage(a.MemUsageByName, b.MemUsageByName, showTop);
            }
        }

        /// <summary>
        /// a is the earlier sample and _b the later; _b is copied so the merge below leaves the
        /// stored sample unchanged.
        /// </summary>
        private void CompareMemUsage(Dictionary<string, Sample.InstanceCountInfo> a, Dictionary<string, Sample.InstanceCountInfo> _b, int showTop)
        {
            var b = new Dictionary<string, Sample.InstanceCountInfo>(_b);
            // The copy becomes the union of keys; keys found only in a keep a's size, so entries
            // that vanished still rank in the sorted list.
            foreach (var e in a)
            {
                if (!b.ContainsKey(e.Key))
                {
                    b.Add(e.Key, e.Value);
                }
            }
            var sortedA = b.OrderByDescending(o => o.Value.sizeInBytes);
            IEnumerable<KeyValuePair<string, Sample.InstanceCountInfo>> showA;
            // A negative showTop lists every key; zero lists none.
            if (showTop >= 0)
            {
                showA = sortedA.Take(showTop);
            }
            else
            {
                showA = sortedA;
            }
            // sizeB is taken from the newer sample alone, so entries present only in a do not
            // count toward it.
            int sizeA = a.Sum(o => o.Value.sizeInBytes);
            int sizeB = _b.Sum(o => o.Value.sizeInBytes);
            int countA = a.Sum(o => o.Value.count);
            int countB = _b.Sum(o => o.Value.count);
            string format = "{0,-80}{1,6}{2,10:F0} kb{3,6}{4,10:F0} kb{5,10:F0} kb";
            Log(myFormat(format, "Total", countA, sizeA / 1024, countB, sizeB / 1024, (sizeB - sizeA) / 1024));
            Dictionary<string, float> diffs = new Dictionary<string, float>();
            foreach (var e in showA)
            {
                Sample.InstanceCountInfo sa;
                // A key missing from either side counts as zero instances and bytes, so an entry
                // new in b shows its full size as the change.
                if (!a.TryGetValue(e.Key, out sa))
                    sa= new Sample.InstanceCountInfo();
                
                Sample.InstanceCountInfo sb;
                if (!_b.TryGetValue(e.Key, out sb))
                    sb = new Sample.InstanceCountInfo();

                // Change in KB, e.g. 4096 bytes before and 10240 after gives 6.
                var change = (sb.sizeInBytes - sa.sizeInBytes) / 1024f;
                diffs.Add(
                    myFormat(format, e.Key,
                        sa.count, sa.sizeInBytes / 1024, sb.count, sb.sizeInBytes / 1024, change
                    ), change);
            }
            // Largest growth first, largest shrink last.
            var sortedDiffs = diffs.OrderByDescending(o => o.Value);
            foreach (var e in sortedDiffs)
            {
                // Only changes above 1 KB in either direction are logged; a 0.5 KB change is
                // dropped.
                if (Math.Abs(e.Value) > 1)
                {
                    Log(e.Key);
                }
            }
            Log("---------------------------------------------------------------------");
        }

        /// <summary>
        /// A single snapshot taken at construction: totals per type always, and per object plus per
        /// padded type-and-path key when TrackObjectDetails is on.
        /// </summary>
        private class Sample
        {
            /// <summary>
            /// Filled only while TrackObjectDetails is true; otherwise the per-object listing and
            /// file are empty.
            /// </summary>
            private HashSet<TrackedObject> objects
                = new HashSet<TrackedObject>(new TrackedObjectEqualityComparer());
            public Dictionary<string, InstanceCountInfo> MemUsageByType = new Dictionary<string, InstanceCountInfo>();
            public Dictionary<string, InstanceCountInfo> MemUsageByName = new Dictionary<string, InstanceCountInfo>();

            public class InstanceCountInfo
            {
                public int count;
                public int sizeInBytes;    
            }
            
            public Sample()
            {
                // Every loaded UnityEngine.Object, assets included, is measured once with the
                // Profiler's runtime size.
                System.Object[] objs = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));
                foreach (UnityEngine.Object o in objs)
                {
                    int sz = UnityEngine.Profiler.GetRuntimeMemorySize(o);
                    string typeS = o.GetType().ToString();
                    string objName = string.Empty;
                   
                    if (TrackObjectDetails)
                    {
                        objName = GetObjectPathName(o);
                        objects.Add(new TrackedObject()
                        {
                            id = o.GetInstanceID(),
                            type = typeS,
                            name = objName,
                            sizeInBytes = sz
                        });
                    }
                    if (!MemUsageByType.ContainsKey(typeS))
                    {
                        MemUsageByType[typeS] = new InstanceCountInfo();
                    }
                    var t = MemUsageByType[typeS];
                    t.count++;
                    t.sizeInBytes += sz;
                    if (TrackObjectDetails)
                    {
                        // Type and path are padded to 32 characters each, so objects of one type
                        // at one path share a single entry whose counts and sizes add up.
                        string key = myFormat("{0,-32}{1,-32}", typeS, objName);
                        if (!MemUsageByName.ContainsKey(key))
                        {
                    
                            MemUsageByName[key] = new InstanceCountInfo();
                        }
                        var o2 = MemUsageByName[key];
                        o2.count++;
                        o2.sizeInBytes += sz;
                    }
                }
            }

            public static void Print(HashSet<TrackedObject> toPrint)
            {
                int total = 0;
                int count = 0;
                // Sorted on the concatenation of type and name, descending, so entries of one type
                // group together.
                var sorted = toPrint.OrderByDescending(o => (o.type + o.name));
                foreach (var o in sorted)
                {
                    Console.WriteLine(o);
                    total += o.sizeInBytes;
                    count++;
                }
                Console.WriteLine(myFormat("\n\n{0} Objects.  {1,-10:F0} KB", count, total / 1024));
            }

            public static void PrintStats(HashSet<TrackedObject> toPrint, List<int> counts)
            {
                int total = toPrint.Sum(o => o.sizeInBytes);
                // Counts set entries, i.e. objects after de-duplication by id and type.
                int count = toPrint.Sum(o => 1);
                var sorted = toPrint.OrderByDescending(o => o.sizeInBytes);
                ClearLog();
                foreach (var c in counts)
                {
                    // Each entry in counts yields one block from the same size order, so counts 10
                    // and 50 both start with the same ten objects.
                    var elems = sorted.Take(c);
                    AppendLog("Top " + c + "_____________________________________________________");
                    foreach (var e in elems)
                    {
                        AppendLog(string.Empty + e);
                    }
                    AppendLog("__________________________________________________________");
                }
                
                AppendLog(myFormat("Total {0} Objects.  {1} KB", count, total / 1024));
                if (ShowMemoryStats)
                {
                    AppendLog("UnityEngine.Profiler.GetMonoHeapSize() " + UnityEngine.Profiler.GetMonoHeapSize()/1024);
                    AppendLog("UnityEngine.Profiler.GetMonoUsedSize() " + UnityEngine.Profiler.GetMonoUsedSize()/1024);
                    AppendLog("UnityEngine.usedHeapSize " + UnityEngine.Profiler.usedHeapSize/1024);
                    AppendLog("System.GC.GetTotalMemory() " + (System.GC.GetTotalMemory(false))/1024);
                }
                AppendLog("__________________________________________________________");
                FlushLog();
            }

            public void PrintStats(List<int> counts)
            {
                PrintStats(objects, counts);
                bool showTopTypes = true;
                if (showTopTypes)
                {
                    var sortedByType = MemUsageByType.OrderByDescending(o => o.Value.sizeInBytes);
                    // Lists the 15 largest types after the overall totals row.
                    var elems = sortedByType.Take(15);
                    int total = MemUsageByType.Sum(o => o.Value.sizeInBytes);
                    int totalCount=MemUsageByType.Sum(o=>o.Value.count);
                    string format = "{0,-80}{1,6}{2,10:F0} kb";
                    Log(myFormat(format,"Total",totalCount, total/1024));
                    foreach (var e in elems)
                    {
                        Log(myFormat(format,e.Key, e.Value.count, e.Value.sizeInBytes/1024));
                    }
                    Log("--------------------------------------------------------");
                }
            }

            [Conditional("UNITY_ANDROID")]
            [Conditional("UNITY_EDITOR")]
            public static void WriteToFile(string filename,HashSet<TrackedObject> toPrint)
            {
                // Every line Print writes while this is set comes out comma-joined; it is reset
                // once the console is restored.
                csv = true;
                if (!Directory.Exists(CachePath))
                {
                    Directory.CreateDirectory(CachePath);
                }
                // FileMode.Create overwrites any existing file of the same name.
                FileStream fs = new FileStream(CachePath+filename, FileMode.Create);

                // First, save the standard output.
                TextWriter tmp = Console.Out;

                StreamWriter sw = new StreamWriter(fs);
                // Console.WriteLine calls in Print now go to the file; closing sw below also
                // closes fs before the saved writer is put back.
                Console.SetOut(sw);

                Print(toPrint);

                sw.Close();
                Console.SetOut(tmp);
                csv = false;
            }

            [Conditional("UNITY_EDITOR")]
            [Conditional("UNITY_ANDROID")]
            public void WriteToFile(string filename)
            {
                WriteToFile(filename,objects);
            }
        }
        #endregion
    }
}
