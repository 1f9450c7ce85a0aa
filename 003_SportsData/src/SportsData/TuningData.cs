/*
 * Holds every tuning section as a typed property and fills those properties from JSON, taken
 * either from a server response or from one file per section in a cache folder. LoadDocs and Load
 * both look up a section's model type in TuningDBDocInfo.sections and pass each document to
 * LoadTuningDoc. LoadTuningDoc deserializes it as a DBDoc of that type, copies its Data field into
 * the property of the same name and records the document's id and revision in the given
 * TuningDBDocInfo. TuningDBDocInfo.Compare later checks those recorded revisions against the
 * server.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dortelor.tech;
using SportsData.Util;

namespace SportsData
{
    [JsonObject(MemberSerialization.OptOut)]
    public class TuningData : ITuningData
    {
        /// <summary>
        /// Property names must match the section keys exactly, because LoadTuningDoc finds them by
        /// a case-sensitive reflection lookup.
        /// </summary>
        public TextureDBData texturedb { get; set; }
        public CardCatalogData cardcatalog { get; set; }
        public LadderRewardData ladderrewards { get; set; }
        public AssetBundleData textbibles { get; set; }
        public TeamNamesData teamnames { get; set; }
        public PricesData prices { get; set; }
        public CardPacksData cardpacks { get; set; }
        public PlayerDBData playerdb { get; set; }
        public BoostDatabase boostdb { get; set; }
        public RewardGeneratorTuningData rewardgenerator { get; set; }
        public PlayerLevelsData playerlevels { get; set; }
        public PlayerMeshAssetBundleData playermeshes { get; set; }
        public SwrveableInteractivityTunables interactivitytunables { get; set; }
        public MatchupInfoTunables matchupinfotunables { get; set; }
        public DailyTrophyTuningData dailytrophy { get; set; }
        public DailyRewardTuningData dailyreward { get; set; }
        public StoreOfferTuningData storeoffers { get; set; }
        public SwrveableCupModeTunables cupmode { get; set; }
        public QuickMatchTuningData quickmatch { get; set; }
        public InteractivityTutorials interactivitytutorials { get; set; }
        public WelcomeFlow welcomeflow { get; set; }
        public ClientDisplayData clientdisplay { get; set; }
        public TournamentTuningData tournament { get; set; }
        public TournamentBoostTuningData tournamentboost { get; set; }
        public MatchFlowData matchflow { get; set; }
        public RatingPromptData ratingprompt { get; set; }
        public AchievementTuningData achievements { get; set; }
        public SwrveableOpponentDifficultyTunables opponentdifficulty { get; set; }
        public MarketingTuningData marketing { get; set; }
        public LeaderboardTuningData leaderboard { get; set; }
        public ScreenInfographicTuningData screeninfographic { get; set; }
        public DailyChallengeTuningData dailychallenge { get; set; }
        public CharacterGenerator charactergenerator { get; set; }
        public PlayerRegionsData playerregions { get; set; }

        /// <summary>
        /// Static, so loads from every TuningData instance and every thread run one at a time.
        /// </summary>
        private static Object LoadTuningDocLock = new Object();

        /// <summary>
        /// When the section has no matching property, the parsed document is dropped, yet its id
        /// and revision are still recorded below.
        /// </summary>
        public static void LoadTuningDoc(TuningData tuning, TuningDBDocInfo tuningDBDocInfo, TextReader sr, string section, Type docType)
        {
            BaseDBDoc doc = null;
            lock (LoadTuningDocLock)
            {
                // TickCount counts milliseconds; the last log line prints the time taken by this
                // section.
                int loadStartTime = System.Environment.TickCount;
                Console.WriteLine("LoadTuningDoc:" + section);

                // Builds the closed generic type, for example DBDoc<TournamentTuningData> for the
                // tournament section, so the serializer yields the concrete data model rather than
                // a bare JSON tree.
                Type typedJSONDoc = typeof(DBDoc<>).MakeGenericType(new Type[] { docType } );
                using (var reader = new JsonTextReader(sr))
                {
                    JsonSerializer serializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);
                    doc = (BaseDBDoc)serializer.Deserialize(reader, typedJSONDoc);
                }

                // Find the section
                PropertyInfo propInfo = tuning.GetType().GetProperty(section);
                if (propInfo != null)
                {
                    // Data is looked up by name, so DBDoc<> must keep a public field called Data
                    // that holds the payload.
                    FieldInfo typedDocField = typedJSONDoc.GetField("Data");
                    object subType = typedDocField.GetValue(doc);
                    propInfo.SetValue(tuning, subType, null);
                }
                else
                {
                    Console.WriteLine("Error: No Doc Field " + propInfo);
                }

                Console.WriteLine("LoadTuningDoc:" + section + ":" + (System.Environment.TickCount - loadStartTime));
            }

            // This runs outside the lock. The entry is keyed by the document's own _id rather than
            // the section argument, so Compare finds it only when the two are equal.
            if (doc != null)
            {
                var info = new BaseDBDoc();
                info._id = doc._id;
                info._rev = doc._rev;
                tuningDBDocInfo.Update(info._id, info._rev);
            }
        }

        /// <summary>
        /// Each top-level property is one section; its value is turned back into text and parsed
        /// again as a typed document. Returns true once any known section reaches LoadTuningDoc. An
        /// exception from that call ends the loop and passes to the caller.
        /// </summary>
        public Boolean LoadDocs(JObject tuningDocs, TuningDBDocInfo tuningDBDocInfo)
        {
            Boolean anyDocsLoaded = false;
            var jsonSettings = SerializerSettings.ReaderSettings;

            foreach (var doc in tuningDocs)
            {
                if (TuningDBDocInfo.sections.ContainsKey(doc.Key))
                {
                    Type dataModelType = TuningDBDocInfo.sections[doc.Key];
                    string docData = doc.Value.ToString();
                    LoadTuningDoc(this, tuningDBDocInfo, new StringReader(docData), doc.Key, dataModelType);
                    anyDocsLoaded = true;
                }
                else
                {
                    Debug.Log("Trying to load unknown tuning section: " + doc.Key);
                }
            }
            return anyDocsLoaded;
        }

        /// <summary>
        /// Reads path/section.json for every known section and skips files that do not exist. A
        /// failure on one file is written to the console and the loop moves on to the next section,
        /// so the result is true whatever happened.
        /// </summary>
        public Boolean Load(String tuningCachePath, TuningDBDocInfo tuningDBDocInfo)
        {
            var jsonSettings = SerializerSettings.ReaderSettings;
            var loadPath = tuningCachePath;
            foreach( var section in TuningDBDocInfo.sections )
            {
                var filename = section.Key;
                var dataType = section.Value;
                var filepath = loadPath + "/" + filename + ".json";
                try
                {
                    if (File.Exists(filepath))
                    {
                        using (var sr = new StreamReader(filepath))
                        {
                            LoadTuningDoc(this, tuningDBDocInfo, sr, filename, dataType);
                        }
                    }
                }
                catch (Exception e)
                {
                    string error = e.ToString();
                    Console.WriteLine("Error " + error);
                }
            }

            return true;
        }
    }
}
