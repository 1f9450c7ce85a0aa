/*
 * Tracks which revision of each tuning section is held locally and compares it with a server
 * listing to pick the sections that must be fetched again. TuningDBDocInfo keeps one id and
 * revision pair per section in docs. Update fills it as sections are loaded, and docs is the only
 * member that is serialized, since the class opts in. The static sections table names every
 * recognised section and its data model type; Compare and the loaders in TuningData all consult
 * it. TuningSignature pairs a base hash and a diff hash, and compares equal when both strings
 * match.
 */
using System;
using System.Collections.Generic;
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SportsData.Util;

namespace SportsData
{
    public struct TuningSignature
    {
        public string BaseSHA1;
        public string DiffSHA1;
        public double Time;

        /// <summary>
        /// Only the two hashes are read, so Time keeps its default of zero; equality and hashing
        /// never look at Time.
        /// </summary>
        public static TuningSignature Create(JObject signature)
        {
            return new TuningSignature
            {
                BaseSHA1 = signature.get("BaseSHA1").Value<string>(),
                DiffSHA1 = signature.get("DiffSHA1").Value<string>(),
            };
        }

        /// <summary>
        /// Another TuningSignature is compared by its hash strings through operator==; any other
        /// object falls back to the base value-type comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is TuningSignature)
            {
                return this == (TuningSignature)obj;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Combines the two string hash codes with XOR, which agrees with equality, since both use
        /// only BaseSHA1 and DiffSHA1.
        /// </summary>
        public override int GetHashCode()
        {
            return BaseSHA1.GetHashCode() ^ DiffSHA1.GetHashCode();
        }

        /// <summary>
        /// Joins base and diff with a dot, so hashes "ab12" and "cd34" give "ab12.cd34".
        /// </summary>
        public override String ToString()
        {
            return this.BaseSHA1 + "." + this.DiffSHA1;
        }

        public static bool operator==(TuningSignature a, TuningSignature b)
        {
            if (System.Object.ReferenceEquals(a, b)) return true;
            return a.BaseSHA1==b.BaseSHA1 && a.DiffSHA1==b.DiffSHA1;
        }
        public static bool operator!=(TuningSignature a, TuningSignature b)
        {
            return !(a==b);
        }

        /// <summary>
        /// Lets a signature be checked straight against the JSON object that holds BaseSHA1 and
        /// DiffSHA1, with no second struct built first.
        /// </summary>
        public static bool operator ==(TuningSignature a, JObject b)
        {
            return a.BaseSHA1 == b.get<string>("BaseSHA1", string.Empty) && a.DiffSHA1 == b.get<string>("DiffSHA1", string.Empty);
        }
        public static bool operator !=(TuningSignature a, JObject b)
        {
            return !(a == b);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class TuningDBDocInfo
    {
        /// <summary>
        /// Keyed by section name; each entry holds the document id and revision last recorded for
        /// that section.
        /// </summary>
        [JsonProperty]
        private hhDictionary<String, BaseDBDoc> docs;

        /// <summary>
        /// Each key is also the name of the matching TuningData property and the base name of the
        /// cached file section.json, so a new section needs an entry here and a property there.
        /// charactergenerator and playerregions have no entry, so neither loader fills them.
        /// </summary>
        public static readonly hhDictionary<String, Type> sections = new hhDictionary<String, Type>
        {
            { "textbibles", typeof ( AssetBundleData ) },
            { "teamnames", typeof( TeamNamesData ) },
            { "prices", typeof( PricesData ) },
            { "cardpacks", typeof( CardPacksData ) },
            { "playerdb", typeof( PlayerDBData ) },
            { "rewardgenerator", typeof( RewardGeneratorTuningData ) },
            { "playerlevels", typeof( PlayerLevelsData ) },
            { "playermeshes", typeof( PlayerMeshAssetBundleData ) },
            { "interactivitytunables", typeof( SwrveableInteractivityTunables ) },
            { "interactivitytutorials", typeof( InteractivityTutorials ) },
            { "matchupinfotunables", typeof( MatchupInfoTunables ) },
            { "welcomeflow", typeof( WelcomeFlow ) },
            { "dailytrophy", typeof( DailyTrophyTuningData ) },
            { "dailyreward", typeof( DailyRewardTuningData ) },
            { "dailychallenge", typeof( DailyChallengeTuningData ) },
            { "storeoffers", typeof( StoreOfferTuningData ) },
            { "cupmode", typeof( SwrveableCupModeTunables ) },                                            
            { "quickmatch", typeof( QuickMatchTuningData ) },
            { "tournament", typeof( TournamentTuningData ) },                                            
            { "clientdisplay", typeof( ClientDisplayData ) },
            { "matchflow", typeof( MatchFlowData ) },
            { "ladderrewards", typeof( LadderRewardData ) },
            { "cardcatalog", typeof( CardCatalogData ) },
            { "texturedb", typeof( TextureDBData ) },
            { "ratingprompt", typeof( RatingPromptData ) },
            { "achievements", typeof( AchievementTuningData ) },
            { "opponentdifficulty", typeof( SwrveableOpponentDifficultyTunables ) },
            { "marketing", typeof( MarketingTuningData ) },
            { "leaderboard", typeof( LeaderboardTuningData ) },
            { "tournamentboost", typeof( TournamentBoostTuningData ) },
            { "screeninfographic", typeof( ScreenInfographicTuningData ) },
            { "boostdb", typeof( BoostDatabase ) },
        };

        public TuningDBDocInfo()
        {
            this.docs = new hhDictionary<string, BaseDBDoc>();
        }

        /// <summary>
        /// Replaces any earlier entry for the section; only _id and _rev are kept, not the data.
        /// </summary>
        public void Update(String section, String rev)
        {
            this.docs[section] = new BaseDBDoc
            {
                _id = section,
                _rev = rev,
            };
        }

        /// <summary>
        /// Returns null when the section was never recorded, and Compare treats that as needing an
        /// update.
        /// </summary>
        public BaseDBDoc GetDocInfo(String key)
        {
            return this.docs.get<string, BaseDBDoc>(key, null);
        }

        /// <summary>
        /// The server result must hold one property per section, whose value is an object with _id
        /// and _rev. A section is listed when nothing is cached for it or its revision string
        /// differs: cached "3-a" against server "4-b" adds it, while equal revisions do not. Names
        /// missing from sections are skipped, and the list keeps the order of the server object.
        /// </summary>
        public List<String> Compare(JObject getAllTuningResults)
        {
            List<string> updateList = new List<string>();
            Debug.Log("Comparing Cached Tuning");
            foreach (var section in getAllTuningResults)
            {
                string tuning_section_name = section.Key;
                if (TuningDBDocInfo.sections.ContainsKey(tuning_section_name))
                {                  
                    // This is value coming from Server.
                    var serverValue = (JObject)section.Value;
                    var cachedValue = this.GetDocInfo(tuning_section_name);
                    // Update stores each entry with _id equal to its key, so this holds when the
                    // server's _id matches the section name.
                    Debug.Assert(cachedValue == null || serverValue["_id"].Value<string>() == cachedValue._id, string.Empty);
                    if (cachedValue == null || serverValue["_rev"].Value<string>() != cachedValue._rev)
                    {
                        Debug.Log("TuningDBDocInfo.Compare: Update '" + tuning_section_name + "'");
                        updateList.Add(tuning_section_name);
                    }
                    else
                    {
                        Debug.Log("TuningDBDocInfo.Compare: Same '" + tuning_section_name + "'.");
                    }
                }
                else
                {
                    Debug.Log("TuningDBDocInfo.Compare: Exclude '" + tuning_section_name + "'.");
                }
            }
            return updateList;
        }
    }
}
