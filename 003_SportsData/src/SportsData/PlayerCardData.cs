/*
 * Defines the data behind a player card. OptimisticRewardState decides whether a post-game video
 * reward is offered. PlayerData is the full serialized player record, with appearance and growth
 * values and a compact Minimal form that rebuilds the player from its template. Two transformers
 * add or remove tournament event boosts. AddEventBoostsTransformer resolves a Context once from
 * tuning and the active tournament, then looks up point and skill tables by rank and evolution
 * state, storing multipliers in eventBoosts that PlayerData's skill and point getters apply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Newtonsoft.Json;
using dortelor.tech;
using SportsData.RandomExtensions;

namespace SportsData
{
    /// <summary>
    /// Serialized reward state; togglePostGameReward recomputes postGameRewardEnabled on every call
    /// from tuning, randomness and games played.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OptimisticRewardState : Document
    {
        [JsonProperty]
        public bool forcedReward = false;
        [JsonProperty]
        public VideoRequest pending = null;
        [JsonProperty]
        public bool postGameRewardEnabled = false;
        [JsonProperty]
        public List<VideoRequest> optimisticVideoRequests = new List<VideoRequest>();
        [JsonProperty]
        public string pendingRemovalID = string.Empty;

        /// <summary>
        /// True while fewer optimistic video requests are held than tuning allows; with
        /// MaxOptimisticVideos 3, counts 0 to 2 return true and 3 returns false.
        /// </summary>
        public bool isOptimistic(ITuningData tuning)
        {
            if (optimisticVideoRequests.Count < tuning.rewardgenerator.MaxOptimisticVideos)
                return true;
            else
                return false;
        }
        
        public bool togglePostGameReward(ApiParams apiParams, GameStateData gameState)
        {
            TeamData team = gameState.GetDocument<TeamData>(apiParams);
            // Reset first, so a non-optimistic state ends up disabled unless the forced first-game
            // rule below applies.
            postGameRewardEnabled = false;
            if (isOptimistic(apiParams.tuning))
            {
                // The threshold comes from the Gaussian extension over the EarnRewardsVideoRandom
                // tuning value and is compared with a second random float; both draws happen only
                // in the optimistic case, so apiParams.r advances only then.
                float gauss = (float)apiParams.r.Gaussian(apiParams.tuning.rewardgenerator.EarnRewardsVideoRandom);
                float rnd = apiParams.r.NextFloat();
                postGameRewardEnabled = rnd <= gauss;
            }

            // These checks run after the random draw and override it. Before the first eligible
            // game the reward is off, and exactly on that game ForceVideoAfter turns it on. With
            // EarnRewardsVideoFirstGame 3: 2 games gives false, 3 gives true when forced, and 4
            // keeps the random result.
            if (team.record.GamesPlayed < apiParams.tuning.rewardgenerator.EarnRewardsVideoFirstGame)
            {
                postGameRewardEnabled = false;
            }
            if(team.record.GamesPlayed == apiParams.tuning.rewardgenerator.EarnRewardsVideoFirstGame && apiParams.tuning.rewardgenerator.ForceVideoAfter)
            {
                postGameRewardEnabled = true;
            }

            return postGameRewardEnabled;
        }

    }
    [JsonObject(MemberSerialization.OptIn)]
    public class PlayerAppearance
    {
        public enum SkeletonType
        {
            Type1
        }

        [JsonProperty]
        public string Model { get; set; }
        [JsonProperty]
        public SkeletonType Skeleton { get; set; }
        [JsonProperty]
        public Dictionary<string, string> SocketAssignment = new Dictionary<string, string>(); 

        /// <summary>
        /// Copies the socket map into a new dictionary so edits to the clone leave the source
        /// alone; if the source map is null, the clone keeps the empty map from its field
        /// initializer.
        /// </summary>
        public PlayerAppearance Clone()
        {
            PlayerAppearance ret = new PlayerAppearance();
            ret.Model = Model;
            ret.Skeleton = Skeleton;
            if (SocketAssignment != null)
                ret.SocketAssignment = new Dictionary<string, string>(SocketAssignment);
            return ret;
        }
    }

    /// <summary>
    /// Growth values compared by value: == checks all six doubles with exact equality, and Equals
    /// defers to it for other GrowthData instances.
    /// </summary>
    public class GrowthData
    {
        [JsonProperty]
        public double totalPotentialSkillGrowth { get; internal set; }

        [JsonProperty]
        public double totalStartingSkillPoints { get; internal set; }

        [JsonProperty]
        public double evolutionBonusLow { get; internal set; }

        [JsonProperty]
        public double evolutionBonusHigh { get; internal set; }

        [JsonProperty]
        public double evolutionPotentialLow { get; internal set; }

        [JsonProperty]
        public double evolutionPotentialHigh { get; internal set; }

        public GrowthData()
        {
        }

        /// <summary>
        /// Copy constructor used by Clone; all six fields are doubles, so the copy shares nothing
        /// with the source.
        /// </summary>
        public GrowthData(GrowthData data)
        {
            evolutionBonusHigh = data.evolutionBonusHigh;
            evolutionBonusLow = data.evolutionBonusLow;
            evolutionPotentialHigh = data.evolutionPotentialHigh;
            evolutionPotentialLow = data.evolutionPotentialLow;
            totalPotentialSkillGrowth = data.totalPotentialSkillGrowth;
            totalStartingSkillPoints = data.totalStartingSkillPoints;
        }

        /// <summary>
        /// Sets only the potential growth; the other five values stay 0.
        /// </summary>
        public GrowthData(double skillGrowth)
        {
            totalPotentialSkillGrowth = skillGrowth;
        }

        public GrowthData Clone()
        {
            GrowthData ret = new GrowthData(this);
            return ret;
        }

        public override bool Equals(object obj)
        {
            if (obj is GrowthData)
                return this == (GrowthData)obj;
            return base.Equals(obj);
        }

        public static bool operator ==(GrowthData a, GrowthData b)
        {
            // The same reference, including both null, is equal; exactly one null is unequal.
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.evolutionBonusHigh == b.evolutionBonusHigh
                && a.evolutionBonusLow == b.evolutionBonusLow
                && a.evolutionPotentialHigh == b.evolutionPotentialHigh
                && a.evolutionPotentialLow == b.evolutionPotentialLow
                && a.totalPotentialSkillGrowth == b.totalPotentialSkillGrowth
                && a.totalStartingSkillPoints == b.totalStartingSkillPoints;
        }

        public static bool operator !=(GrowthData a, GrowthData b)
        {
            return !(a == b);
        }
    }

    
    /// <summary>
    /// Full player record serialized with opt-in members; the event boost multipliers it carries
    /// are applied to the raw skill by the getters below.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PlayerData : InventoryItemData
    {
        /// <summary>
        /// Compact serialized view of a player holding only id, type, slot, xp, skill, evolution
        /// snapshot, template id and creation type; each property reads and writes through to the
        /// wrapped player.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        internal class Minimal
        {
            PlayerData _player;

            /// <summary>
            /// Deserialization needs a target, so an empty PlayerData receives the setters' values
            /// until InstantiatePlayerData replaces it.
            /// </summary>
            public Minimal()
            {
                player = new PlayerData();
            }
            public Minimal(PlayerData player)
            {
                this.player = player;
            }

            [JsonProperty]
            public string _id
            {
                get { return player._id; }
                set { player._id = value; }
            }

            /// <summary>
            /// Type has only a getter, so it is written out but not set from JSON.
            /// </summary>
            [JsonProperty]
            [DefaultValue("SportsData.PlayerData")]
            public string Type
            {
                get { return player.Type; }
            }

            [JsonProperty]
            [DefaultValue(TeamSlotType.None)]
            public TeamSlotType teamSlot
            {
                get { return player.teamSlot; }
                internal set { player.teamSlot = value; }
            }

            [JsonProperty]
            [DefaultValue(0.0)]
            public double xp
            {
                get { return player.xp; }
                internal set { player.xp = value; }
            }

            [JsonProperty]
            [DefaultValue(0.0)]
            public double skill
            {
                get { return player.skill; }
                internal set { player.skill = value; }
            }

            [JsonProperty]
            public Evolution.EvolutionSnapshot evolutionSnapshot
            {
                get { return player.evolutionSnapshot; }
                internal set { player.evolutionSnapshot = value; }
            }

            [JsonProperty]
            public string templateId
            {
                get { return player.templateId; }
                internal set { player.templateId = value; }
            }

            [JsonProperty]
            [DefaultValue( PlayerCreationType.Default )]
            public PlayerCreationType creationType
            {
                get { return player.creationType; }
                internal set { player.creationType = value; }
            }

            public PlayerData player
            {
                get { return _player; }
                private set { _player = value; }
            }
            
            /// <summary>
            /// Rebuilds a complete player from the template id, xp and evolution snapshot, then
            /// copies only slot, id and creation type from the placeholder before replacing it.
            /// </summary>
            internal void InstantiatePlayerData(ITuningData tuning)
            {
                PlayerData player = Fusion.CreateRebalancedPlayer(tuning, templateId, xp, evolutionSnapshot);
                player.teamSlot = teamSlot;
                player._id = this._id;
                player.creationType = creationType;
                this._player = player;
            }
        }

        [JsonProperty]
        public string templateId;

        [JsonProperty]
        public string poolType { get; internal set; }

        [JsonProperty]
        public string teamid { get; internal set; }

        [JsonProperty]
        public string firstName { get; internal set; }

        [JsonProperty]
        public string lastName { get; internal set; }

        [JsonProperty]
        public int number { get; internal set; }

        [JsonProperty]
        public ColorData decalColor { get; internal set; }

        [JsonProperty]
        public ColorData facePaintColor { get; internal set; }

        [JsonProperty]
        public int decalX { get; internal set; }

        [JsonProperty]
        public int decalY { get; internal set; }

        [JsonProperty]
        public Gender gender { get; internal set; }

        [JsonProperty]
        public Country country { get; internal set; }

        [JsonProperty]
        public TeamSlotType teamSlot;

        [JsonProperty]
        public int cardSet { get; internal set; }

        [JsonProperty]
        public PlayerRole role { get; internal set; }

        [JsonProperty]
        public int pose { get; internal set; }

        [JsonProperty]
        public ItemRank rank { get; internal set; }

        [JsonProperty]
        public double xp;

        /// <summary>
        /// Private; read and written through GetRawSkillValue and SetRawSkillValue, while
        /// GetSkillValue returns the boosted value rounded up.
        /// </summary>
        [JsonProperty]
        private double skill = 0.0;

        [JsonProperty]
        public eGrowthCurveType levelCurve { get; internal set; }
        
        [JsonProperty]
        public Evolution.EvolutionSnapshot evolutionSnapshot;
        
        /// <summary>
        /// Derived, not stored: any evolution snapshot means HyperEvolution, none means Normal.
        /// </summary>
        public EvolutionState evolutionState
        {
            get { return evolutionSnapshot == null ? EvolutionState.Normal : EvolutionState.HyperEvolution; }
        }

        [JsonProperty]
        public PassingCompatibilityTypes passingCompatibilityType { get; internal set; }

        [JsonProperty]
        public SpecialAbilityTypes specialAbilityType { get; internal set; }
        [JsonProperty]
        public PlayerAppearance appearance { get; internal set; }
        [JsonProperty]
        public GrowthData growthData { get; internal set; }

        [JsonProperty]
        public PlayerCreationType creationType;


        /**
         *  Only considered valid if the name is set
         */
        public bool Validate()
        {
            if (this.firstName == null || this.lastName == null)
            {
                return false;
            }

            return true;
        }

        public PlayerData Clone()
        {
            PlayerData ret = new PlayerData(this);
            return ret;
        }

        /// <summary>
        /// Multipliers keyed by boost type; the getters below read a missing key with a 1.0
        /// default, and the transformers below add or remove entries.
        /// </summary>
        [JsonProperty]
        public dortelor.tech.hhDictionary<EventBoostType, double> eventBoosts = new dortelor.tech.hhDictionary<EventBoostType, double>();

        /// <summary>
        /// Defaults used for deserialization and fresh creation: empty appearance, zeroed growth
        /// data, no slot or role.
        /// </summary>
        public PlayerData()
            : base(InventoryItemType.Player)
        {
            appearance = new PlayerAppearance();
            growthData = new GrowthData();
            teamSlot = TeamSlotType.None;
            role = PlayerRole.None;
            creationType = PlayerCreationType.Default;
        }

        /// <summary>
        /// Copy constructor used by Clone; appearance, growth data, evolution snapshot and event
        /// boosts get their own copies, while the remaining fields are assigned directly.
        /// </summary>
        public PlayerData(PlayerData data)
            : base(InventoryItemType.Player)
        {
            appearance = data.appearance.Clone();
            growthData = data.growthData.Clone();
            skill = data.skill;
            levelCurve = data.levelCurve;
            templateId = data.templateId;

            teamid = data.teamid;
            firstName = data.firstName;
            lastName = data.lastName;
            number = data.number;
            decalColor = data.decalColor;
            facePaintColor = data.facePaintColor;
            decalX = data.decalX;
            decalY = data.decalY;
            gender = data.gender;
            country = data.country;
            role = data.role;
            rank = data.rank;
            pose = data.pose;
            xp = data.xp;
            teamSlot = data.teamSlot;
            passingCompatibilityType = data.passingCompatibilityType;
            specialAbilityType = data.specialAbilityType;
            creationType = data.creationType;
            poolType = data.poolType;
            cardSet = data.cardSet;
            evolutionSnapshot = DeepCopy.Copy<Evolution.EvolutionSnapshot>(data.evolutionSnapshot);
            eventBoosts = new dortelor.tech.hhDictionary<EventBoostType, double>(data.eventBoosts);
        }

		/**
		 *  Construct a player manually with the invariant data that shouldn't be modified
		 *  later on.
		 */
		public PlayerData(string id, string templateId, ItemRank rank, double xp, PlayerRole role)
            : base(InventoryItemType.Player)
        {
			_id = id;
            this.templateId = templateId;
			this.rank = rank;
			this.role = role;
			this.xp = xp;
            // Manually built players start with growth potential 1.0 and raw skill 10.
            appearance = new PlayerAppearance();
            growthData = new GrowthData(1.0);
			skill = 10;
            creationType = PlayerCreationType.Default;
		}

        public int GetSkillValue()
        {
            int skillValue;
            GetSkillValue( out skillValue );
            return skillValue;
        }

        /// <summary>
        /// Returns whether a PlayerSkill boost is present and outputs the raw skill times that
        /// multiplier, rounded up. A skill of 10.2 with a 1.25 boost gives 12.75, then 13; with no
        /// boost, the 1.0 default gives 11.
        /// </summary>
        public bool GetSkillValue(out int skillValue)
        {
            bool hasBoost = eventBoosts.ContainsKey(EventBoostType.PlayerSkill);
            skillValue = (int)Math.Ceiling(skill * eventBoosts.get(EventBoostType.PlayerSkill, 1.0));
            return hasBoost;
        }

        public double GetRawSkillValue()
        {
            return skill;
        }

        public void SetRawSkillValue(double value)
        {
            skill = value;
        }

        /// <summary>
        /// Same pattern for event points, but the multiplier itself is output, unrounded, as a
        /// float.
        /// </summary>
        public bool GetEventPointBoostValue( out float pointBoostValue )
        {
            bool hasBoost = eventBoosts.ContainsKey( EventBoostType.EventPoint );
            pointBoostValue = (float)eventBoosts.get( EventBoostType.EventPoint, 1.0 );
            return hasBoost;
        }

        public void OverridePlayerId( string id )
        {
            _id = id;
        }
    }

    /// <summary>
    /// Base for transformers that change a player's eventBoosts; the result says whether the player
    /// had or received any boost.
    /// </summary>
    public abstract class IPlayerDataTransformer
    { 
        public abstract bool ApplyEventBoosts(PlayerData player);
    }

    public class RemoveEventBoostsTransformer : IPlayerDataTransformer
    {
        public override bool ApplyEventBoosts(PlayerData player)
        {
            bool poolHasBoosts = false;

            // Walks the EventBoostType values 0 and 1 and removes each one; the result is true if
            // at least one entry was present.
            for(int t = 0; t < 2; t++)
            {
                var type = (EventBoostType)t;
                if ( player.eventBoosts.Remove(type) )
                {
                    poolHasBoosts = true;
                }
            }

            return poolHasBoosts;
        }
    }

    public class AddEventBoostsTransformer : IPlayerDataTransformer
    {
        /// <summary>
        /// Resolved once in the constructor. It is null when boosts are disabled or the tournament
        /// cannot be resolved, and then no player is found in the pool.
        /// </summary>
        private Context cachedContext;

        public AddEventBoostsTransformer(DateTime currentTime, ITuningData tuning, string activeTournamentId, bool checkStartTime = true)
        {
            // cachedContext is still null at this point, so UpdateContext always builds a new
            // Context.
            this.cachedContext = UpdateContext(cachedContext, currentTime, tuning, activeTournamentId, checkStartTime);
        }

        public class Context
        {
            public List<string> _pool;
            public TournamentBoostKeysData _boostKeysData;
            public TournamentBoostTuningData _tournamentBoostTuningData;

            /// <summary>
            /// Returns null at the first missing piece: boosts disabled in tuning, an unknown
            /// tournament id, an instance not current at currentTime when checkStartTime is set, no
            /// boost key, or no boost-keys entry for it. Otherwise it stores the boost tuning, the
            /// keys and the player pool named by PoolKey.
            /// </summary>
            public static Context Create(DateTime currentTime, ITuningData tuning, string activeTournamentId, bool checkStartTime)
            {
                if (!tuning.tournamentboost.Enabled)
                    return null;

                TournamentData tournamentData = tuning.tournament.TournamentDict.get(activeTournamentId, null);
                if (tournamentData == null)
                    return null;

                if (checkStartTime)
                {
                    TournamentStartData startData = TournamentStartData.CreateTournamentInstance(activeTournamentId, tournamentData, currentTime, TimeSpan.FromDays(1));
                    if (startData == null)
                        return null;

                    bool isCurrent = startData.IsCurrent(currentTime);
                    if (!isCurrent)
                        return null;
                }

                if (tournamentData.BoostKey == null)
                    return null;

                TournamentBoostKeysData boostKeysData = tuning.tournament.TournamentBoostKeysDict.get(tournamentData.BoostKey, null);
                if (boostKeysData == null)
                    return null;

                var ctx = new Context();
                ctx._tournamentBoostTuningData = tuning.tournamentboost;
                ctx._boostKeysData = boostKeysData;
                ctx._pool = tuning.playerdb.GetPoolById(ctx._boostKeysData.PoolKey);
                return ctx;
            }
        }

        /// <summary>
        /// Keeps an existing context and builds one only when given null.
        /// </summary>
        public Context UpdateContext(Context context, DateTime currentTime, ITuningData tuning, string activeTournamentId, bool checkStartTime)
        {
            if (context == null)
                context = Context.Create(currentTime, tuning, activeTournamentId, checkStartTime);

            return context;
        }

        /// <summary>
        /// Only templates in the pool count. The lookup then takes the stat table for skill or the
        /// point table for points, named by the boost keys, and the entry list for the rank's name.
        /// Index 0 is used for Normal and 1 for HyperEvolution, falling back to 0 when the list is
        /// shorter. The entry is added to 1.0, so 0.25 yields 1.25; without a match, boostAmt stays
        /// 1.0 and false is returned.
        /// </summary>
        public bool GetBoostValue(Context context, bool skillBoost, string templateId, EvolutionState evolutionState, ItemRank rank, out float boostAmt)
        {
            boostAmt = 1.0f;

            bool foundInPool = false;

            if (context != null)
            {
                bool isPoolPlayer = context._pool.Contains(templateId);
                if (isPoolPlayer)
                {
                    string key = skillBoost ? context._boostKeysData.StatTableKey : context._boostKeysData.PointTableKey;

                    TournamentBoostTuningData boostTuningData = context._tournamentBoostTuningData;

                    dortelor.tech.hhDictionary<string, TournamentBoostTableData> dict = skillBoost ? boostTuningData.StatTables : boostTuningData.PointTables;

                    TournamentBoostTableData tournamentBoostTableData = dict.get(key, (TournamentBoostTableData)null);
                    if (tournamentBoostTableData != null)
                    {
                        var strRank = rank.ToString();
                        if (tournamentBoostTableData.EntryDict.ContainsKey(strRank))
                        {
                            var tableEntryList = tournamentBoostTableData.EntryDict[strRank];
                            int evolveIndex = evolutionState >= EvolutionState.HyperEvolution ? 1 : 0;
                            if (evolveIndex >= tableEntryList.Count)
                                evolveIndex = 0;

                            foundInPool = true;
                            boostAmt += tableEntryList[evolveIndex];
                        }
                    }
                }
            }

            return foundInPool;
        }

        public override bool ApplyEventBoosts(PlayerData player)
        {
            float boostAmt;
            // The point boost comes first and is stored only when the player's rank is found in
            // the point table.
            bool poolHasBoosts = GetBoostValue(cachedContext, false, player.templateId, player.evolutionState, player.rank, out boostAmt);
            if (poolHasBoosts)
            {
                player.eventBoosts[EventBoostType.EventPoint] = boostAmt;
            }

            // The OR keeps the earlier result, so if only the point table matched, PlayerSkill is
            // still written, with boostAmt reset to 1.0 by this call.
            poolHasBoosts = GetBoostValue(cachedContext, true, player.templateId, player.evolutionState, player.rank, out boostAmt) || poolHasBoosts;
            if (poolHasBoosts)
            {
                player.eventBoosts[EventBoostType.PlayerSkill] = boostAmt;
            }

            return poolHasBoosts;
        }
    }

    public class PlayerDataDict : Dictionary<String, PlayerData>
    {

    }
}
