// QuickMatchTuningData.cs
//

namespace SportsData
{
    public class QuickMatchTuningData
    {
        /// <summary>
        /// With no attributes or reader here, this public field is handled by Newtonsoft's default
        /// contract by name.
        /// </summary>
        public MatchCostData MatchInfo;
    }
}
