/*
 * Defines achievement tuning loaded from JSON. Each AchievementReward pairs a stat and its raw
 * JSON data with a reward, a description, optional platform IDs, and a dotted category that is
 * split into parts as soon as it is set. AchievementTuningData holds those rewards keyed by
 * string, along with a list of strings. Both are filled through opted-in private fields.
 */
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace SportsData
{
    [JsonObject( MemberSerialization.OptIn )]
    public class AchievementReward
    {
        #region Members

        /// <summary>
        /// Required.Always makes deserialization fail when Stat is missing. The same applies to
        /// Data, Description and Category below.
        /// </summary>
        [JsonProperty( Required = Required.Always )]
        public AchievementStat Stat;

        [JsonProperty( Required = Required.Always )]
        public JToken Data;

        /// <summary>
        /// Filled only by the Category setter and never serialized itself.
        /// </summary>
        string[] _CategoryList;

        string _Category;
        #endregion Members

        #region Properties

        [JsonProperty]
        public LadderReward Reward;

        [JsonProperty( Required = Required.Always )]
        public string Description;

        [JsonProperty]
        public string GooglePlayId;     // Google Play Id.

        [JsonProperty]
        public string GameCenterId;     // Game Center Id.

        [JsonProperty]
        public bool IsIncremental;

        public string[] CategoryList
        {
            get { return _CategoryList; }
            private set { _CategoryList = value; }
        }

        /// <summary>
        /// The setter rejects null and splits on '.'. For example, "Season.Win" gives ["Season",
        /// "Win"], and "" gives one empty element. Assigning a new Category replaces CategoryList.
        /// </summary>
        [JsonProperty( Required = Required.Always )]
        public string Category
        {
            get { return _Category; }
            set
            {
                if ( value == null )
                {
                    throw new Exception( "AchievementReward.Category must not be null" );
                }
                _Category = value;

                // Populate the list
                _CategoryList = _Category.Split( ".".ToCharArray() );

                if ( _CategoryList.Length == 0 )
                {
                    throw new Exception( "AchievementReward.Category must be at least 1 element long." );
                }
            }
        }
        #endregion Properties
    }

    [JsonObject( MemberSerialization.OptIn )]
	public class AchievementTuningData
	{
        #region Members

        /// <summary>
        /// Exposed read-only through Achievements. display is populated only from JSON.
        /// </summary>
        [JsonProperty]
        hhDictionary<string,AchievementReward> achievements;

        [JsonProperty]
        List<string> display;

        #endregion Members

        #region Properties

        public hhDictionary<string, AchievementReward> Achievements { get { return achievements; } }

        #endregion Properties

        #region Constructors

        public AchievementTuningData() { }

        public AchievementTuningData( hhDictionary<string,AchievementReward> achievements )
        {
            this.achievements = achievements;
        }

        #endregion Constructors
    }
}
