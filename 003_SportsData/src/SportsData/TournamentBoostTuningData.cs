using dortelor.tech;
using System.Collections.Generic;

namespace SportsData
{
    // Class data that holds tables of boosts tuning for 
    // calculating boost values with a multiple table lookup.
    [System.Serializable]
    public class TournamentBoostTableData
    {
        /// <summary>
        /// Each key names a lookup table whose float list is indexed by step.
        /// </summary>
        public hhDictionary<string, List<float>> EntryDict;
    }

    // Class data that holds different stat tables/index map 
    // for stat based boost calculations.  This data allows us
    // to use busines rules to change boosts without changing client code.
    [System.Serializable]
    public class TournamentBoostTuningData
    {
        public hhDictionary<string, TournamentBoostTableData> StatTables;
        public hhDictionary<string, TournamentBoostTableData> PointTables;
        /// <summary>
        /// Defaults to enabled when the field is absent from the data.
        /// </summary>
        public bool Enabled = true;
    }

    // Point map that maps a boost key to a tournament
    // point award 
    public class TournamentPointMap : hhDictionary<string, int>
    {
    }
}
