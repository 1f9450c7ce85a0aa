// The tracker's sampling calls are kept only in editor and Android builds.
#define UNITY_EDITOR
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using dortelor.tech.ObjectMemoryDump;
using dortelor.tech.ObjectTracker;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class TechTrackerTests : TechScene
    {
        /// <summary>
        /// Two samples taken around the creation of a texture are compared, the memory CSV and the
        /// per-sample file are checked, a memory dump is read back, and after the texture is
        /// destroyed a third sample is compared with the second.
        /// </summary>
        [Fact]
        public void ObjectTrackerSamplesComparesAndWritesItsFiles()
        {
            var logs = new System.Collections.Generic.List<string>();
            // Only the condition text is kept; the stack trace and log type are dropped.
            Application.LogCallback keep = (c, s, t) => logs.Add(c);
            Application.logMessageReceived += keep;
            ObjectTracker.NumSamplesToStore = 3;
            ObjectTracker.instance.TakeSample("boot", "start");
            // Made between the two samples, so only the end sample holds it; 64 × 64 pixels at 4
            // bytes each (the RGBA32 default) is 16384 bytes, the 16 kb the checks below expect.
            var big = new Texture2D(64, 64) { name = "big" };
            ObjectTracker.instance.TakeSample("boot", "end");
            ObjectTracker.instance.Compare("boot", "match", showTop: -1);
            Application.logMessageReceived -= keep;

            int compared = logs.FindIndex(l => l.Contains("match Compare match_boot01"));
            Assert.True(compared >= 0);
            // Searching only from the compare header on keeps a matching line from an earlier log
            // from passing the check.
            Assert.Contains(logs.Skip(compared), l => l.Contains("UnityEngine.Texture2D           big ") && l.EndsWith("16 kb"));
            string dir = Path.Combine(Application.temporaryCachePath, "ObjectTracker", "memory");
            // The newest matching file by write time is read, since the pattern can match more
            // than one file.
            string csv = Directory.GetFiles(dir, "*memory.csv").OrderBy(File.GetLastWriteTimeUtc).Last();
            // Waits up to 100 polls of 20 ms for the end row; the loop gives up silently, leaving
            // the check below to decide.
            for (int i = 0; i < 100 && !ReadShared(csv).Contains("end_boot2"); i++) Thread.Sleep(20);
            Assert.Contains("start_boot1,", ReadShared(csv));
            // Each sample is written out whole, one object a line.
            string sample = File.ReadAllText(Path.Combine(Application.temporaryCachePath, "ObjectTracker", "ObjectTracker_boot2.csv.txt"));
            Assert.Contains("UnityEngine.Texture2D,big,16", sample);

            MemoryDumpResults dump = MemoryDump.DumpMemory("Level");
            Assert.Equal("Level1", dump.Name);
            string json = File.ReadAllText(Path.Combine(Application.persistentDataPath, "MemoryDump", "MemoryDump_Level_1.json"));
            Assert.Contains("\"type\":\"UnityEngine.Texture2D", json);
            Assert.Contains("\"size\":     16.00", json);
            Assert.Contains(JsonDocument.Parse(json).RootElement.EnumerateArray(), e => e.GetProperty("name").GetString().Trim() == "big");
            Assert.True(MemoryUtil.GetGCHeapSize() >= MemoryUtil.GetGCFreeBytes());
            Object.Destroy(big);

            // The texture freed since the last sample shows as shrinkage in its own line (other
            // tests' objects may change the type's total in the same frame).
            Step();
            // Cleared so the check below sees only lines from the second compare.
            logs.Clear();
            Application.logMessageReceived += keep;
            ObjectTracker.instance.TakeSample("boot", "freed");
            ObjectTracker.instance.Compare("boot", "after", showTop: -1);
            Application.logMessageReceived -= keep;
            Assert.Contains(logs, l => l.Contains("UnityEngine.Texture2D           big ") && l.EndsWith("-16 kb"));
        }

        private static string ReadShared(string path)
        {
            using (var s = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var r = new StreamReader(s)) return r.ReadToEnd();
        }
    }
}
