using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SportsData;
using Sky;

namespace dalnevex.soccer
{
	/// <summary>
	/// Owns the tuning and the player's game state. LoadTuning brings the tuning cache up to date
	/// with the server and reads it; LoadGameState gets the team's state from the server, or creates
	/// a new team when the install has none. Every change to the state is a TransformApi transform
	/// run through DoTransform, recorded by the TransformManager and sent to the server by the
	/// TransactionManager. Ready (Initialized) once both tuning and state are loaded.
	/// </summary>
	public class GameStateManager : Manager<GameStateManager>, IGameStateManager
	{
		private static TestGameStateManager _testInstance;

		/// <summary>
		/// The running game's manager once it is ready; before that (a screen or view used without
		/// the boot) a test manager with a debug team.
		/// </summary>
		public static IGameStateManager SafeInstance
		{
			get
			{
				if (Initialized)
					return Instance;

				if (_testInstance == null)
					_testInstance = new TestGameStateManager();
				return _testInstance;
			}
		}

		public ITuningData tuning { get; set; }

		/// <summary>
		/// The matchmaker's data of the current match, given with the opponent's state.
		/// </summary>
		public JObject MatchmakingMatchData { get; private set; }

		private GameStateData _gameState;
		private ApiParams _apiParams;
		private GameStateProxy _userProxy;
		private GameStateProxy _opponentProxy;
		private TransformManager _transformManager;

		/// <summary>
		/// Records the transforms SendCurrentTransactionToServer sends; models that run transforms of their own use it.
		/// </summary>
		public TransformManager TransformManager { get { return _transformManager; } }
		private TransactionManager _transactionManager = new TransactionManager();

		/// <summary>
		/// Reasons given by the flows that have turned syncing on pause off; on while empty.
		/// </summary>
		private HashSet<string> _syncOnPauseDisabledBy = new HashSet<string>();

		protected override bool IsInitialized()
		{
			return tuning != null && _gameState != null;
		}

		public override void Init()
		{
			_transactionManager.Init();
			SkyApiSports.OnError = OnServerError;
			EventManager.AddListener<DisableSyncOnPauseEvent>(OnDisableSyncOnPause);
			EventManager.AddListener<EnableSyncOnPauseEvent>(OnEnableSyncOnPause);
		}

		public override void OnDestroy()
		{
			EventManager.RemoveListener<DisableSyncOnPauseEvent>(OnDisableSyncOnPause);
			EventManager.RemoveListener<EnableSyncOnPauseEvent>(OnEnableSyncOnPause);
			if (SkyApiSports.OnError == OnServerError)
				SkyApiSports.OnError = null;
			_transactionManager.Reset();
			LongLivedConnection.Stop();
		}

		/// <summary>
		/// Sends what was changed before the app goes to the background, unless a flow that pauses
		/// the app itself (ad, video, purchase) has turned that off.
		/// </summary>
		public override void OnApplicationPause(bool enteringPause)
		{
			if (enteringPause && _syncOnPauseDisabledBy.Count == 0 && _transformManager != null)
			{
				SendCurrentTransactionToServer("OnPause");
			}
		}

		private void OnDisableSyncOnPause(DisableSyncOnPauseEvent evt, object target)
		{
			_syncOnPauseDisabledBy.Add(evt.Reason ?? string.Empty);
		}

		private void OnEnableSyncOnPause(EnableSyncOnPauseEvent evt, object target)
		{
			_syncOnPauseDisabledBy.Remove(evt.Reason ?? string.Empty);
		}

		private void OnServerError(SkyApiSports.ErrorCode code, JObject response)
		{
			_transactionManager.ShowServerErrorMessageBox(code, response);
		}

		#region Loading

		/// <summary>
		/// Asks the server which tuning sections changed since they were cached, fetches those into
		/// the cache under Application.persistentDataPath, then reads every cached section. Without
		/// an answer from the server the cached tuning is used.
		/// </summary>
		public IEnumerator LoadTuning()
		{
			TuningCache cache = TuningCache.Instance;
			cache.Init();
			cache.PreloadCachedTuningFromDisk();

			int error = 1;
			JObject sections = null;
			yield return SkyApiSports.GetAllTuningData(true, (e, s, upgrade) =>
			{
				error = e;
				sections = s;
				if (upgrade != null)
					Debug.LogWarning("Upgrade required: " + upgrade.message + " " + upgrade.link);
			});

			if (error == 0 && sections != null)
			{
				List<string> changed = cache.tuningDBDocInfo.Compare(sections);
				if (changed.Count > 0)
				{
					JObject docs = null;
					yield return SkyApiSports.GetTuningData(true, changed, (e, response) =>
					{
						if (e == 0)
							docs = response;
					});

					if (docs != null)
					{
						bool written = false;
						cache.WriteTuningDocs(docs, () => written = true);
						while (!written)
							yield return null;
					}
				}
			}

			cache.LoadCachedTuningFromDisk();
			tuning = cache.tuningData;
		}

		/// <summary>
		/// Gets the install's team from the server, or creates a new team when it has none, and runs
		/// the session-start transforms; the transaction is sent at once. Without an answer from the
		/// server nothing is loaded.
		/// </summary>
		public IEnumerator LoadGameState()
		{
			int error = 1;
			GameStateData serverState = null;
			yield return SkyApiSports.GetServerGameState((e, state) =>
			{
				error = e;
				serverState = state;
			});

			if (error != 0)
			{
				Debug.LogWarning("GameStateManager: no game state from the server (error " + error + ")");
				yield break;
			}

			bool newTeam = serverState == null || serverState.IsEmpty();
			LongLivedConnection.SetKeepAlive(true);

			if (newTeam)
			{
				SetGameState(GameStateData.CreateEmpty());
				DoTransform(TransformApi.CreateNewTeam, new TransformApi.CreateNewTeamParams());
			}
			else
			{
				SetGameState(serverState.InitDocs(tuning));
			}

			DoTransform(TransformApi.IncrementSessionNumber);
			DoTransform(TransformApi.UpdateLastSeenVersion, new TransformApi.UpdateLastSeenVersionParams { version = SkyConfig.version });
			DoTransform(TransformApi.UpdateTimeZone, new TransformApi.UpdateTimeZonenParams { clientTime = new SportsTimeTicks(DateTime.Now) });

			// A new team's long-lived connection starts when the server accepts its creation
			// (SkyApiSports.SubmitTransaction).
			SendCurrentTransactionToServer(newTeam ? "CreateNewTeam" : "SessionStart");

			if (!newTeam)
				LongLivedConnection.Start(GetLocalTeamId());
		}

		private void SetGameState(GameStateData state)
		{
			_gameState = state;
			_apiParams = new ApiParams();
			_apiParams.tuning = tuning;
			_apiParams.tuningSignature = TuningCache.Instance.tuningSignature;
			_transformManager = new TransformManager(_gameState, _apiParams);
			// The screens read the state through the proxy; its own parameters keep those reads
			// (and reward previews) out of the transaction, which only the transforms mark.
			ApiParams viewParams = new ApiParams();
			viewParams.tuning = tuning;
			viewParams.tuningSignature = _apiParams.tuningSignature;
			viewParams.consumeIds = false;
			_userProxy = new GameStateProxy(_gameState, viewParams);
			// Until a match sets one, the opponent is an empty team's state (the server's
			// matchmaker builds opponents with its match flow context).
			_opponentProxy = new GameStateProxy(GameStateData.CreateEmpty(), viewParams);
		}

		#endregion

		#region IGameStateManager

		public GameStateProxy GetGameStateProxy(TeamType t = TeamType.User)
		{
			if (t == TeamType.Opponent)
				return _opponentProxy;

			return _userProxy;
		}

		public string GetLocalTeamId()
		{
			return _gameState != null ? _gameState._id : null;
		}

		public TeamData GetMyTeamData()
		{
			return _userProxy != null ? _userProxy.userTeam : null;
		}

		public TeamData GetTeam(string id)
		{
			if (_userProxy != null && _userProxy.id == id)
				return _userProxy.userTeam;

			if (_opponentProxy != null && _opponentProxy.id == id)
				return _opponentProxy.userTeam;

			return null;
		}

		#endregion

		/// <summary>
		/// The opponent of the next match; its proxy is read with GetGameStateProxy(TeamType.Opponent),
		/// and the team's state keeps it (OpponentTeamState) for the match's rolls.
		/// </summary>
		public void SetOpponentState(GameStateData opponentState, JObject matchmakingMatchData)
		{
			var apiParams = new ApiParams();
			apiParams.tuning = tuning;
			_opponentProxy = opponentState != null ? new GameStateProxy(opponentState, apiParams) : null;
			MatchmakingMatchData = matchmakingMatchData;
			if (opponentState != null)
				DoTransform(TransformApi.SetOpponentTeamState, new TransformApi.SetOpponentTeamStateParams(TeamTemplate.FromGameState(opponentState), matchmakingMatchData));
		}

		public int GetDataVersion()
		{
			return _gameState != null ? _gameState.DataVersion : GameStateData.CURRRENT_DATA_VERSION;
		}

		/// <summary>
		/// Takes the private code the server gave the team.
		/// </summary>
		public void UpdateTeamPrivateCode(string privateCode)
		{
			_userProxy.user.privateCode = privateCode;
		}

		#region Transforms

		public void DoTransform(Action<ApiParams, GameStateData> transform)
		{
			_transformManager.DoTransform(transform);
		}

		public void DoTransform<P>(Action<ApiParams, GameStateData, P> transform, P p) where P : TransformApi.IParams
		{
			_transformManager.DoTransform(transform, p);
		}

		public R DoTransformWithResult<R, P>(Func<ApiParams, GameStateData, P, R> transform, P p) where P : TransformApi.IParams
		{
			return _transformManager.DoTransformWithResult(transform, p);
		}

		/// <summary>
		/// Sends the transforms made since the last send; true when they were sent now.
		/// clientCallback gets the server's verdict: error, valid and the transaction id.
		/// </summary>
		public bool SendCurrentTransactionToServer(string postReason, bool retry = true, Action<int, bool, string> clientCallback = null)
		{
			return _transactionManager.SendToServer(_transformManager, postReason, retry, clientCallback);
		}

		#endregion
	}
}
