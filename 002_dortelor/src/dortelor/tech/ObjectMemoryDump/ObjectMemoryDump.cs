/*
 * Writes the runtime memory size of the loaded Unity objects to a numbered JSON file under the
 * persistent data path, and returns a result holding the dump's name and a memory figure. The
 * public DumpMemory picks the file name and opens the stream. The private overload enumerates
 * objects through Resources.FindObjectsOfTypeAll and formats one array element per object.
 */
using System;
using System.IO;
using Object = UnityEngine.Object;
using UnityEngine;

namespace dortelor.tech.ObjectMemoryDump
{
    public class MemoryDumpResults
    {
        public string Name;
        public float Memory;
    }

    public static class MemoryDump
    {
        private static hhDictionary<string, int> dumpCount = new hhDictionary<string, int>();

        /// <summary>
        /// Wraps the stream so that writes are skipped when it is null.
        /// </summary>
        private class MemoryDumpWriter
        {
            private StreamWriter sw;
            public MemoryDumpWriter( StreamWriter sw )
            {
                this.sw = sw;
            }

            public void Write(string s)
            {
                if(sw != null)
                {
                    sw.Write(s);
                }
            }

            public void WriteLine( string s )
            {
                if(sw != null)
                {
                    sw.WriteLine(s);
                }
            }
        }
        
        private static float DumpMemory( MemoryDump.MemoryDumpWriter writer )
        {
            // Field widths pad type and name to 32 characters inside the quotes and right-align
            // size to ten places with two decimals, so rows line up; sizes are in kilobytes.
            string fmt = "\t{{\"type\":\"{0,-32}\",\"name\":\"{1,-32}\",\"size\":{2,10:F2} }}";

            Object[] objs = Resources.FindObjectsOfTypeAll( typeof(Object) );
            writer.WriteLine( "[\n" );
            float mem_tot = 0;

            {
                float size = ((float) Profiler.GetMonoHeapSize())/(1024.0f);
                writer.Write( string.Format( fmt, "MonoHeap", "Mono", size ) );
            }

			// The Mono heap row is written first and each object row is prefixed with a comma, so
			// the array never ends with a trailing comma.
			foreach( Object obj in objs )
			{
				int size = Profiler.GetRuntimeMemorySize( obj );
				
				string type = obj.GetType().ToString();
				writer.Write( ",\n" + string.Format( fmt, type, obj.name, size/1024.0f ) );
			}
            
            writer.WriteLine( "\n]\n" );

            // The returned figure is the Mono heap size in kilobytes, e.g. 8388608 bytes gives
            // 8192.
            return mem_tot > 0 ? mem_tot : ((float)Profiler.GetMonoHeapSize())/(1024.0f);;
        }

        public static MemoryDumpResults DumpMemory(string name)
        {
            // The per-name counter numbers both the file and the result: if the stored count for
            // level is 2, this dump gets the Name level3 and the file MemoryDump_level_3.json.
            int dc = dumpCount.getValue(name);
            dc++;
            dumpCount[name] = dc;
            MemoryDumpResults r = new MemoryDumpResults();
            r.Name = name + dc.ToString();

            string path = Application.persistentDataPath+"/MemoryDump/";
            if(!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            string fileName = path + "MemoryDump_" + name + "_" + dc.ToString() + ".json";
            // The using block closes the file after the private overload has written it.
            using(StreamWriter sw = new StreamWriter(fileName))
            {
                r.Memory = DumpMemory( new MemoryDump.MemoryDumpWriter(sw) );
            }

            return r;
        }
    }
}
