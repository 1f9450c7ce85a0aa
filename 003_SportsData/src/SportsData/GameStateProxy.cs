/*
 * Wraps a GameStateData together with the ApiParams needed to read it, so callers reach stored
 * documents and player or boost data through properties instead of passing ApiParams on each call.
 * The proxy holds no documents of its own: each property calls GetDocument on the underlying state
 * every time it is read. The nested players and boosts proxies read the enclosing proxy's state
 * and ApiParams on each access and return whatever the state's GetTransform methods produce.
 * Validate and ToJson pass straight through to the state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SportsData;
using Newtonsoft.Json;
using dortelor.tech;
using SportsData.ClientDisplay;

namespace SportsData
{
	public class GameStateProxy
	{
		#region Members

		private ApiParams   _apiParams;
        private ITuningData _tuning;
		private GameStateData _state;

		public PlayerDataDictProxy players;
		public BoostDataDictProxy  boosts;

		#endregion Members

		#region Constructors

		public GameStateProxy( GameStateData state, ApiParams apiParams = null )
		{
			_state      = state;
			_apiParams  = apiParams;
            // The tuning reference is taken once here, so replacing apiParams.tuning later is not
            // seen through tuning. It is null when no ApiParams is given.
            _tuning     = apiParams != null ? apiParams.tuning : null;
			players     = new PlayerDataDictProxy( this );
			boosts      = new BoostDataDictProxy( this );
		}

		#endregion Constructors

		#region Properties

        public ApiParams apiParams	                    { get { return _apiParams; } }
        public ITuningData tuning                       { get { return _tuning; } }
		public string    id			                    { get { return _state._id; } private set{} }
		/// <summary>
		/// Each read of a document property calls GetDocument again, so keep the result in a local
		/// when it is used several times.
		/// </summary>
		public UserData  user		                    { get { return _state.GetDocument<UserData>(_apiParams   ); } }
		public TeamData  userTeam	                    { get { return _state.GetDocument<TeamData>(_apiParams   ); } }
		public MatchResultData matchResult              { get { return _state.GetDocument<MatchResultData>(_apiParams ); } }
		public CollectionInventory collection           { get { return _state.GetDocument<CollectionInventory>(_apiParams ); } }
        public LadderRewardState ladderRewardState      { get { return _state.GetDocument<LadderRewardState>(_apiParams ); } }
        public RatingPromptState ratingPromptState      { get { return _state.GetDocument<RatingPromptState>(_apiParams ); } }
        public PurchaseHistoryData purchaseHistoryData  { get { return _state.GetDocument<PurchaseHistoryData>(_apiParams ); } }
        public TutorialState tutorialState              { get { return _state.GetDocument<TutorialState>(_apiParams ); } }
        public T GetDocument<T>() where T : Document,new() { return _state.GetDocument<T>(_apiParams); }

		#endregion Properties

		#region Data Access

		/// <summary>
		/// Resolves each ID in the user team's lineup through the players indexer and returns the
		/// first whose role equals role.
		/// </summary>
		public string GetPlayerIdForPosition(PlayerRole role, bool playerTeam)
		{
			var team = this.userTeam;
			var playerid = team.lineup.players.Find( (id) => {
				var pdata = this.players[id];
				return pdata.role == role;
			});
			// List.Find returns null for a string list when nothing matches, and that is turned
			// into String.Empty here.
			return playerid ?? String.Empty;
		}

		#endregion Data Access

		#region Data Validation

		public void Validate()
		{
			_state.Validate ();
		}

		#endregion Data Validation

		#region JSON Conversion
		
		/// <summary>
		/// Produces indented JSON of the entire wrapped state.
		/// </summary>
		public string ToJson()
		{			
			return _state.Serialize (Formatting.Indented);
		}

		#endregion JSON Conversion
		
		#region Nested Types

		/// <summary>
		/// Nested inside GameStateProxy, so it can read the outer proxy's private _state and
		/// _apiParams. Each access reads them fresh from the owner.
		/// </summary>
		public abstract class DataDictProxy<T> where T : Document
		{
			private GameStateProxy _gameState;

			protected DataDictProxy(GameStateProxy state)
			{
				_gameState = state;
			}

			protected ApiParams   _apiParams	{ get { return _gameState._apiParams; } }
			protected GameStateData _state		{ get { return _gameState._state; } }

		}

        public class PlayerDataDictProxy : DataDictProxy<PlayerData>
		{
            public PlayerDataDictProxy( GameStateProxy state ) : base(state) { }
            /// <summary>
            /// Single-ID lookup, a lookup by list of IDs, and All each call the matching
            /// GetTransform method on the state with the proxy's ApiParams.
            /// </summary>
            public PlayerData           this[string docid    ] { get { return _state.GetTransformPlayerData(    _apiParams, docid    ); } }
            public List<PlayerData>   this[List<string> playerIDs ] { get { return _state.GetTransformPlayerDataList( _apiParams, playerIDs ); } }
            public IList<PlayerData>  All                     { get { return _state.GetTransformPlayerDataList( _apiParams           ); } }
		}

		public class BoostDataDictProxy : DataDictProxy<BoostData>
		{
			public BoostDataDictProxy( GameStateProxy state   ) : base(state) { }
            public BoostData            this[string docid    ] { get { return _state.GetTransformBoostData(    _apiParams, docid    ); } }
            public List<BoostData>    this[List<string> boostIDs ] { get { return _state.GetTransformBoostDataList( _apiParams, boostIDs ); } }
            public IList<BoostData>   All                     { get { return _state.GetTransformBoostDataList( _apiParams            ); } }
		}

		#endregion Nested Types
	}

}
