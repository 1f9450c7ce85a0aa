/*
 * Holds options for object tracker sampling, with defaults for memory stats, compare item count,
 * stored sample count and compare indices.
 */
namespace dortelor.tech.ObjectTracker
{
    public class ObjectTrackerSampleParams
    {
        public bool TrackObjectDetails;
        public int ShowTopSampleItems;
        public bool ShowMemoryStats = true;
        public int ShowTopCompareItems = 50;

        public int NumSamplesToStore = 10;
        public int[] CompareIndices = new int[] { -1, -2 };
    }
}
