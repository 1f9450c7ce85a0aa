/*
 * Tuning documents are served on first access rather than at startup. Load only stores the
 * directory in a static field. Each property getter asks its Item to read "<name>.json" from that
 * directory the first time, unwrap the DBDoc<T> envelope and keep the Data for later calls.
 * Setters store a value directly, so a document set in code is never read from disk. Load must run
 * before reading any document that was not set, because Path.Combine throws on a null base path.
 * The static path is shared by every instance.
 */
using dortelor.tech;
using Newtonsoft.Json;
using System;

namespace SportsData {
    /// <summary>
    /// Instances start empty; nothing is read until Load has set the directory and a property
    /// getter runs.
    /// </summary>
    public class LazyTuningData : ITuningData
    {
        #region Lazy tuning data impl
        /// <summary>
        /// Because this is static, the directory given to Load on any instance is used by the lazy
        /// loads of every instance. Documents already cached are not reloaded when it changes.
        /// </summary>
        protected static string tuningBasePath;
        /// <summary>
        /// Represents one lazily loaded document. name is the file's base name, and _data doubles
        /// as the loaded flag, with null meaning not yet loaded.
        /// </summary>
        private class Item<T>
        {
            readonly private string name;
            private T _data;

            public Item(string name)
            {
                this.name = name;
            }
            /// <summary>
            /// Setting null here makes the next LazyGet read the file again.
            /// </summary>
            public void Set(T data)
            {
                _data = data;
            }
            /// <summary>
            /// Reads tuningBasePath/&lt;name&gt;.json and keeps the Data of the DBDoc&lt;T&gt;
            /// wrapper. A missing file raises FileNotFoundException carrying the full path. The
            /// profile section is named after the document, for example "LazyTuningData.prices".
            /// </summary>
            private T Load(string name)
            {
                Profile.StartProfile("LazyTuningData." + name);
                var datatext = System.IO.Path.Combine(tuningBasePath, name + ".json");

                if (System.IO.File.Exists(datatext))
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(datatext))
                    {
                        using (JsonReader reader = new JsonTextReader(sr))
                        {
                            // A serializer is created for each load from
                            // SerializerSettings.ReaderSettings, so every document is read with
                            // the same settings.
                            JsonSerializer serializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);
                            _data = serializer.Deserialize<DBDoc<T>>(reader).Data;
                        }
                    }
                }
                else
                {
                    throw new System.IO.FileNotFoundException("File not found: " + datatext);
                }
                Profile.EndProfile("LazyTuningData." + name);
                return _data;
            }

            /// <summary>
            /// The file is loaded only while _data is null. If the file's Data is itself null,
            /// every call reads the file again.
            /// </summary>
            public T LazyGet()
            {
                if (_data == null)
                {
                    _data = Load(name);
                }
                return _data;
            }
        }

        #endregion

        #region Items

        /// <summary>
        /// Each string is the JSON file's base name under the tuning directory; for example,
        /// _prices reads prices.json. The string, not the field name, decides the file, as with
        /// _dailyChallenge and dailychallenge.json.
        /// </summary>
        private Item<TextureDBData> _texturedb = new Item<TextureDBData>("texturedb");
        private Item<StoreOfferTuningData> _storeoffers = new Item<StoreOfferTuningData>("storeoffers");
        private Item<PricesData> _prices = new Item<PricesData>("prices");
        private Item<CardPacksData> _cardpacks = new Item<CardPacksData>("cardpacks");
        private Item<CardCatalogData> _cardcatalog = new Item<CardCatalogData>("cardcatalog");
        private Item<LadderRewardData> _ladderrewards = new Item<LadderRewardData>("ladderrewards");
        private Item<AssetBundleData> _textbibles = new Item<AssetBundleData>("textbibles");
        private Item<TeamNamesData> _teamnames = new Item<TeamNamesData>("teamnames");
        private Item<PlayerDBData> _playerdb = new Item<PlayerDBData>("playerdb");
        private Item<BoostDatabase> _boostdb = new Item<BoostDatabase>("boostdb");
        private Item<RewardGeneratorTuningData> _rewardgenerator = new Item<RewardGeneratorTuningData>("rewardgenerator");
        private Item<PlayerLevelsData> _playerlevels = new Item<PlayerLevelsData>("playerlevels");
        private Item<PlayerMeshAssetBundleData> _playermeshes = new Item<PlayerMeshAssetBundleData>("playermeshes");
        private Item<SwrveableInteractivityTunables> _interactivitytunables = new Item<SwrveableInteractivityTunables>("interactivitytunables");
        private Item<InteractivityTutorials> _interactivitytutorials = new Item<InteractivityTutorials>("interactivitytutorials");
        private Item<MatchupInfoTunables> _matchupinfotunables = new Item<MatchupInfoTunables>("matchupinfotunables");
        private Item<DailyTrophyTuningData> _dailytrophy = new Item<DailyTrophyTuningData>("dailytrophy");
        private Item<DailyRewardTuningData> _dailyreward = new Item<DailyRewardTuningData>("dailyreward");
        private Item<SwrveableCupModeTunables> _cupmode = new Item<SwrveableCupModeTunables>("cupmode");
        private Item<QuickMatchTuningData> _quickmatch = new Item<QuickMatchTuningData>("quickmatch");
        private Item<WelcomeFlow> _welcomeflow = new Item<WelcomeFlow>("welcomeflow");
        private Item<ClientDisplayData> _clientdisplay = new Item<ClientDisplayData>("clientdisplay");
        private Item<TournamentTuningData> _tournament = new Item<TournamentTuningData>("tournament");
        private Item<MatchFlowData> _matchflow = new Item<MatchFlowData>("matchflow");
        private Item<RatingPromptData> _ratingprompt = new Item<RatingPromptData>("ratingprompt");
        private Item<AchievementTuningData> _achievements = new Item<AchievementTuningData>("achievements");
        private Item<SwrveableOpponentDifficultyTunables> _opponentdifficulty = new Item<SwrveableOpponentDifficultyTunables>("opponentdifficulty");
        private Item<MarketingTuningData> _marketing = new Item<MarketingTuningData>("marketing");
        private Item<CharacterGenerator> _charactergenerator = new Item<CharacterGenerator>("charactergenerator");
        private Item<PlayerRegionsData> _playerregions = new Item<PlayerRegionsData>("playerregions");
        private Item<LeaderboardTuningData> _leaderboard = new Item<LeaderboardTuningData>("leaderboard");
        private Item<TournamentBoostTuningData> _tournamentboost = new Item<TournamentBoostTuningData>("tournamentboost");
        private Item<ScreenInfographicTuningData> _screeninfographic = new Item<ScreenInfographicTuningData>("screeninfographic");
        private Item<DailyChallengeTuningData> _dailyChallenge = new Item<DailyChallengeTuningData>("dailychallenge");
        #endregion


        #region Lazy tuning data impl

        public LazyTuningData () {
        }

        /// <summary>
        /// Records the directory for later lazy loads and returns true without reading any file. A
        /// bad path therefore only appears as a FileNotFoundException on the first property read.
        /// </summary>
        public bool Load(string tuningCachePath, TuningDBDocInfo tuningDBDocInfo = null) {
            tuningBasePath = tuningCachePath;
            return true;
        }

        /// <summary>
        /// Returns true without reading tuningDocs. Documents still come from files or setters.
        /// </summary>
        public bool LoadDocs(Newtonsoft.Json.Linq.JObject tuningDocs, TuningDBDocInfo tuningDBDocInfo) {
            return true;
        }

        /// <summary>
        /// Every property below follows this pattern: the getter returns the cached document,
        /// loading it from disk on first use, and the setter replaces the cache without touching
        /// the file.
        /// </summary>
        public TextureDBData texturedb { get { return _texturedb.LazyGet(); } set { _texturedb.Set(value); } }

        public StoreOfferTuningData storeoffers { get { return _storeoffers.LazyGet(); } set { _storeoffers.Set(value); } }

        public PricesData prices { get { return _prices.LazyGet(); } set { _prices.Set(value); } }

        public CardPacksData cardpacks { get { return _cardpacks.LazyGet(); } set { _cardpacks.Set(value); } }

        public CardCatalogData cardcatalog { get { return _cardcatalog.LazyGet(); } set { _cardcatalog.Set(value); } }
        
        public LadderRewardData ladderrewards { get { return _ladderrewards.LazyGet(); } set { _ladderrewards.Set(value); } }

        public AssetBundleData textbibles { get { return _textbibles.LazyGet(); } set { _textbibles.Set(value); } }

        public TeamNamesData teamnames { get { return _teamnames.LazyGet(); } set { _teamnames.Set(value); } }

        public PlayerDBData playerdb { get { return _playerdb.LazyGet(); } set { _playerdb.Set(value); } }

        public BoostDatabase boostdb { get { return _boostdb.LazyGet(); } set { _boostdb.Set(value); } }

        public RewardGeneratorTuningData rewardgenerator { get { return _rewardgenerator.LazyGet(); } set { _rewardgenerator.Set(value); } }

        public PlayerLevelsData playerlevels { get { return _playerlevels.LazyGet(); } set { _playerlevels.Set(value); } }

        public PlayerMeshAssetBundleData playermeshes { get { return _playermeshes.LazyGet(); } set { _playermeshes.Set(value); } }

        public SwrveableInteractivityTunables interactivitytunables { get { return _interactivitytunables.LazyGet(); } set { _interactivitytunables.Set(value); } }

        public InteractivityTutorials interactivitytutorials { get { return _interactivitytutorials.LazyGet(); } set { _interactivitytutorials.Set(value); } }

        public MatchupInfoTunables matchupinfotunables { get { return _matchupinfotunables.LazyGet(); } set { _matchupinfotunables.Set(value); } }

        public DailyTrophyTuningData dailytrophy { get { return _dailytrophy.LazyGet(); } set { _dailytrophy.Set(value); } }

        public DailyRewardTuningData dailyreward { get { return _dailyreward.LazyGet(); } set { _dailyreward.Set(value); } }

        public SwrveableCupModeTunables cupmode { get { return _cupmode.LazyGet(); } set { _cupmode.Set(value); } }

        public QuickMatchTuningData quickmatch { get { return _quickmatch.LazyGet(); } set { _quickmatch.Set(value); } }

        public WelcomeFlow welcomeflow { get { return _welcomeflow.LazyGet(); } set { _welcomeflow.Set(value); } }
        
        public ClientDisplayData clientdisplay { get { return _clientdisplay.LazyGet(); } set { _clientdisplay.Set(value); } }

        public TournamentTuningData tournament { get { return _tournament.LazyGet(); } set { _tournament.Set(value); } }

        public MatchFlowData matchflow { get { return _matchflow.LazyGet(); } set { _matchflow.Set(value); } }

        public RatingPromptData ratingprompt { get { return _ratingprompt.LazyGet(); } set { _ratingprompt.Set(value); } }

        public AchievementTuningData achievements { get { return _achievements.LazyGet(); } set { _achievements.Set(value); } }
        
        public SwrveableOpponentDifficultyTunables opponentdifficulty { get { return _opponentdifficulty.LazyGet(); } set { _opponentdifficulty.Set(value); } }

        public MarketingTuningData marketing { get { return _marketing.LazyGet(); } set { _marketing.Set(value); } }

        public CharacterGenerator charactergenerator { get { return _charactergenerator.LazyGet(); } set { _charactergenerator.Set(value); } }

        public PlayerRegionsData playerregions { get { return _playerregions.LazyGet(); } set { _playerregions.Set(value); } }

        public LeaderboardTuningData leaderboard { get { return _leaderboard.LazyGet(); } set { _leaderboard.Set(value); } }

        public TournamentBoostTuningData tournamentboost { get { return _tournamentboost.LazyGet(); } set { _tournamentboost.Set(value); } }
        
        public ScreenInfographicTuningData screeninfographic { get { return _screeninfographic.LazyGet(); } set { _screeninfographic.Set(value); } }
        
        public DailyChallengeTuningData dailychallenge { get { return _dailyChallenge.LazyGet(); } set { _dailyChallenge.Set(value); }}
        #endregion


    }
}
