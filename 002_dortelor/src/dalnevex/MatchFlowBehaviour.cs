/*
 * Runs a soccer match as a series of interactive moments: a Unity MonoBehaviour singleton loads
 * the interactivity and stadium scenes and the team character models, then plays each moment
 * through card selection and an interactive game. Callers set teams with SetupMatchTeams, fill
 * rosters with Reset, load scenes and models with LoadInteractivity and LoadCharacters, then call
 * Run. Each moment appends one InteractivityInputData and one signed score entry to
 * MatchFlowState, positive for the user and negative for the opponent. Scores, results, overtime
 * and analytics are all derived from those entries, and public Action fields let UI code observe
 * every phase.
 */
using System.Collections;
using System.Collections.Generic;
using dortelor.tech;
using Interactivity;
using System.Linq;
using SportsData;
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Analytics_CardData = Interactivity.Analytics_CardData;

namespace dalnevex
{
	namespace soccer
	{
		public class MatchFlowBehaviour : MonoBehaviour
		{
			/// <summary>
			/// Outcome reported through the LoadCharacters callback. Success is sent once per model
			/// that finishes loading, so a caller can get it many times; the Invalid values are
			/// sent once per failing team or model.
			/// </summary>
			public enum CharacterLoadResult
			{
				Success,

				InvalidUserProxy,
				InvalidUserTeam,
				InvalidUserModel,

				InvalidOpponentProxy,
				InvalidOpponentTeam,
				InvalidOpponentModel
			}

			/// <summary>
			/// Per-match state, created once by Reset and reused across matches. Score holds one
			/// signed entry per finished moment: a positive value counts for the user and a
			/// negative value counts for the opponent.
			/// </summary>
			public class MatchFlowState
			{
				public List<InteractivityInputData> InteractiveInputData;
				public List<int> Score;

				public List<PlayerData> PlayerTeam;
				public List<PlayerData> OpponentTeam;

				public bool ForceOvertimeDbg;
				public GameType gameType;
				public string InteractiveTutorialKey;

				/// <summary>
				/// Only the capacity of the two per-moment lists comes from the moment count; both
				/// lists start empty and grow as moments are played.
				/// </summary>
				public MatchFlowState( MatchFlowData matchFlowData )
				{
					int totalMoments = matchFlowData.TotalMomentCount;
					
					InteractiveInputData = new List<InteractivityInputData>( totalMoments );
					
					Score = new List<int>( totalMoments );
					
					PlayerTeam = new List<PlayerData>();
					OpponentTeam = new List<PlayerData>();

					ForceOvertimeDbg = false;
				}

				/// <summary>
				/// Splits the signed entries by sign, and zero entries count for nobody. For
				/// example, Score {7, -3, 0, -7} gives playerScore 7 and opponentScore 10.
				/// </summary>
				public void GetScores( out int playerScore, out int opponentScore )
				{
					playerScore = 0;
					opponentScore = 0;
					foreach( var score in Score )
					{
						if( score > 0 )
						{
							playerScore += score;
						}
						else if( score < 0 )
						{
							opponentScore += -score;
						}
					}
				}

				public void ResetGameSpecific()
				{
				}

				/// <summary>
				/// Sum of the signed entries, which equals playerScore minus opponentScore, so zero
				/// means a tie. For example, {7, -7} gives 0, and an empty list also gives 0.
				/// </summary>
				public int GetTotalScore()
				{
					int scores = 0;
					foreach( var score in Score )
					{
						scores += score;
					}
					return scores;
				}

				/// <summary>
				/// Clears all moment data and copies both rosters into this state's own lists, so
				/// later changes to the caller's lists do not affect the match.
				/// </summary>
				public void Reset( List<PlayerData> players, List<PlayerData> opponents, GameType gameType, string InteractiveTutorialKey )
				{
					InteractiveInputData.Clear();
					Score.Clear();

					PlayerTeam.Clear();
					PlayerTeam.AddRange( players );

					OpponentTeam.Clear();
					OpponentTeam.AddRange( opponents );

					this.gameType = gameType;

					this.InteractiveTutorialKey = InteractiveTutorialKey;
				}
			}

			/// <summary>
			/// Maps each side to its game state proxy. Reading a side that was never set throws
			/// KeyNotFoundException, so SetupMatchTeams must run before GetTeam or any code that
			/// reads team names or ratings.
			/// </summary>
			public class MatchFlowTeams
			{
				private Dictionary<TeamType, GameStateProxy> _teams = new Dictionary<TeamType, GameStateProxy>();

				public GameStateProxy this[ TeamType t ]
				{
					get
					{
						return _teams[t];
					}
				}

				public void SetTeam( TeamType t, GameStateProxy team )
				{
					_teams[t] = team;
				}
			}

			/// <summary>
			/// Setup for one moment, supplied by the caller of Run. A Moment of -1 marks a state
			/// with no moment assigned, and Reset puts that back.
			/// </summary>
			public class MomentState
			{
				public List<PlayerData> SelectedPlayers;
				public List<PlayerData> SelectedOpponenents;
				public int PlayerSkillsTotal;
				public int OpponentSkillsTotal;
				public int MomentTime;
				public MatchFlowData.Moment Moment;

				public MomentState()
				{
					SelectedPlayers = new List<PlayerData>();
					SelectedOpponenents = new List<PlayerData>();
					PlayerSkillsTotal = 0;
					OpponentSkillsTotal = 0;
					MomentTime = 0;
					Moment = (MatchFlowData.Moment) (-1);
				}

				public void Reset()
				{
					SelectedPlayers.Clear();
					SelectedOpponenents.Clear();
					PlayerSkillsTotal = 0;
					OpponentSkillsTotal = 0;
					MomentTime = 0;
					Moment = (MatchFlowData.Moment) (-1);
				}
			}

			/// <summary>
			/// Serialized by Newtonsoft with each public field as a JSON key and sent as one
			/// analytics event string per moment.
			/// </summary>
			private class MatchFlowMomentAnalytics
			{
				public int MyScore;
				public int OpponentScore;
				public int MomentNumber;
				public MatchFlowData.Moment MomentType;
				public float PlayerSkillDifferential;
				public int UserSelectionStrengthInDeck;
				public int OpponentSelectionStrengthInDeck;
				public Analytics_CardData ChosenCard;
			}

			private const TextureManager.TextureSize CACHED_PLAYER_TEXTURE_SIZE = TextureManager.TextureSize.Large;
			private const string CACHED_PLAYER_MODEL_NAME_PREFIX = "Preload_";
			private const string CACHED_PLAYER_MODEL_PARENT_NAME = "MatchFlowPreloadedModels";

			private const string INTERACTIVITY_LEVEL_NAME = "Interactivity";
			private const string INTERACTIVITY_MGR_NAME = "Root_Interactivity";
			/// <summary>
			/// Null until the first Reset. Most members that read it dereference it without a
			/// check.
			/// </summary>
			private MatchFlowState _state;
			private UIScreen_PreMatchFlow.SetupParams.CupModeData _matchCupData = null;
			/// <summary>
			/// Static so the interactivity root found by LoadInteractivity outlives a single
			/// behaviour instance. OnDestroy destroys it and sets it to null.
			/// </summary>
			private static GameObject _interactivityMgrGO;
			public static bool MatchFlowControlledInteractivity = false;

			private List<CharacterModel> _characterModels;
			private static GameObject CachedPlayerModelsParent;

			/// <summary>
			/// Pause before match-end cleanup. The wait is skipped while this is zero.
			/// </summary>
			private static float MATCH_END_WAIT_TIME = 0.0f;
		
			private static MatchFlowBehaviour _instance;

			public Action<int, int> ScoreChanged;
			public Action<MatchFlowData.Moment, bool> StateChanged;
			public Action<int, int> DeltaChanged;
			public Action< int > TimeChanged;
			public Action OvertimeTimeChanged;
			public Action<PlayerData> PlayerSelected;
			public Action<PlayerData> OpponentSelected;
			
			public delegate IEnumerator CardSelectBeginDelegate( MatchFlowData.Moment m, MatchFlowData.MomentRule rule );
			public CardSelectBeginDelegate CardSelectBegin;
			public Action CardSelectEnd;

			public Action InteractionBegin;
			public Action InteractionEnd;
			// Passes Current player score and opponent score
			public Action<int, int> OvertimeBegin;
			public Action OvertimeEnd;
			public Action LastMomentBegin;
			public Action LastMomentEnd;

			public Action<TeamData, TeamData> MatchBegin;
			public Action MatchEnd;
			public Action MatchExit;
			/// <summary>
			/// Counts moments already played. It advances after each regulation moment unless the
			/// user quit, before each overtime moment, and is reset to zero at match end.
			/// </summary>
			private int _curMomentIndex;
			private bool bUserQuit = false;
			private MatchFlowTeams _teams = new MatchFlowTeams();

			public static bool Initialized
			{
				get
				{
					return _instance != null;
				}
			}

			public static MatchFlowBehaviour Instance
			{
				get
				{
					return _instance;
				}
			}

			private static Interactivity.InteractivityManager _interactivityMgr = null;

			public static GameObject StadiumRootObject { get; set; }

			public bool GetIsInteractivityMgrActive()
			{
				return _interactivityMgrGO.activeSelf;
			}
	
			/// <summary>
			/// Returns false and falls back to Solo2v2 when Reset has not yet created the state.
			/// </summary>
			public bool GetGameType(out GameType gameType)
			{
				bool result = ( _state != null);
				
				gameType = result ? _state.gameType: GameType.Solo2v2;
				
				return result;
			}
		
			public int GetCurrentMomentIndex()
			{
				return _curMomentIndex;
			}

			public void SetUserQuit( bool quit )
			{
				bUserQuit = quit;
			}
		
			/// <summary>
			/// Sets the flag that BeginMatchFlow checks to force overtime even when the score is
			/// not tied. Calling this before Reset throws, because _state is null.
			/// </summary>
			public void ForceOvertimeDbg( bool force )
			{
				_state.ForceOvertimeDbg = force;
			}

			public void Debug_AdvanceMomentOverride()
			{	
			}
		
			/// <summary>
			/// Returns the same -1 value that marks an unassigned moment in MomentState.
			/// </summary>
			public MatchFlowData.Moment Debug_GetMomentOverride()
			{
				return (MatchFlowData.Moment) (-1);
			}

			public static MatchFlowData GetMatchFlowData()
			{
				Debug.Assert( GameStateManager.Initialized );
				return GameStateManager.Instance.tuning.matchflow;
			}
			
			/// <summary>
			/// Adds to the newest moment input, so it is only valid after SelectAndPresentCards has
			/// appended one. With an empty list the index -1 throws. The assert checks the role
			/// rule only in builds where Debug.Assert runs.
			/// </summary>
			public void AddSelectedPlayer( PlayerData p )
			{
				Debug.Assert( FindCanAddPlayer( p ) );
				
				int inputDataIdx = _state.InteractiveInputData.Count;
				InteractivityInputData currInput = _state.InteractiveInputData[inputDataIdx-1];
				
				currInput.SelectedPlayers.Add( p );
				
				if( PlayerSelected != null )
				{
					PlayerSelected( p );
				}
			}
			
			/// <summary>
			/// Looks up the rule for the current moment and lets MatchFlowUtil check the player's
			/// role against the players already picked.
			/// </summary>
			public bool FindCanAddPlayer( PlayerData p )
			{
				int inputDataIdx = _state.InteractiveInputData.Count;
				InteractivityInputData currInput = _state.InteractiveInputData[inputDataIdx-1];
				
				var matchFlowData = GetMatchFlowData();
				var rule = matchFlowData.MomentRules[currInput.Moment];
				
				return MatchFlowUtil.FindIfValidPlayer( p, currInput.SelectedPlayers, rule.ValidPlayerRoles );
			}
			
			public List<PlayerData> GetPlayerTeam()
			{
				return _state.PlayerTeam;
			}

			/// <summary>
			/// Stores the user proxy first, then installs the opponent state through
			/// GameStateManager and stores the proxy it then returns. This order matters because
			/// the opponent proxy only exists after SetOpponentState.
			/// </summary>
			public void SetupMatchTeams(GameStateData opponentState, JObject MatchmakingMatchData)
			{
				Debug.Assert(GameStateManager.Initialized);
				
				GameStateManager gsm = GameStateManager.Instance;

				_teams.SetTeam(TeamType.User, gsm.GetGameStateProxy(TeamType.User));

				gsm.SetOpponentState(opponentState, MatchmakingMatchData);

				_teams.SetTeam(TeamType.Opponent, gsm.GetGameStateProxy(TeamType.Opponent));
			}

			public void SetMatchCupData( UIScreen_PreMatchFlow.SetupParams.CupModeData cupData )
			{
				_matchCupData = cupData;
			}

			/// <summary>
			/// Read-once by default: the stored cup data is handed back and cleared, so a second
			/// call returns null unless clearData is false.
			/// </summary>
			public UIScreen_PreMatchFlow.SetupParams.CupModeData GetMatchCupData(bool clearData = true)
			{
				var cupData = _matchCupData;
				if(clearData)
				{
					_matchCupData = null;
				}
				return cupData;
			}

			public static IList<GameStateData> FindOpponents(string difficulty)
			{
				return FindOpponents(new List<string> { difficulty });
			}
						
			/// <summary>
			/// Builds one new opponent per difficulty, in the given order and based on the user's
			/// proxy. consumeIds is false for every opponent.
			/// </summary>
			public static IList<GameStateData> FindOpponents(IList<string> difficulties)
			{
				List<GameStateData> result = new List<GameStateData>(difficulties.Count);
				Debug.Assert(GameStateManager.Initialized);
				var gsm = GameStateManager.Instance;
				ApiParams apiParams = new ApiParams();
				apiParams.tuning = gsm.tuning;
				apiParams.consumeIds = false;
				foreach(var difficulty in difficulties)
				{
					var opponent = GameStateData.CreateEmpty();
					TeamInfo.CreateOpponentTeam(apiParams, opponent, gsm.GetGameStateProxy(TeamType.User), gsm.tuning.opponentdifficulty.Tunables.Difficulty.@get(difficulty));

					result.Add(opponent);
				}

				return result;
			}

			/// <summary>
			/// Creates the state on the first call only; later calls reset the existing lists in
			/// place.
			/// </summary>
			public void Reset( List<PlayerData> players, List<PlayerData> opponents, GameType gameType, string InteractiveTutorialKey = "" )
			{
				MatchFlowData matchFlowData = GetMatchFlowData();
				if( _state == null )
				{
					_state = new MatchFlowState( matchFlowData );
				}
					
				_state.Reset( players, opponents, gameType, InteractiveTutorialKey );
			}

			/// <summary>
			/// Only starts the coroutine. Teams, rosters, scenes and models must already be set up,
			/// and momentStates must hold numMoments + numOvertimeMoments entries, because overtime
			/// reads entries past numMoments.
			/// </summary>
			public void Run( MomentState[] momentStates, int numMoments, int numOvertimeMoments )
			{
				CoroutineManager.StartCoroutine(BeginMatchFlow(momentStates, numMoments, numOvertimeMoments));
			}
		
			public void GetScores( out int playerScore, out int opponentScore )
			{
				playerScore = 0;
				opponentScore = 0;
				
				if( _state != null )
				{
					_state.GetScores(out playerScore, out opponentScore);
				}
			}

			public GameStateProxy GetTeam( TeamType t )
			{
				return _teams[t];
			}

			/// <summary>
			/// Returns the first lineup player whose templateId equals the model's cacheName.
			/// foundMatch is needed because foundPlayer still holds the last player checked when
			/// nothing matched.
			/// </summary>
			public static PlayerData FindTeamPlayerFromModel( GameStateProxy team, CharacterModel characterModel )
			{
				PlayerData foundPlayer = null;
				bool foundMatch = false;
				foreach(var id in team.userTeam.lineup.players)
				{
					foundPlayer = team.players[id];
					foundMatch = foundPlayer.templateId == characterModel.cacheName;
					if(foundMatch)
					{
						break;
					}
				}

				return ( foundMatch ) ? foundPlayer : null;
			}

			/// <summary>
			/// Frees any models from an earlier load first, so loading again does not keep
			/// duplicates.
			/// </summary>
			public IEnumerator LoadCharacters( Action<CharacterLoadResult> cb = null )
			{
				ReleaseCharacters();
					
				yield return null;
				
				CachedPlayerModelsParent = GameObject.Find( CACHED_PLAYER_MODEL_PARENT_NAME );
				if( CachedPlayerModelsParent == null )
				{
					CachedPlayerModelsParent = new GameObject( CACHED_PLAYER_MODEL_PARENT_NAME );
				}
				
				Debug.Assert( GameStateManager.Initialized );
				GameStateManager gsm = GameStateManager.Instance;

				var playerCardTexture = CharacterModelManagerBehaviour.Instance.GetPlayerTeamTexture();
				
				// Preload models!
				for( int teamIdx = 0; teamIdx < 2; teamIdx++ )
				{
					// Iterates the first two TeamType values. A side with no proxy or team is
					// reported through cb and skipped, and the other side still loads.
					var teamType = (TeamType) teamIdx;
					var proxy = gsm.GetGameStateProxy( teamType );

					if(proxy == null || proxy.userTeam == null)
					{
						if(cb != null)
						{
							if(proxy == null)
							{
								cb.Invoke(teamType == TeamType.User ? CharacterLoadResult.InvalidUserProxy : CharacterLoadResult.InvalidOpponentProxy);
							}
							else if(proxy.userTeam == null)
							{
								cb.Invoke(teamType == TeamType.User ? CharacterLoadResult.InvalidUserTeam : CharacterLoadResult.InvalidOpponentTeam);
							}
							else
							{
								Debug.LogError("Unsupported Error case!");
							}
						}
						continue;
					}

					// Preload all team models
					int NumToLoad = proxy.userTeam.lineup.players.Count;
					// NumToLoad is captured by reference by the load callbacks. Each model
					// decrements it once, whether it fails, has no matching lineup player, or
					// finishes caching its card texture, and the wait loop below holds this
					// coroutine until every callback has run.
					for(int idx = 0; idx < proxy.userTeam.lineup.players.Count; idx++)
					{
						var id = proxy.userTeam.lineup.players[idx];
						var pData = proxy.players[ id ];

						// Requests run one per frame. The callback may fire later, so failures are
						// reported inside it and not by the loop.
						CharacterModelManagerBehaviour.Instance.Load(pData.templateId, (int)pData.appearance.Skeleton, (object data) => 
						{
							var lData = data as CharacterModelManagerBehaviour.LoadData;
							var characterModel = lData.model;
							
							bool valid = (characterModel != null);
							if(valid)
							{
								// Turn off model
								characterModel.gameObject.SetActive( false );

								Debug.Log(characterModel.cacheName, "matchflowbehaviour");
								var cModelData = FindTeamPlayerFromModel(proxy, characterModel);
								if( cModelData != null )
								{
									// Caches the large card texture for this player from the
									// loaded model. Only after that finishes is the model renamed,
									// parented under the preload root, and kept.
									CardRenderManagerBehaviour.RenderTextureUniqueKey rtKey = new CardRenderManagerBehaviour.RenderTextureUniqueKey(TextureManager.TextureSize.Large);
									rtKey.ItemName = cModelData.templateId;
									rtKey.MaterialId = CharacterModelManagerBehaviour.GetPlayerMaterialId(cModelData);
									rtKey.Custom = cModelData.rank == ItemRank.Legendary;
									PlayerCardView.PreCachePlayerTextureForCard(rtKey, cModelData, characterModel, ( object tData ) =>
									{
										Debug.Assert(cModelData != null, "Invalid Player Data!");

										// Rename
										characterModel.name = CACHED_PLAYER_MODEL_NAME_PREFIX + characterModel.cacheName;
										characterModel.transform.SetParent( ( CachedPlayerModelsParent != null )? CachedPlayerModelsParent.transform : null );

										// Keep active
										_characterModels.Add( characterModel );

										var crData = (CardRenderManagerBehaviour.RenderTextureLoadData) tData;

										string all_free = rtKey.GetTextureFileNameNoValidate();
										string file_name = crData.name;

										Debug.Log(file_name, "matchflowbehaviour");
										// The cached texture is released again right away. Only
										// the models are kept alive by this method.
										if( crData.tex != null )
										{
											CardRenderManagerBehaviour.instance.ReleaseTexture(file_name);
										}

										NumToLoad--;
										if(cb != null)
										{
											cb( CharacterLoadResult.Success );
										}
											});
								}
								else
								{
									NumToLoad--;
								}
							}
							else
							{
								Debug.LogError("Could not load model for: " + pData.templateId, "matchflowbehaviour");
								NumToLoad--;

								if(cb != null)
								{
									cb( teamType == TeamType.User ? CharacterLoadResult.InvalidUserModel : CharacterLoadResult.InvalidOpponentModel );
								}
							}
						} );

						yield return null;
					}

					while(NumToLoad > 0)
					{
						yield return null;
					}
				}
			}
		
			/// <summary>
			/// Releases every model kept by LoadCharacters and destroys the preload parent.
			/// _characterModels is created in Awake, so this must not run before Awake.
			/// </summary>
			public void ReleaseCharacters()
			{
				foreach( CharacterModel c in _characterModels )
				{
					CharacterModelManagerBehaviour.Instance.Release( c );
				}
				_characterModels.Clear();

				Destroy( CachedPlayerModelsParent );
				CachedPlayerModelsParent = null;
			}

			/// <summary>
			/// Loads the interactivity scene and then the stadium scene additively, waiting for
			/// each, and waits one more frame before searching for their roots. The manager root is
			/// deactivated until BeginMatchFlow turns it on, and cb runs only after every reference
			/// is cached.
			/// </summary>
			public static IEnumerator LoadInteractivity(Action cb)
			{
				MatchFlowControlledInteractivity = true;
				
				AsyncOperation interactivityLoadOp = Application.LoadLevelAdditiveAsync( INTERACTIVITY_LEVEL_NAME );
				yield return interactivityLoadOp;

				AsyncOperation StadiumLoadOp = Application.LoadLevelAdditiveAsync( "Stadium_Day" );
				yield return StadiumLoadOp;
			
				yield return null;

				if( _interactivityMgrGO == null )
				{
					_interactivityMgrGO = GameObject.Find( INTERACTIVITY_MGR_NAME );
				}

				_interactivityMgr = _interactivityMgrGO.GetComponent<InteractivityManager>();

				_interactivityMgrGO.SetActive( false );

				StadiumRootObject = GameObject.Find( "Root_Stadium" );

				cb();
			}

			/// <summary>
			/// Registers this object as the singleton and subscribes to screen-load events.
			/// _interactivityMgr must be set by LoadInteractivity before a ScreenLoadComplete event
			/// arrives.
			/// </summary>
			private void Awake()
			{
				_instance = this;

				_characterModels = new List<CharacterModel>();
			
				EventManager.AddListener<ScreenLoadComplete>( OnScreenLoadComplete );
			}

			private void Start()
			{
			}
			
			private void OnScreenLoadComplete( ScreenLoadComplete evt, System.Object target )
			{
				_interactivityMgr.Initialize();
			}
		
			/// <summary>
			/// Waits each frame until GameStateManager exists, then only asserts that a user proxy
			/// is available.
			/// </summary>
			private IEnumerator LoadCharacters()
			{
				while( !GameStateManager.Initialized )
				{
					yield return null;
				}
			
				GameStateManager gsm = GameStateManager.Instance;

				GameStateProxy user = gsm.GetGameStateProxy(TeamType.User);

				bool validUser = ( user != null );
				Debug.Assert(validUser, "Can't get User Game State Proxy!");
			}

			/// <summary>
			/// Besides clearing the singleton, this destroys the static stadium and interactivity
			/// objects, so a new instance has to run LoadInteractivity again.
			/// </summary>
			private void OnDestroy()
			{
				EventManager.RemoveListener<ScreenLoadComplete>( OnScreenLoadComplete );

				_instance = null;
				Destroy( StadiumRootObject );
				StadiumRootObject = null;
				Destroy( _interactivityMgrGO );
				_interactivityMgrGO = null;
				_interactivityMgr = null;
			}

			/// <summary>
			/// Appends the input for this moment. From here on, AddSelectedPlayer, FindCanAddPlayer
			/// and StartInteraction work on this entry as the newest one.
			/// </summary>
			private IEnumerator SelectAndPresentCards( MomentState momentState )
			{
				MatchFlowData matchFlowData = GetMatchFlowData();
			
				MatchFlowData.MomentRule rule = matchFlowData.MomentRules[momentState.Moment];

				InteractivityInputData inputData = new InteractivityInputData();

				_state.InteractiveInputData.Add( inputData );

				inputData.Moment = momentState.Moment;
				
				// Pass to MFUI or dev interface to operate any card selection
				if( CardSelectBegin != null )
				{
					// A UI or developer handler can select cards while this coroutine waits for it
					// to finish.
					yield return StartCoroutine( CardSelectBegin( momentState.Moment, rule ) );
				}
				// Any slots the handler left empty are filled one per frame with the moment's
				// first preset player until the rule's PlayerCount is reached. Each pass goes
				// through AddSelectedPlayer, so PlayerSelected fires for these too.
				while( inputData.SelectedPlayers.Count < rule.PlayerCount )
				{
					AddSelectedPlayer( momentState.SelectedPlayers[0] );
					
					yield return null;
				}
				if( CardSelectEnd != null )
				{
					CardSelectEnd();
				}
				
				// Opponents are not picked interactively: they are copied from the moment state,
				// and OpponentSelected fires once for each of them.
				inputData.SelectedOpponents.Clear();
				inputData.SelectedOpponents.AddRange( momentState.SelectedOpponenents );
				foreach(PlayerData p in inputData.SelectedOpponents)
				{
					if( OpponentSelected != null )
					{
						OpponentSelected( p );
					}
				}

				inputData.PlayerSkill = momentState.PlayerSkillsTotal;
				inputData.OpponentSkill = momentState.OpponentSkillsTotal;

				if( DeltaChanged != null )
				{
					DeltaChanged( inputData.PlayerSkill, inputData.OpponentSkill );
				}
			}
		
			/// <summary>
			/// Builds the team minus the selected players. List.Remove drops only the first equal
			/// entry, so each selection removes one roster entry.
			/// </summary>
			private static void AddUnselectedPlayers( List<PlayerData> unselectedPlayers, List<PlayerData> team, List<PlayerData> selectedPlayers )
			{
				unselectedPlayers.AddRange( team );
			
				foreach( PlayerData p in selectedPlayers )
				{
					unselectedPlayers.Remove( p );
				}
			}
		
			/// <summary>
			/// Fills the newest input with team names, unselected players, current score and
			/// timing, then starts the interactive game. The game reports back through OnComplete,
			/// and the loop below polls that flag each frame.
			/// </summary>
			private IEnumerator StartInteraction( MatchFlowData.Moment m, int momentIndex, int numMoments, int numOvertimeMoments, int momentTimeSeconds )
			{
				if( InteractionBegin != null )
				{
					InteractionBegin();
				}

				bool interactionComplete = false;
				bool result = false;
			
				Action<bool> cb = ( bool _result ) => 
				{
					interactionComplete = true;
					result = _result;
				};

				InteractivityInputData inputData = _state.InteractiveInputData.Last();
				inputData.OnComplete = cb;
				inputData.playerTeamName = GetTeam(TeamType.User).userTeam.name;
				inputData.opponentTeamName = GetTeam(TeamType.Opponent).userTeam.name;
				inputData.MomentIndex = momentIndex;
				inputData.NumMoments = numMoments;
				inputData.NumOvertimeMoments = numOvertimeMoments;
				inputData.InteractiveTutorialKey = this._state.InteractiveTutorialKey;

				AddUnselectedPlayers( inputData.Players, _state.PlayerTeam, inputData.SelectedPlayers );
				AddUnselectedPlayers( inputData.Opponents, _state.OpponentTeam, inputData.SelectedOpponents );

				int playerScore, opponentScore;
				// This is the score before the moment; it is shown in the game and sent in the
				// moment analytics.
				_state.GetScores(out playerScore, out opponentScore);

				inputData.playerScore = playerScore;
				inputData.opponentScore = opponentScore;

				inputData.MomentTimeSeconds = momentTimeSeconds;

				SendMatchFlowMomentAnalytics(inputData, momentIndex);

				_interactivityMgr.StartNewGame( inputData );

				while( !interactionComplete )
				{
					yield return null;
				}
			
				_state.GetScores( out playerScore, out opponentScore );
				Debug.Log("Current score is '" + playerScore + " - " + opponentScore + "', result is '" + result + "'");

				MatchFlowData matchFlowData = GetMatchFlowData();
				// MatchFlowData turns the moment and its outcome into one signed entry. Adding it
				// here is what makes this moment count in every later GetScores call.
				int score = matchFlowData.GetScore( m, result );
				_state.Score.Add( score );

				_state.GetScores( out playerScore, out opponentScore );
			
				if( ScoreChanged != null )
				{
					ScoreChanged( playerScore, opponentScore );
				}

				Debug.Log("New score is '" + playerScore + " - " + opponentScore + "'");

				// A successful moment adds one to the achievement stat named by the moment's
				// result binding. This is skipped when the game state manager is missing.
				if( GameStateManager.Initialized && result )
				{
					TransformApi.UpdateClientAchievementStateInput input;
	
					input.amount = 1;
					input.path = new string[] { "Matchflow", SportsData.MatchFlowData.MomentResultBindings[m].ToString() };
					input.stat = ClientAchievementStat.Sum;
					GameStateManager.Instance.DoTransform<TransformApi.UpdateClientAchievementStateInput>(TransformApi.IncrementClientAchievementStat, input);
				}

				if( StateChanged != null )
				{
					StateChanged( m, result );
				}

				if( InteractionEnd != null )
				{
					InteractionEnd();
				}
			}

			/// <summary>
			/// Plays the whole match: set-up, regulation moments, optional overtime, the quit
			/// penalty, end events and analytics, then cleanup and exit. Sync on pause is disabled
			/// for the whole match and enabled again at the very end.
			/// </summary>
			private IEnumerator BeginMatchFlow( MomentState[] momentStates, int numMoments, int numOvertimeMoments )
			{
				EventManager.Raise( new DisableSyncOnPauseEvent() { Reason = "MatchFlow" } );
				SetUserQuit( false );

				ToggleParticleSystem.Stop("AmbientDust");
				
				if( MatchBegin != null )
				{
					MatchBegin( GetTeam(TeamType.User).userTeam, GetTeam(TeamType.Opponent).userTeam );
				}
			
				MatchFlowData matchFlowData = GetMatchFlowData();

				System.GC.Collect();

				
				// Records whether the stadium was already active, so cleanup can put it back the
				// way it was.
				var stadiumWasActive = StadiumRootObject.activeSelf;
				
				if( !_interactivityMgrGO.activeSelf )
				{
					_interactivityMgrGO.SetActive(true);
				}
				
				if( !StadiumRootObject.activeSelf )
				{
					StadiumRootObject.SetActive( true );
				}

				if( UIBackgroundCameraManagerBehaviour.Instance != null )
				{
					UIBackgroundCameraManagerBehaviour.Instance.SetInteractivityState( true );
				}

				_interactivityMgr.SetupWeather();

				yield return CoroutineManager.StartCoroutine( _interactivityMgr.StartStadiumEntrancePresentation() );

				for( int i = 0; i < numMoments; ++i )
				{
					int momentTimeSeconds = momentStates[i].MomentTime;
					// Moments past the regulation count reuse the time of the last regulation
					// moment. For example, with RegulationMomentCount 4, moment index 5 uses
					// momentStates[3].MomentTime.
					if( i >= matchFlowData.RegulationMomentCount )
					{
						momentTimeSeconds = momentStates[ matchFlowData.RegulationMomentCount - 1 ].MomentTime;
					}

					if( TimeChanged != null )
					{
						TimeChanged( momentTimeSeconds );
					}

					var m = momentStates[i].Moment;

					Debug.Log( "Matchflow: Begin momement '" + m + "'" );

					if( i == numMoments - 1 && LastMomentBegin != null )
					{
						LastMomentBegin();
					}
					yield return CoroutineManager.StartCoroutine( SelectAndPresentCards( momentStates[i] ) );
					if( i == numMoments - 1 && LastMomentEnd != null )
					{
						LastMomentEnd();
					}

					// Each moment fully finishes card selection and then the interaction before
					// the next one starts.
					yield return CoroutineManager.StartCoroutine( StartInteraction( m, i, numMoments, numOvertimeMoments, momentTimeSeconds ) );

					// A moment that has been played is removed from the shared tutorial set, so
					// its tutorial does not run again.
					if( InteractivityManager.tutorialMoments != null  && InteractivityManager.tutorialMoments.Contains( m ) )
					{
						InteractivityManager.tutorialMoments.Remove( m );
					}

					// Quitting ends the loop right after the current moment and skips overtime.
					// The index is not advanced for the moment that was quit.
					if( bUserQuit )	break;
					else
					{
						_curMomentIndex++;
					}
				}

				bool InInteractivityTutorial = false;
				bool bIsPlayerAtDisadvantage = false;

				int plrScore = 0, oppScore = 0;
			
				bIsPlayerAtDisadvantage = IsPlayerAtDisadvantage();



				if( !bUserQuit )
				{

					// Overtime runs on a tie (total zero), when forced, or when the player is
					// behind by fewer than 7. For example, 7-14 plays overtime but 0-14 does not.
					// It also needs numOvertimeMoments above zero.
					if( _state.GetTotalScore() == 0 || _state.ForceOvertimeDbg || InInteractivityTutorial || bIsPlayerAtDisadvantage )
					{
						if( numOvertimeMoments > 0 )
						{
							// Overtime UI events fire only for a tie or a forced overtime; for a
							// player at a disadvantage the moments are presented as normal timed
							// moments.
							if( OvertimeBegin != null && !InInteractivityTutorial && !bIsPlayerAtDisadvantage ) 
							{
								_state.GetScores(out plrScore, out oppScore);	
								OvertimeBegin( plrScore , oppScore);
							}
							Debug.Log("Matchflow: Begin overtime");
							for( int i = 0; i < numOvertimeMoments; ++i )
							{
								// Incremented before each overtime moment, so after four
								// regulation moments the first overtime moment sees 5.
								_curMomentIndex++;
								
								// Overtime setups follow the regulation ones in the same array, so
								// entry numMoments + i is read here.
								var momentState = momentStates[numMoments + i];
								int momentTimeSeconds = momentState.MomentTime;
								if(InInteractivityTutorial || bIsPlayerAtDisadvantage)
								{
									momentTimeSeconds = momentStates[numMoments - 1].MomentTime;
									if( TimeChanged != null )
									{
										TimeChanged(momentTimeSeconds);
									}
								}
								else if( OvertimeTimeChanged != null )
								{
									OvertimeTimeChanged();
								}
								var m = momentState.Moment;
								Debug.Log( "Begin overtime momement '" + m + "'" );
								yield return CoroutineManager.StartCoroutine( SelectAndPresentCards( momentState ) );
								yield return CoroutineManager.StartCoroutine( StartInteraction( m, numMoments + i, numMoments, numOvertimeMoments, momentTimeSeconds ) );

								if( InteractivityManager.tutorialMoments != null && InteractivityManager.tutorialMoments.Contains( m ) )
								{
									InteractivityManager.tutorialMoments.Remove( m );
								}

							}

							if( OvertimeEnd != null && !InInteractivityTutorial && !bIsPlayerAtDisadvantage )
							{
								OvertimeEnd();
							}
						}
					}		
				}


				// A quit replaces all moment entries with three -7 entries, so the match reads
				// 0-21 and GetMatchResult reports a loss.
				if( bUserQuit )
				{
					_state.Score.Clear();

					int quit_score_add = -7; //major points penalty

					_state.Score.Add( quit_score_add );
					_state.Score.Add( quit_score_add );
					_state.Score.Add( quit_score_add );

					// The game state's result drops the moments played too (a new one from the match
					// input), so it is written as the loss of an aborted match, not scored from them.
					MatchInputData quitInput = GetTeam(TeamType.User).GetDocument<MatchInputData>();
					GameStateManager.Instance.DoTransform( TransformApi.UpdateMatchInputData, new TransformApi.MatchInputUpdateParams() { MomentData = quitInput.MomentData, wasSimulated = quitInput.wasSimulated } );
				}

				// The first match, played or quit, marks the interactivity tutorial as complete.
				if(!TutorialManagerBehaviour.IsTutorialComplete(INTERACTIVITY_LEVEL_NAME))
				{
					TutorialManagerBehaviour.CompleteTutorial(INTERACTIVITY_LEVEL_NAME);
				}

				if( MatchEnd != null )
				{
					MatchEnd();
				}

				// Sent before cleanup, while _state still holds the final scores.
				SendMatchFlowMatchEndAnalytics();
				
				
				EventManager.Raise( new MatchFlowEvent.EndMatch() );
				
				_curMomentIndex = 0;
				
				if(MATCH_END_WAIT_TIME > 0.0f)
				{
					yield return new WaitForSeconds(MATCH_END_WAIT_TIME);
				}

				// Cleanup runs in reverse order of set-up: the stadium is deactivated only if it
				// started inactive, then the manager root, then unused assets are unloaded.
				_interactivityMgr.MatchFlowOverCleanup();

				if( !stadiumWasActive )
				{
					StadiumRootObject.SetActive( false );
				}
			
				_interactivityMgrGO.SetActive(false);	

				GC.Collect();
				yield return Resources.UnloadUnusedAssets();

				if( UIBackgroundCameraManagerBehaviour.Instance != null )
				{
					UIBackgroundCameraManagerBehaviour.Instance.SetInteractivityState( false );
				}

				// Without a MatchExit handler, the match exit helper is called with the final
				// score.
				if( MatchExit != null )
				{
					MatchExit();
				}
				else
				{
					Debug.Assert( MatchFlowBehaviour.Initialized );
					
					_state.GetScores( out plrScore, out oppScore );
					MatchFlowUIBehaviour.MatchExitHelper(plrScore, oppScore, true, false, true);

					EventManager.Raise(new ResumeCharacterModelDownloadsEvent());
				}

				EventManager.Raise( new EnableSyncOnPauseEvent() { Reason = "MatchFlow" } );
			}

			/// <summary>
			/// The rating differential is cast to int, so a fractional part is dropped. For
			/// example, 12.8 is sent as 12.
			/// </summary>
			public void SendMatchFlowMatchStartAnalytics()
			{
				float teamRatingDifferential = GetTeamRatingDifferential();
				SportsData.Analytics.AddEventDataInt("TeamRatingDifferential", (int)teamRatingDifferential);

				SportsData.Analytics.SendEventWithDefaults("game.gamestart");
			}

			private void SendMatchFlowMatchEndAnalytics()
			{
				int playerScore; int opponentScore;
				GetScores(out playerScore, out opponentScore);

				float teamRatingDifferential = GetTeamRatingDifferential();

				SportsData.Analytics.AddEventDataInt("TeamRatingDifferential", (int)teamRatingDifferential);
				SportsData.Analytics.AddEventDataInt("PlayerScore", playerScore);
				SportsData.Analytics.AddEventDataInt("OpponentScore", opponentScore);
				SportsData.Analytics.AddEventDataString("Result", GetMatchResult().ToString());
				SportsData.Analytics.SendEventWithDefaults("game.gamecomplete");
			}

			public void SendTournamentMatchStartAnalytics()
			{
				GameStateProxy proxy = GameStateManager.Instance.GetGameStateProxy(TeamType.User);

				// Reads the user's lineup and reports the ids of players that have an event point
				// boost, as a JSON array string.
				List<PlayerData> lineup = proxy.players[proxy.userTeam.lineup.players];

				MatchInputData matchData = proxy.GetDocument<MatchInputData>();
				Analytics.AddEventDataString("Tournament", matchData.TournamentID);

				List<string> boostedCards = new List<string>();
				foreach (PlayerData player in lineup)
				{
					float eventBoostStrength = 0.0f;
					bool isBoosted = player.GetEventPointBoostValue(out eventBoostStrength);
					if (isBoosted)
					{
						boostedCards.Add(player._id);
					}
				}
				
				string jsonIDs = JsonConvert.SerializeObject(boostedCards);
				Analytics.AddEventDataString("BoostedPlayers", jsonIDs);
				
				Analytics.SendEventWithDefaults("game.tournament.PreMatch");
			}

			/// <summary>
			/// Multipliers are sent as rounded percentage increases. For example, an EventBonus of
			/// 1.25 is sent as 25 and 1.0 is sent as 0.
			/// </summary>
			public void SendTournamentMatchEndAnalytics(string tournamentID, TransformApi.WriteMatchResultsOutParams outParams)
			{
				Analytics.AddEventDataString("Tournament", tournamentID);
				Analytics.AddEventDataInt("WinStreak", outParams.WinStreak);
				Analytics.AddEventDataInt("EventBoost", Mathf.RoundToInt((outParams.EventBonus - 1.0f) * 100.0f));
				Analytics.AddEventDataInt("EnergyOverChargePercentIncrease", Mathf.RoundToInt((outParams.EnergyOverChargeMultiplier - 1.0f) * 100.0f));
				
				Analytics.SendEventWithDefaults("game.tournament.PostMatch");
			}

			/// <summary>
			/// Compares only the totals. Any win is reported as WinRegulation, even when it came
			/// from overtime, and equal totals, including 0-0, give Draw.
			/// </summary>
			public MatchResult GetMatchResult()
			{
				int playerScore; int opponentScore;
				GetScores(out playerScore, out opponentScore);

				MatchResult result = MatchResult.Draw;

				if (playerScore > opponentScore)
				{
					result = MatchResult.WinRegulation;
				}
				else if (opponentScore > playerScore)
				{
					result = MatchResult.Loss;
				}
				else
				{
					result = MatchResult.Draw;
				}
				return result;
			}

			/// <summary>
			/// User rating minus opponent rating, each computed from that side's team and its
			/// lineup players. A positive value means the user's team is rated higher.
			/// </summary>
			public float GetTeamRatingDifferential()
			{
				GameStateProxy playerTeam = GameStateManager.Instance.GetGameStateProxy(TeamType.User);
				float playerTeamRating = TeamDataExtensions.CalculateTeamRating(GetTeam(TeamType.User).userTeam, playerTeam.players[playerTeam.userTeam.lineup.players]);

				GameStateProxy opponentTeam = GameStateManager.Instance.GetGameStateProxy(TeamType.Opponent);
				float opponentTeamRating = TeamDataExtensions.CalculateTeamRating(GetTeam(TeamType.Opponent).userTeam, opponentTeam.players[opponentTeam.userTeam.lineup.players]);

				float rtd = playerTeamRating - opponentTeamRating;
				return rtd;
			}

			/// <summary>
			/// True only when the player trails by 1 to 6 points. For example, 3-7 gives true,
			/// while 0-7 and 7-7 give false.
			/// </summary>
			public bool IsPlayerAtDisadvantage()
			{
				bool bIsAtDisadvantage = false;
				int plrScr, oppScr;							
				_state.GetScores(out plrScr, out oppScr);
				if( (plrScr < oppScr) && ( oppScr - plrScr < 7 ) ) bIsAtDisadvantage = true;
				else bIsAtDisadvantage = false;
				return bIsAtDisadvantage;
			}

			/// <summary>
			/// Needs at least one selected player and one selected opponent in the input, because
			/// index 0 of both lists is read.
			/// </summary>
			private void SendMatchFlowMomentAnalytics(InteractivityInputData momentInputData, int momentCount)
			{
				var momentAnalytics = new MatchFlowMomentAnalytics();

				GetScores(out momentAnalytics.MyScore, out momentAnalytics.OpponentScore);
				momentAnalytics.MomentNumber = momentCount;
				momentAnalytics.MomentType = momentInputData.Moment;
				momentAnalytics.PlayerSkillDifferential = momentInputData.PlayerSkill - momentInputData.OpponentSkill;
				momentAnalytics.UserSelectionStrengthInDeck = GetCardStrengthRankInTeam(momentInputData.SelectedPlayers[0], momentInputData.Players);
				momentAnalytics.OpponentSelectionStrengthInDeck = GetCardStrengthRankInTeam(momentInputData.SelectedOpponents[0], momentInputData.Opponents);
				momentAnalytics.ChosenCard = new Analytics_CardData(momentInputData.SelectedPlayers[0]);

				string jsonData = string.Empty;
				jsonData = JsonConvert.SerializeObject(momentAnalytics);

				SportsData.Analytics.AddEventDataString("MatchFlowMomentAnalyticsData", jsonData);
				SportsData.Analytics.SendEventWithDefaults("game.matchflow");
			}

			/// <summary>
			/// Counts the other teammates whose skill is strictly higher, so 0 means the strongest
			/// card. For example, skill 50 against 60, 70 and 40 gives 2. Players are compared by
			/// reference.
			/// </summary>
			private static int GetCardStrengthRankInTeam(PlayerData myPlayer, List<PlayerData> teamPlayers)
			{
				int mySkill = myPlayer.GetSkillValue();

				int cardStrengthRank = 0;

				foreach (var player in teamPlayers)
				{
					if (player != myPlayer && player.GetSkillValue() > mySkill)
					{
						cardStrengthRank++;
					}
				}

				return cardStrengthRank;
			}
		}
	}
}
