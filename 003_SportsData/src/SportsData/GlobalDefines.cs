/*
 * Holds one saved game state as typed documents. Most are singletons kept in a two-level map keyed
 * by type name and id, reached through private properties that go via DictionaryBackedField, while
 * players and boosts live in their own dictionaries. InitDocs fills missing documents and rebuilds
 * full player objects from their compact serialized form, which the unserialized players
 * dictionary needs before lookups. Accessors taking ApiParams record touched documents, and
 * GetStrippedDirtyGameState copies just those from the full state into a fresh one.
 */
using System.Collections.Generic;
using dortelor.tech;
using SportsData.Util;

namespace SportsData
{
    /// <summary>
    /// An inventory item of type Energy holding an energy kind and an amount, both written to JSON
    /// and settable only inside the assembly.
    /// </summary>
    public class EnergyItemData : InventoryItemData
    {
        public EnergyItemData(EnergyType etype, int amount) : base(InventoryItemType.Energy)
        {
            _etype = etype;
            _amount = amount;
        }

        [Newtonsoft.Json.JsonProperty]
        public int _amount { get; internal set; }
        [Newtonsoft.Json.JsonProperty]
        public EnergyType _etype { get; internal set; }  
    }

    /// <summary>
    /// Keeps documents in a two-level map whose outer key is T's full type name from
    /// typeof(T).ToString() and whose inner key is an id. The singleton helpers reuse the type name
    /// as the id, so a singleton of type T sits at fields[name][name].
    /// </summary>
    public static class DictionaryBackedField
    {
        public static T getValue<T>(
            hhDictionary<string, hhDictionary<string, object>> fields, string id, bool create = false)
            where T : Document
        {
            // The outer key comes from the static type T, so reads and writes must use the same T
            // to meet.
            var dict = fields.getOrCreate(typeof(T).ToString());
            // A stored object of another type comes back as null through the as cast.
            return dict.get(id, null) as T;
        }

        public static void setValue<T>(
            hhDictionary<string, hhDictionary<string, object>> fields, T value, string id)
            where T : Document
        {
            var dict = fields.getOrCreate(typeof(T).ToString());
            // Replaces any document already stored under this type and id.
            dict[id] = value;
        }

        public static T getSingletonValue<T>(
            hhDictionary<string, hhDictionary<string, object>> fields)
            where T : Document
        {
            return getValue<T>(fields, typeof(T).ToString());
        }

        public static void setSingletonValue<T>(
            hhDictionary<string, hhDictionary<string, object>> fields, T value)
            where T : Document
        {
            setValue<T>(fields, value, typeof(T).ToString());
        }
    }

    /// <summary>
    /// With opt-in serialization only members tagged JsonProperty are written, so the untagged
    /// fields map is saved and loaded through the tagged private properties that wrap it.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class GameStateData : Document
    {
        /// <summary>
        /// New instances stamp this into DataVersion; deserializing overwrites it with the saved
        /// value when the JSON contains one.
        /// </summary>
        public const int CURRRENT_DATA_VERSION = 9;

        [Newtonsoft.Json.JsonProperty]
        public int DataVersion = CURRRENT_DATA_VERSION;
        [Newtonsoft.Json.JsonProperty]
        public string Hash;
        [Newtonsoft.Json.JsonProperty]
        public int sequence;
        [Newtonsoft.Json.JsonProperty]
        public long transformStateUID;

        /// <summary>
        /// Each singleton property is a view over fields: the getter reads the entry for its type
        /// and the setter replaces it, so JSON, InitDocs and GetDocument/SetDocument all share one
        /// store.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private UserData user
        {
            get { return DictionaryBackedField.getSingletonValue<UserData>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<UserData>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private TeamData team
        {
            get { return DictionaryBackedField.getSingletonValue<TeamData>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<TeamData>(this.fields, value); }
        }
        /// <summary>
        /// The serialized compact form of each player, written under the JSON name players; the
        /// full PlayerData objects in the players field below are rebuilt from it by InitDocs.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "players")]
        internal hhDictionary<string, PlayerData.Minimal> _players;
        /// <summary>
        /// Not serialized; AddTransformPlayerData and RemoveTransformPlayer update it together with
        /// _players so both hold the same ids.
        /// </summary>
        internal PlayerDataDict players;
        [Newtonsoft.Json.JsonProperty]
        private MatchResultData matchResultData
        {
            get { return DictionaryBackedField.getSingletonValue<MatchResultData>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<MatchResultData>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private MatchFlowContext matchFlowContext
        {
            get { return DictionaryBackedField.getSingletonValue<MatchFlowContext>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<MatchFlowContext>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private MatchInputData matchInputData
        {
            get { return DictionaryBackedField.getSingletonValue<MatchInputData>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<MatchInputData>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private TournamentStates tournamentStates
        {
            get { return DictionaryBackedField.getSingletonValue<TournamentStates>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<TournamentStates>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private CollectionInventory cardCollectionState
        {
            get { return DictionaryBackedField.getSingletonValue<CollectionInventory>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<CollectionInventory>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private CardCatalogRewardState cardCatalogRewardState
        {
            get { return DictionaryBackedField.getSingletonValue<CardCatalogRewardState>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<CardCatalogRewardState>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private DailyTrophyState dailyTrophyState
        {
            get { return DictionaryBackedField.getSingletonValue<DailyTrophyState>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<DailyTrophyState>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private CupModeState cupModeState
        {
            get { return DictionaryBackedField.getSingletonValue<CupModeState>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<CupModeState>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private LadderRewardState ladderRewardState
        {
            get { return DictionaryBackedField.getSingletonValue<LadderRewardState>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<LadderRewardState>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private AchievementState achievementState
        {
            get { return DictionaryBackedField.getSingletonValue<AchievementState>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<AchievementState>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private AchievementStatTracker achievementStatTracker
        {
            get { return DictionaryBackedField.getSingletonValue<AchievementStatTracker>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<AchievementStatTracker>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private RatingPromptState ratingPromptState
        {
            get { return DictionaryBackedField.getSingletonValue<RatingPromptState>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<RatingPromptState>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private PurchaseHistoryData purchaseHistoryData
        {
            get { return DictionaryBackedField.getSingletonValue<PurchaseHistoryData>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<PurchaseHistoryData>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private DailyRewardState dailyRewardState
        {
            get { return DictionaryBackedField.getSingletonValue<DailyRewardState>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<DailyRewardState>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private StoreOfferState storeOfferState
        {
            get { return DictionaryBackedField.getSingletonValue<StoreOfferState>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<StoreOfferState>(this.fields, value); }
        }
        /// <summary>
        /// Serialized as its own dictionary outside fields, which is why AddDocument copies boosts
        /// one entry at a time.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        internal BoostDataDict boosts;
        [Newtonsoft.Json.JsonProperty]
        private OptimisticRewardState optimisticRewardState
        {
            get { return DictionaryBackedField.getSingletonValue<OptimisticRewardState>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<OptimisticRewardState>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private OpponentTeamState opponentTeamState
        {
            get { return DictionaryBackedField.getSingletonValue<OpponentTeamState>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<OpponentTeamState>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private DailyChallengeState dailyChallengeState
        {
            get { return DictionaryBackedField.getSingletonValue<DailyChallengeState>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<DailyChallengeState>(this.fields, value); }
        }
        [Newtonsoft.Json.JsonProperty]
        private TutorialState tutorialState
        {
            get { return DictionaryBackedField.getSingletonValue<TutorialState>(this.fields); }
            set { DictionaryBackedField.setSingletonValue<TutorialState>(this.fields, value); }
        }

        private hhDictionary<string, hhDictionary<string, object>> fields =
            new hhDictionary<string, hhDictionary<string, object>>();


        public GameStateData()
            : base()
        { }

        /// <summary>
        /// No team document means empty; CreateEmpty yields such a state, since InitDocs never
        /// creates the team.
        /// </summary>
        public bool IsEmpty()
        {
            return this.team == null;
        }

        /// <summary>
        /// Keeps an existing document and builds a new T only when doc is null, which can happen
        /// only for reference types; for them default(T) is null, so new T() is taken.
        /// </summary>
        private T InitDoc<T>(T doc)
            where T : new()
        {
            if (doc == null)
            {
                doc = default(T) == null ? new T() : default(T);
            }

            return doc;
        }

        /// <summary>
        /// Fills each missing singleton it lists plus the boost and minimal-player dictionaries,
        /// leaving loaded ones untouched. User, team, match result, match input, daily trophy, cup
        /// mode and opponent team documents are not created here and may stay null. Returns this
        /// for chaining.
        /// </summary>
        public GameStateData InitDocs(
            ITuningData tuning)
        {
            this.cardCollectionState = this.InitDoc(cardCollectionState);
            this.cardCatalogRewardState = this.InitDoc(cardCatalogRewardState);
            this.ladderRewardState = this.InitDoc(ladderRewardState);
            this.achievementState = this.InitDoc(this.achievementState);
            this.achievementStatTracker = this.InitDoc(this.achievementStatTracker);
            this.ratingPromptState = this.InitDoc(this.ratingPromptState);
            this.purchaseHistoryData = this.InitDoc(this.purchaseHistoryData);
            this.tournamentStates = this.InitDoc(this.tournamentStates);
            this.dailyRewardState = this.InitDoc(this.dailyRewardState);
            this.storeOfferState = this.InitDoc(this.storeOfferState);
            this.optimisticRewardState = this.InitDoc(this.optimisticRewardState);
            this.matchFlowContext = this.InitDoc(this.matchFlowContext);
            this.dailyChallengeState = this.InitDoc(this.dailyChallengeState);
            this.tutorialState = this.InitDoc(this.tutorialState);

            this.boosts = this.InitDoc(this.boosts);
            this._players = this.InitDoc(this._players);
            // players is rebuilt from scratch on every call; with null tuning, as from
            // CreateEmpty, it stays empty even when _players has entries, so
            // GetTransformPlayerData then returns null for every id.
            this.players = new PlayerDataDict();
            if (tuning != null)
            {
                foreach(var kv in _players)
                {
                    kv.Value.InstantiatePlayerData(tuning);
                    // Each rebuilt player gets this state's _id as team id and is indexed under
                    // the same key as its minimal form.
                    kv.Value.player.teamid = _id;
                    players[kv.Key] = kv.Value.player;
                }
            }
            
            return this;
        }

        /// <summary>
        /// Creates a fresh user and a team with the given palette, plus empty players and boosts;
        /// unlike InitDocs it leaves _players and the other singletons as they are.
        /// </summary>
        public void InitTestDocs(string teamPalleteId = "")
        {
            this.user = UserData.CreateEmpty(true);
            this.team = TeamData.Create();
            this.team.paletteId = teamPalleteId;
            this.players = this.InitDoc(this.players);
            this.boosts = this.InitDoc(this.boosts);
        }

        /// <summary>
        /// With null tuning no players are instantiated, and with no team document IsEmpty reports
        /// true.
        /// </summary>
        static public GameStateData CreateEmpty()
        {
            GameStateData state = new GameStateData();
            state.InitDocs(null);
            
            return state;
        }

        public string Serialize(Newtonsoft.Json.Formatting format = Newtonsoft.Json.Formatting.None)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, format, SerializerSettings.WriterSettings);
        }

        /// <summary>
        /// Copies through a JSON round trip with matching writer and reader settings, so only
        /// serialized members carry over: the players dictionary comes back null and needs InitDocs
        /// with tuning before player lookups.
        /// </summary>
        public GameStateData DeepCopy()
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<GameStateData>(
                Serialize(), SerializerSettings.ReaderSettings);
        }

        public static GameStateData GetStrippedDirtyGameState(GameStateData original, ApiParams apiParams)
        {
            return GetStrippedDirtyGameState(original, apiParams.dirtyDocs);
        }
        /// <summary>
        /// Builds a bare state carrying only the identifying values, then adds each dirty document
        /// from original, giving a state with just the touched documents.
        /// </summary>
        public static GameStateData GetStrippedDirtyGameState(GameStateData original, HashSet<Document> dirtyDocs)
        {
            // Empty base state, only have the GameStateData identifying values
            GameStateData gameStateForSend = new GameStateData();
            gameStateForSend._id = original._id;
            gameStateForSend.sequence = original.sequence;
            gameStateForSend.Hash = original.Hash;
            gameStateForSend.transformStateUID = original.transformStateUID;


            foreach (Document doc in dirtyDocs)
            {
                gameStateForSend.AddDocument(doc, original);
            }
            return gameStateForSend;
        }

        /// <summary>
        /// Routes on doc.Type. Players and boosts copy one entry from original, and only if
        /// original still holds that id, so a document removed after being marked dirty is skipped.
        /// Every other type copies original's whole inner map under that name, which relies on Type
        /// matching the typeof(T).ToString() key used by the field helpers.
        /// </summary>
        public void AddDocument<T>(T doc, GameStateData original)
            where T : Document
        {
            if (doc.Type == "SportsData.PlayerData")
            {
                if (original._players.ContainsKey(doc._id))
                {
                    if (this._players == null)
                    {
                        this._players = new hhDictionary<string, PlayerData.Minimal>();
                    }

                    if (original._players.ContainsKey(doc._id))
                    {
                        // The copy carries the player's minimal form from _players, not the full
                        // PlayerData that was marked dirty.
                        this._players[doc._id] = original._players[doc._id];
                    }
                }
            }
            else if (doc.Type == "SportsData.BoostData")
            {
                if (original.boosts.ContainsKey(doc._id))
                {
                    if (this.boosts == null)
                    {
                        this.boosts = new BoostDataDict();
                    }

                    if (original.boosts.ContainsKey(doc._id))
                    {
                        this.boosts[doc._id] = original.boosts[doc._id];
                    }
                }
            }
            else
            {
                string t = doc.Type;
                Debug.Log(string.Format("Adding Dirty Doc, Type:{0} id:{1}", doc.Type, doc._id));
                this.fields[t] = original.fields[t];
            }
        }


        /// <summary>
        /// A found document is marked dirty whenever apiParams has markDirtyDocs set, even for a
        /// plain read, so GetStrippedDirtyGameState later includes it; a missing one returns null
        /// unmarked.
        /// </summary>
        public T GetDocument<T>(ApiParams apiParams = null)
            where T : Document, new()
        {
            T item = DictionaryBackedField.getSingletonValue<T>(this.fields);

            if (item != null &&
                apiParams != null && apiParams.markDirtyDocs)
            {
                apiParams.AddDirtyDoc(item);
            }

            return item;
        }

        /// <summary>
        /// Stores the document as T's singleton, marking it dirty under the same markDirtyDocs rule
        /// as GetDocument.
        /// </summary>
        public void SetDocument<T>(ApiParams apiParams, T doc)
            where T : Document
        {
            DictionaryBackedField.setSingletonValue<T>(this.fields, doc);

            if (apiParams != null && apiParams.markDirtyDocs)
            {
                apiParams.AddDirtyDoc(doc);
            }
        }
        #region Dictionary-backed member access

        public PlayerData GetTransformPlayerData(ApiParams apiParams, string playerID)
        {
            PlayerData item;
            // An unknown id leaves item null, which is returned unmarked; the list methods below
            // add such nulls as they are.
            this.players.TryGetValue(playerID, out item);

            if (item != null && 
                apiParams != null && apiParams.markDirtyDocs)
            {
                apiParams.AddDirtyDoc(item);
            }
            return item;
        }

        /// <summary>
        /// Results follow the order of playerIDs, one entry per id, null where no player exists.
        /// </summary>
        public List<PlayerData> GetTransformPlayerDataList(ApiParams apiParams, List<string> playerIDs)
        {
            List<PlayerData> list = new List<PlayerData>();
            foreach (var id in playerIDs)
            {
                list.Add(this.GetTransformPlayerData(apiParams, id));
            }
            return list;
        }


        /// <summary>
        /// Lineup players come first, then inventory players, each passed through the same lookup
        /// and dirty marking.
        /// </summary>
        public List<PlayerData> GetTransformPlayerDataList(ApiParams apiParams)
        {
            List<PlayerData> list = new List<PlayerData>();
            foreach (var id in this.team.lineup.players)
            {
                list.Add(this.GetTransformPlayerData(apiParams, id));
            }
            foreach (var id in this.team.inventory.players)
            {
                list.Add(this.GetTransformPlayerData(apiParams, id));
            }
            return list;
        }

        /// <summary>
        /// Same lookup and dirty-marking rule as for players, over boosts.
        /// </summary>
        public BoostData GetTransformBoostData(ApiParams apiParams, string boostID)
        {
            BoostData item;
            this.boosts.TryGetValue(boostID, out item);

            if (item != null &&
                apiParams != null && apiParams.markDirtyDocs)
            {
                apiParams.AddDirtyDoc(item);
            }

            return item;
        }

        public List<BoostData> GetTransformBoostDataList(ApiParams apiParams, List<string> boostIDs)
        {
            List<BoostData> list = new List<BoostData>();
            foreach (var id in boostIDs)
            {
                list.Add(this.GetTransformBoostData(apiParams, id));
            }
            return list;
        }

        /// <summary>
        /// Covers only boosts listed in the team inventory.
        /// </summary>
        public List<BoostData> GetTransformBoostDataList(ApiParams apiParams)
        {
            List<BoostData> list = new List<BoostData>();
            foreach (var id in this.team.inventory.boosts)
            {
                list.Add(this.GetTransformBoostData(apiParams, id));
            }
            return list;
        }

        /// <summary>
        /// The boost's template goes into the collection inventory, read through apiParams and so
        /// possibly marked dirty, before the id checks. It is recorded even when a DUMMY or
        /// duplicate id only asserts. On success the added event fires before the boost enters
        /// boosts.
        /// </summary>
        public void AddTransformBoostData(ApiParams apiParams, BoostData boost)
        {
            var cardInventory = GetDocument<CollectionInventory>(apiParams);
            cardInventory.Add(boost.TemplateId);
            if (boost._id == "DUMMY")
            {
                Debug.Assert(false, "Attempt to add boost card with Dummy Item id! " + boost._id);
            }
            else if (this.boosts.ContainsKey(boost._id))
            {
                Debug.Assert(false, "Gamestate already contains boost id: " + boost._id);
            }
            else
            {
                if (GameStateEvents.OnBoostAdded != null)
                {
                    GameStateEvents.OnBoostAdded(this._id, boost);
                }

                this.boosts.Add(boost._id, boost);

                // A new boost is marked dirty whenever apiParams exists, regardless of
                // markDirtyDocs.
                if (apiParams != null)
                {
                    apiParams.AddDirtyDoc(boost);
                }
            }
        }

        /// <summary>
        /// Adds the boost to the state, then its id to the team inventory; an id already in the
        /// inventory only asserts.
        /// </summary>
        public void AddTransformBoostDataToInventory(ApiParams apiParams, BoostData boost)
        {
            this.AddTransformBoostData(apiParams, boost);

            TeamData team = this.GetDocument<TeamData>(apiParams);
            if (!team.inventory.boosts.Contains(boost._id))
            {
                team.inventory.boosts.Add(boost._id);
            }
            else
            {
                Debug.Assert(false, "Inventory already contains boost id: " + boost._id);
            }
        }

        /// <summary>
        /// Throws InvalidTransformationException for an unknown id. The lookup may mark the boost
        /// dirty before removal, and AddDocument later skips it because boosts no longer holds the
        /// id. The caller passes the team whose inventory loses the id; the removed event fires
        /// after both removals.
        /// </summary>
        public BoostData RemoveTransformBoost(ApiParams apiParams, string boostID, TeamData team)
        {
            BoostData boost = this.GetTransformBoostData(apiParams, boostID);
            if (boost == null)
            {
                throw new InvalidTransformationException("Boost not found in GameState");
            }

            this.boosts.Remove(boost._id);
            team.inventory.boosts.Remove(boostID);

            if (GameStateEvents.OnBoostRemoved != null)
            {
                GameStateEvents.OnBoostRemoved(this._id, boost);
            }

            return boost;
        }

        /// <summary>
        /// Records the template in the collection and applies match event boosts to the player
        /// before the id checks. MatchFlowContext is read with null apiParams, so it is not marked
        /// dirty here. The duplicate check uses players, and on success both _players and players
        /// gain the id.
        /// </summary>
        public void AddTransformPlayerData(ApiParams apiParams, PlayerData player)
        {
            var cardInventory = GetDocument<CollectionInventory>(apiParams);
            cardInventory.Add(player.templateId);

            var matchContext = GetDocument<MatchFlowContext>(null);
            matchContext.ApplyEventBoosts(apiParams, player);

            if (player._id == "DUMMY")
            {
                Debug.Assert(false, "Attempt to add player card with Dummy Item id! " + player._id);
            }
            else if (this.players.ContainsKey(player._id))
            {
                Debug.Assert(false, "Gamestate already contains playerid: " + player._id);
            }
            else
            {
                PlayerData.Minimal playerMinimal = new PlayerData.Minimal(player);
                this._players.Add(player._id, playerMinimal);
                this.players.Add(player._id, player);

                if (GameStateEvents.OnPlayerAdded != null)
                {
                    GameStateEvents.OnPlayerAdded(this._id, player);
                }

                if (apiParams != null)
                {
                    apiParams.AddDirtyDoc(player);
                }
            }
        }

        /// <summary>
        /// A player newly listed in the inventory takes the team document's _id and no team slot;
        /// if the id is already listed it only asserts and the player's team fields stay as they
        /// were.
        /// </summary>
        public void AddTransformPlayerDataToInventory(ApiParams apiParams, PlayerData player)
        {
            this.AddTransformPlayerData(apiParams, player);

            TeamData team = this.GetDocument<TeamData>(apiParams);
            if (!team.inventory.players.Contains(player._id))
            {
                player.teamid = team._id;
                player.teamSlot = TeamSlotType.None;
                team.inventory.players.Add(player._id);
            }
            else
            {
                Debug.Assert(false, "Inventory already contains playerid: " + player._id);
            }
        }

        /// <summary>
        /// Unlike the inventory variant it sets only teamid and leaves teamSlot unchanged.
        /// </summary>
        public void AddTransformPlayerDataToLineup(ApiParams apiParams, PlayerData player)
        {
            this.AddTransformPlayerData(apiParams, player);

            TeamData team = this.GetDocument<TeamData>(apiParams);
            if (!team.lineup.players.Contains(player._id))
            {
                player.teamid = team._id;
                team.lineup.players.Add(player._id);
            }
            else
            {
                Debug.Assert(false, "Lineup already contains playerid: " + player._id);
            }
        }

        /// <summary>
        /// Throws InvalidTransformationException when the player is not in players. Otherwise it
        /// drops the player from both dictionaries, clears its team id and takes the id out of
        /// whichever list team.GetPlayerList returns. A dirty mark from the lookup is later skipped
        /// by AddDocument since _players no longer holds the id.
        /// </summary>
        public PlayerData RemoveTransformPlayer(ApiParams apiParams, string playerID, TeamData team)
        {
            PlayerData plyr = this.GetTransformPlayerData(apiParams, playerID);
            if (plyr == null)
            {
                throw new InvalidTransformationException("RemoveTransformPlayer: Player not found in GameState");
            }

            PlayerData.Minimal playerMinimal = this._players[playerID];

            this._players.Remove(playerID);
            this.players.Remove(playerID);
            plyr.teamid = null;

            var playerList = team.GetPlayerList(playerID);
            playerList.Remove(playerID);

            if (GameStateEvents.OnPlayerRemoved != null)
            {
                GameStateEvents.OnPlayerRemoved(this._id, plyr);
            }

            return plyr;
        }
        #endregion

        /// <summary>
        /// True only when a user document exists with a non-empty privateCode.
        /// </summary>
        public bool IsUser()
        {
            return this.user != null ? !string.IsNullOrEmpty(this.user.privateCode) : false;
        }
    }
}
