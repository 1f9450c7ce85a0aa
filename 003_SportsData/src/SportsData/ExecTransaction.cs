/*
 * Checks a client-submitted transaction by replaying its transforms on the server and comparing
 * the result with the state the client reports. AcceptCallback deserializes a TransactionData from
 * the stream and may override its tuning. It then hands the transaction to DoTransaction, which
 * runs Validate and packs the outcome, timings and logs into a response dictionary that is
 * serialized back to the writer. For each transform, Validate subscribes team-filtered analytics
 * handlers to static game events, calls Execute to invoke the named TransformApi method by
 * reflection, and then unsubscribes. GameStateComparison and DeepCompare then walk the client and
 * server JSON trees, logging differences into one shared CompareResult.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using dortelor.tech;

namespace SportsData
{
	public static class ExecTransaction
	{
		/// <summary>
		/// Returns the directory holding the executing assembly, converting its CodeBase URI to an
		/// unescaped local path first so escaped characters such as %20 become real ones.
		/// </summary>
		public static string GetAssemblyPath()
		{
		  string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
		  UriBuilder uri = new UriBuilder(codeBase);
		  string path = Uri.UnescapeDataString(uri.Path);
		  string dir = Path.GetDirectoryName(path);
		  Console.WriteLine("ExecTransaction::GetAssemblyPath " + dir);
		  return dir;
		}

		public static ITuningData tuning;

		/// <summary>
		/// Reads a TuningData from a JSON file with the shared reader settings and returns null
		/// when the file does not exist; the result is typed object so it can be passed straight to
		/// AcceptCallback.
		/// </summary>
		public static object LoadTuning (string filename) {
			object tuningAsObject = null;
			if (File.Exists(filename)) {
				var deserialier = JsonSerializer.Create(SerializerSettings.ReaderSettings);
				using (var sReader = new StreamReader(filename))
				using (var reader = new JsonTextReader(sReader))
				{
					tuningAsObject = deserialier.Deserialize<TuningData>(reader);
				}
			}
			return tuningAsObject;
		}

		/// <summary>
		/// Handles one request: the reader supplies a JSON TransactionData, and the response
		/// dictionary is written as JSON to the writer. A non-null tuningDataAsObject must be a
		/// TuningData, and it replaces the tuning sent with the transaction.
		/// </summary>
		public static void AcceptCallback(StreamReader streamReader, StreamWriter streamWriter, object tuningDataAsObject)
		{
			var deserializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);

			// Times only deserialization and the tuning override; the result is added to LogData
			// as DeserializeTime.
			var sw = Stopwatch.StartNew();
			JsonReader reader = new JsonTextReader(streamReader);
			var transaction = deserializer.Deserialize<TransactionData>(reader);
			if (tuningDataAsObject != null) {
				transaction.ApiParams.tuning = (TuningData)tuningDataAsObject;
			}
			sw.Stop();

			var responce = DoTransaction(transaction, deserializer, streamReader, streamWriter);
			object logdata;
			// LogData is only in the response when validation ran without throwing, so error
			// responses skip these timing lines.
			if (responce.TryGetValue("LogData", out logdata))
			{
				var logDict = (hhDictionary<string, object>)logdata;
				logDict ["DeserializeTime"] = sw.ElapsedMilliseconds;
				Console.WriteLine ("DeserializeTime: {0}", logDict ["DeserializeTime"]);
				Console.WriteLine ("TransactionTime: {0}", logDict ["TransactionTime"]);
			}

			// The response is written without type names, and null and default-valued object
			// members are omitted.
			var settings = SerializerSettings.CreateWriterInstance(TypeNameHandling.None,
			                                       System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple,
			                                       NullValueHandling.Ignore,
			                                       DefaultValueHandling.Ignore);
			var serializer = JsonSerializer.Create(settings);
			JsonWriter writer = new JsonTextWriter(streamWriter);
			serializer.Serialize(writer, responce);
		}


		/// <summary>
		/// Runs Validate and turns its result, or any exception it throws, into a response
		/// dictionary, and never returns null. logData is shared with Validate, Execute and the
		/// event handlers, so on non-error paths everything they record ends up under the "LogData"
		/// key.
		/// </summary>
		private static hhDictionary<string, object> DoTransaction(TransactionData transaction, JsonSerializer deserialier, StreamReader streamReader, StreamWriter streamWriter) 
		{
			var responceTime = Stopwatch.StartNew();
			hhDictionary<string, object> responce = null;
			var logData = new hhDictionary<string, object>();

			var compareResult = new TransformApi.CompareResult();
			// Captured so the console writer can be restored after validation, whatever the
			// transforms did to Console.Out.
			var origOutStream = Console.Out;
			foreach (var st in transaction.Transforms) {
				Console.Write ("{0}[{1}],", st.Method, st.Sequence);
			}
			Console.WriteLine(string.Empty);
			try
			{
				// Stays Error_Unknown only if Validate throws, and in that case the outer catch
				// replaces the whole response.
				var validateResult = ValidationResult.Error_Unknown;
				try
				{
					validateResult = transaction.Validate(compareResult, logData);
				}
				finally
				{
					Console.SetOut(origOutStream);
				}
				var valid = validateResult == ValidationResult.Valid;
				// teamid comes from the client-sent ResultState, not from the replayed state.
				responce = new hhDictionary<string, object> {
					{ "valid", valid },
					{ "validation_result", validateResult },
					{ "teamid", transaction.ResultState._id },
					{ "LogData", logData}
				};

				if (valid) 
				{
					// StartState is the object the transforms mutated in place, so it carries the
					// final server state with its advanced sequence.
					responce["state"] = transaction.StartState;
				}
				else if (logData.ContainsKey(TransformApi.CompareResult.Key))
				{
					// When a failed validation left a CompareResult in logData, its description
					// and details are copied to the top level of the response.
					responce["faildescription"] = compareResult.failDescription;
					responce[TransformApi.CompareResult.Key] = logData[TransformApi.CompareResult.Key];
				}
			}
			catch (Exception ex) 
			{
				// Exceptions thrown inside the transform method arrive wrapped by
				// MethodInfo.Invoke in a TargetInvocationException, so the inner exception carries
				// the useful type, message and stack trace.
				if (ex.InnerException != null)
				{
					responce = new hhDictionary<string, object> {
						{ "error", string.Format("SportsData Exception: {0}: {1}", ex.InnerException.GetType().ToString(), ex.InnerException.Message)},
						{ "exception", ex.InnerException.StackTrace }
					};
				}
				else
				{
					responce = new hhDictionary<string, object> {
						{ "error", "tranformengine exception: " + ex.Message},
						{ "exception", ex.StackTrace }
					};
				}
			}

			// ensure response is non-null
			if(responce == null) {
				responce = new hhDictionary<string, object>
				{
					{ "error", "null response" }
				};
			}
			
			if(responce.ContainsKey("error")) {
				Console.WriteLine("error: " + responce.@get("error",""));
				Console.WriteLine("exception: " + responce.@get("exception",""));
			}

			responceTime.Stop();
			// This is written after the response is built, but the response holds a reference to
			// logData. So on non-error paths the value still appears there, and AcceptCallback
			// reads it back.
			logData["TransactionTime"] = responceTime.ElapsedMilliseconds;

			Console.WriteLine (@"================================================");
			return responce;
		}

		private static void AddProfileInfo(string key, long timeInMs)
		{
		}

		/// <summary>
		/// Outcome of Validate; Valid is 0 and the error values follow in declaration order.
		/// </summary>
		public enum ValidationResult
		{
			Valid = 0,
			Error_Sequence,
			Error_NullGameState,
			Error_Compare,
			Error_Unknown,
		}

		/// <summary>
		/// Serializes subscribing and unsubscribing handlers on the static game events, so
		/// concurrent transactions don't race on the shared delegate fields.
		/// </summary>
		static readonly object analytics_event_hook_lock = new object();

		/// <summary>
		/// Invokes the public static TransformApi method named by transform.Method with Context,
		/// GameState, OpponentState when present, then Params in order. For example, an opponent
		/// plus two params gives a 5-entry argument array. Returns transform.GameState as changed
		/// in place, or null when no such method exists, which Validate treats as
		/// Error_NullGameState. The method's own return value is only logged.
		/// </summary>
		public static GameStateData Execute(this GameStateTransform transform, hhDictionary<string, object> logData)
		{
			var methodInfo = typeof(TransformApi).GetMethod(transform.Method);
			if(methodInfo != null){
				// Seeds the shared random generator and the context clock from client values, so
				// the server replay uses the same random state and time as the client did.
				transform.Context.r.SetState(transform.ClientState.randomState);
				transform.Context.time = transform.clientTime;
				transform.GameState.transformStateUID = transform.Context.time;
				// With validateTimeInPast false, only client times more than the energy tolerance
				// ahead of server time throw, and past times always pass. A
				// ServerTimeValidationException aborts the whole transaction through
				// DoTransaction's catch.
				ServerTime.ValidateClientTime(transform.Context.time, transform.Context.tuning.prices.EnergyBaseTimeTolerance, false);

				var totalParamCount = 2;
				if (transform.OpponentState != null) {
					totalParamCount += 1;
				}
				totalParamCount += transform.Params.Length;
				var methodParams = new object[totalParamCount];
				var i = 0;
				methodParams[i++] = transform.Context;
				methodParams[i++] = transform.GameState;
				if (transform.OpponentState != null) {
					methodParams[i++] = transform.OpponentState;
				}
				for(var j = 0; j < transform.Params.Length; j++)
				{
					methodParams[i++] = transform.Params[j];
				}
				Console.WriteLine ("Params:");
				for (i = 0; i < methodParams.Length; i++) {
					var p = methodParams [i];
					Console.WriteLine (p == null ? "null" : p.ToString());
				}
				Console.WriteLine ("EndParams");
				Console.WriteLine ("Invoking: " + transform.Method);
				using (new StopWatchProfile (logData, transform.Method)) {
					var retObj = methodInfo.Invoke (null, methodParams);
					// Non-null return values are appended, as JSON with the transform's name and
					// sequence, to a TransformResults list created on first use.
					if (retObj != null) {
						var logKey = "TransformResults";
						if (!logData.ContainsKey (logKey)) {
							logData [logKey] = new List<JObject> ();
						}
						var newLogObj = new JObject ();
						newLogObj ["Transform"] = transform.Method;
						newLogObj ["Sequence"] = transform.Sequence;
						newLogObj ["Result"] = JToken.FromObject (retObj);
						((List<JObject>)logData [logKey]).Add (newLogObj);
					}
					return transform.GameState;
				}
			}
			Console.WriteLine ("Method not found: {0}", transform.Method);
			return null;
		}

		/// <summary>
		/// Replays the transaction on the server. A null StartState is first replaced by an empty
		/// game state so later steps can rely on it, and its docs are then initialised with the
		/// transaction's tuning. compareResult is registered in logData up front so DoTransaction
		/// can report it for every failure below.
		/// </summary>
		public static ValidationResult Validate(this TransactionData transaction, TransformApi.CompareResult compareResult, hhDictionary<string, object> logData)
		{
			Console.WriteLine (">>>>>>> Begin Validate - Transaction ID {0}", transaction.id);
			var gameState = transaction.StartState;
			var privateId = "UnknownPrivateCode";
			// create a default origin document
			if(transaction.StartState == null)
			{
				gameState = GameStateData.CreateEmpty();
				transaction.StartState = gameState;
			}
			else
			{
				privateId = gameState.GetDocument<UserData>().privateCode;
			}
			transaction.StartState.InitDocs(transaction.ApiParams.tuning);
			compareResult.PrivateTeamCode = privateId;
			logData[TransformApi.CompareResult.Key] = compareResult;

			// The first transform must carry the next sequence number: a state at sequence 7
			// accepts only a first transform with sequence 8. Later transforms' sequences are not
			// checked. An empty Transforms list fails at this index and ends up as an exception
			// response.
			if(gameState != null && gameState.sequence + 1 != transaction.Transforms[0].Sequence)
			{
				compareResult.LogSequenceError(transaction.Transforms[0].Sequence, gameState.sequence + 1);
				Console.WriteLine ("FAIL client private code {0}\nTransaction ID {1}", privateId, transaction.id);
				return ValidationResult.Error_Sequence;
			}

			// move over constant values
			transaction.ApiParams.consumeIds = true;
			transaction.ApiParams.markDirtyDocs = true;
			// Dirty documents are deduplicated through DocumentEqualityComparer, by _id or, for
			// documents without one, by Type.
			transaction.ApiParams.dirtyDocs = new HashSet<Document>(new DocumentEqualityComparer());
			transaction.ApiParams.tuningSignature = transaction.TuningSignature;

			var settings = SerializerSettings.CreateWriterInstance(TypeNameHandling.None,
			                                                       System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple,
			                                                       NullValueHandling.Ignore,
			                                                       DefaultValueHandling.Ignore);
			var serializer = JsonSerializer.Create(settings);
			foreach(var gameStateTransform in transaction.Transforms)
			{
				// Every transform shares the same ApiParams and works on the current game state.
				gameStateTransform.GameState = gameState;
				gameStateTransform.Context = transaction.ApiParams;
				// Handlers are built per transform so their log entries carry this transform's
				// method and sequence. They only react to events whose team id equals this game
				// state's _id.
				var onPlayerAdded = CreateOnPlayerAddedFunc (serializer, logData, gameState._id, gameStateTransform);
				var onPlayerRemoved = CreateOnPlayerRemovedFunc (serializer, logData, gameState._id, gameStateTransform);
				var onBoostAdded = CreateOnBoostAddedFunc (serializer, logData, gameState._id, gameStateTransform);
				var onBoostRemoved = CreateOnBoostRemovedFunc (serializer, logData, gameState._id, gameStateTransform);
				var onCurrencyBalanceChanged = CreateOnCurrencyBalanceChangedFunc (serializer, logData, gameState._id, gameStateTransform);
				var onEnergyBalanceChanged = CreateOnEnergyBalanceChangedFunc (serializer, logData, gameState._id, gameStateTransform);
				lock (analytics_event_hook_lock) {
					CurrencyData.onCurrencyBalaceChanged += onCurrencyBalanceChanged;
					EnergyData.onEnergyLevelChanged += onEnergyBalanceChanged;
					GameStateEvents.OnPlayerAdded += onPlayerAdded;
					GameStateEvents.OnPlayerRemoved += onPlayerRemoved;
					GameStateEvents.OnBoostAdded += onBoostAdded;
					GameStateEvents.OnBoostRemoved += onBoostRemoved;
				}
				GameStateData transformedState;
				try {
					transformedState = gameStateTransform.Execute (logData);
				} finally {
				// Unsubscribing in finally keeps handlers off the static events when a transform
				// throws; otherwise later transactions' events would be logged into this one's
				// logData.
				lock (analytics_event_hook_lock) {
					GameStateEvents.OnPlayerRemoved -= onPlayerRemoved;
					GameStateEvents.OnPlayerAdded -= onPlayerAdded;
					GameStateEvents.OnBoostRemoved -= onBoostRemoved;
					GameStateEvents.OnBoostAdded -= onBoostAdded;
					EnergyData.onEnergyLevelChanged -= onEnergyBalanceChanged;
					CurrencyData.onCurrencyBalaceChanged -= onCurrencyBalanceChanged;
				}
				}

				if (transformedState != null) {
					Console.WriteLine ("Handled Transform: {0}, Sequence={1}", gameStateTransform.Method, gameStateTransform.Sequence); 
				} else {
					compareResult.failDescription = "Resulting Gamestate was NULL";
					Console.WriteLine (compareResult.failDescription); 
					return ValidationResult.Error_NullGameState;
				}
				// Execute returns the same object it was given, so this keeps pointing at the
				// state being mutated.
				gameState = transformedState;
			}

			// The sequence advances by the number of transforms: a state at 7 with three
			// transforms becomes 10, matching a client that applied the same three.
			gameState.sequence += transaction.Transforms.Count;

			// With SkipCompare set, a replay that got this far counts as valid without checking
			// the client's ResultState.
			if (!transaction.SkipCompare)
			{
				JObject statefromclient = (JObject)JToken.FromObject(transaction.ResultState);
				// The server side is reduced by GetStrippedDirtyGameState using ApiParams, which
				// holds the dirty-document set filled during the replay. Keys present only on the
				// server side are never visited by the comparison.
				JObject statefromserver = (JObject)JToken.FromObject(GameStateData.GetStrippedDirtyGameState(gameState, transaction.ApiParams));

				using (new StopWatchProfile (logData, "GameStateCompare")) {
					if(statefromclient.GameStateComparison(statefromserver, transaction.ApiParams, compareResult))
					{
						Console.WriteLine ("Success client private code {0}\nTransaction ID {1}", privateId, transaction.id);
						return ValidationResult.Valid;
					}
					else
					{
						Console.WriteLine ("FAIL client private code {0}\nTransaction ID {1}", privateId, transaction.id);
						return ValidationResult.Error_Compare;
					}
				}
			}
			return ValidationResult.Valid;
		}

		/// <summary>
		/// Builds the energy handler. The UpdateEnergy list is created here rather than on the
		/// first event, so it exists in logData even if nothing fires. Each non-zero change adds an
		/// entry with Delta as {type: delta}: a balance going from 5 to 3 logs -2, while an
		/// unchanged balance logs nothing.
		/// </summary>
		private static Action<string, EnergyType, int, int> CreateOnEnergyBalanceChangedFunc(JsonSerializer writer,
		                                                                                     hhDictionary<string, object> logData, 
		                                                                                     string teamId,
		                                                                                     GameStateTransform transform)
		{
			var key = "UpdateEnergy";
			if (!logData.ContainsKey (key)) {
				logData [key] = new List<JObject> ();
			}
			return (string eventOwnerTeamId, EnergyType type, int previousBalance, int newBalance) =>
			{
				if (eventOwnerTeamId == teamId) {
					var logObjs = (List<JObject>)logData [key];

					var delta = newBalance - previousBalance;
					if (delta != 0) {
						var newLogObj = new JObject ();
						newLogObj ["Transform"] = transform.Method;
						newLogObj ["Sequence"] = transform.Sequence;
						newLogObj ["Delta"] = new JObject(new JProperty (type.ToString(), delta));
						logObjs.Add (newLogObj);
					}
				}
			};
		}

		/// <summary>
		/// Builds the currency handler, which logs per-currency differences (newBalance minus
		/// previousBalance) under UpdateCurrency. An entry is written only when Compact() on that
		/// difference returns false.
		/// </summary>
		private static Action<string, CurrencyDict, CurrencyDict> CreateOnCurrencyBalanceChangedFunc (JsonSerializer writer,
		                                                                                              hhDictionary<string, object> logData, 
		                                                                                              string teamId,
		                                                                                              GameStateTransform transform)
		{
			var key = "UpdateCurrency";
			if (!logData.ContainsKey (key)) {
				logData [key] = new List<JObject> ();
			}

			return (string eventOwnerTeamId, CurrencyDict previousBalance, CurrencyDict newBalance) =>
			{
				if (eventOwnerTeamId == teamId) {
					var logObjs = (List<JObject>)logData [key];

					var changeByType = new CurrencyDict (newBalance);
					changeByType.SubtractCurrency (previousBalance);
					if (!changeByType.Compact()) {
						var newLogObj = new JObject ();
						newLogObj ["Transform"] = transform.Method;
						newLogObj ["Sequence"] = transform.Sequence;
						newLogObj ["Delta"] = JToken.FromObject(changeByType, writer);
						logObjs.Add (newLogObj);
					}
				}
			};
		}

		/// <summary>
		/// Shared builder for the AddPlayer and RemovePlayer handlers: each matching event logs the
		/// player converted to Analytics_PlayerData and serialized with the given serializer. The
		/// list is only created if missing, so handlers from successive transforms append to the
		/// same list.
		/// </summary>
		private static Action<string, PlayerData> CreateOnPlayerChangeFunc (string key,
		                                                                    JsonSerializer writer, 
		                                                                    hhDictionary<string, object> logData, 
		                                                                    string teamId,
		                                                                    GameStateTransform transform)
		{
			if (!logData.ContainsKey (key)) {
				logData [key] = new List<JObject> ();
			}

			return (string eventOwnerTeamId, PlayerData player) =>
			{
				if (eventOwnerTeamId == teamId) {
					var logObjs = (List<JObject>)logData [key];
					var analyticsPlayer = new Analytics_PlayerData (player);
					var newLogObj = new JObject ();
					newLogObj ["Transform"] = transform.Method;
					newLogObj ["Sequence"] = transform.Sequence;
					newLogObj ["Player"] = JToken.FromObject(analyticsPlayer, writer);
					logObjs.Add (newLogObj);
				}
			};
		}

		private static Action<string, PlayerData> CreateOnPlayerAddedFunc (JsonSerializer writer,
		                                                                    hhDictionary<string, object> logData, 
		                                                                    string teamId,
		                                                                    GameStateTransform transform)
		{
			var key = "AddPlayer";
			return CreateOnPlayerChangeFunc (key, writer, logData, teamId, transform);
		}

		private static Action<string, PlayerData> CreateOnPlayerRemovedFunc (JsonSerializer writer,
		                                                                     hhDictionary<string, object> logData, 
		                                                                     string teamId,
		                                                                     GameStateTransform transform)
		{
			var key = "RemovePlayer";
			return CreateOnPlayerChangeFunc (key, writer, logData, teamId, transform);
		}

		/// <summary>
		/// Same pattern for boosts, logging the BoostData itself under AddBoost or RemoveBoost.
		/// </summary>
		private static Action<string, BoostData> CreateOnBoostChangeFunc (string key,
		                                                                   JsonSerializer writer, 
		                                                                   hhDictionary<string, object> logData, 
		                                                                   string teamId,
		                                                                   GameStateTransform transform)
		{
			if (!logData.ContainsKey (key)) {
				logData [key] = new List<JObject> ();
			}
			return (string eventOwnerTeamId, BoostData boost) =>
			{
				if (eventOwnerTeamId == teamId) {
					var logObjs = (List<JObject>)logData [key];
					var newLogObj = new JObject ();
					newLogObj ["Transform"] = transform.Method;
					newLogObj ["Sequence"] = transform.Sequence;
					newLogObj ["Boost"] = JToken.FromObject(boost, writer);
					logObjs.Add (newLogObj);
				}
			};
		}

		private static Action<string, BoostData> CreateOnBoostAddedFunc(JsonSerializer writer,
		                                                                hhDictionary<string, object> logData, 
		                                                                string teamId,
		                                                                GameStateTransform transform)
		{
			var key = "AddBoost";
			return CreateOnBoostChangeFunc (key, writer, logData, teamId, transform);
		}

		private static Action<string, BoostData> CreateOnBoostRemovedFunc(JsonSerializer writer,
		                                                                  hhDictionary<string, object> logData, 
		                                                                  string teamId,
		                                                                  GameStateTransform transform)
		{
			var key = "RemoveBoost";
			return CreateOnBoostChangeFunc (key, writer, logData, teamId, transform);
		}


		/// <summary>
		/// Recursively compares the client's JSON state with the server's, pushing each key onto
		/// compareResult.comparePath while descending so errors are logged with their location.
		/// Only keys in the client object are examined, and a key whose server lookup gives null is
		/// skipped. The return value reads compareResult.result, which is shared across the whole
		/// walk rather than specific to this subtree.
		/// </summary>
		public static bool GameStateComparison(this JObject clientState, JObject serverState, ApiParams apiParams, TransformApi.CompareResult compareResult)
		{
			// Reference equality only; separate objects with equal content still go through the
			// walk.
			if (clientState == serverState) {
				return true;
			}

			foreach (var pair in clientState)
			{
				var serverToken = serverState.get(pair.Key);
				if (serverToken == null)
				{
					continue;
				}

				var serverObj = serverToken as JObject;
				var clientObj = pair.Value as JObject;
				// When exactly one side is an object, a value error is logged; when neither is,
				// both fall through to DeepCompare.
				if (serverObj == null || clientObj == null) {
					if (serverObj != clientObj)
					{
						compareResult.LogValueError (pair.Key, clientObj, serverObj);
						continue;
					}
				}

				if (serverObj != null && clientObj != null) {
					compareResult.comparePath.Push (pair.Key);
					clientObj.GameStateComparison (serverObj, apiParams, compareResult);
					compareResult.comparePath.Pop ();
				} else {
					compareResult.comparePath.Push (pair.Key);
					DeepCompare (pair.Key, pair.Value, serverToken, apiParams, compareResult);
					compareResult.comparePath.Pop ();
				}
			}
			
			return (compareResult.result == TransformApi.CompareResult.Result.Equal);
		}

		/// <summary>
		/// Compares a non-object pair: JValues by value, and anything else as arrays of equal
		/// length, element by element, recursing into objects through GameStateComparison. It stops
		/// and returns false at the first difference. A length mismatch, such as 3 client items
		/// against 4 server items, is logged once without visiting any elements.
		/// </summary>
		private static bool DeepCompare(string key, JToken clientToken, JToken serverToken, ApiParams apiParams, TransformApi.CompareResult compareResult)
		{
			if (clientToken is JValue) {
				if (!clientToken.Equals (serverToken)) {
					compareResult.LogValueError (key, clientToken, serverToken);
					return false;
				}
			} else {
				var clientArr = (JArray)clientToken;
				var serverArr = (JArray)serverToken;
				if (clientArr.Count != serverArr.Count)
				{
					compareResult.LogArrayLengthError (key, clientArr, serverArr);
					return false;
				}

				for (int i = 0; i < clientArr.Count; i++)
				{
					// Element keys read like "items[2]" in logs and on the compare path.
					var nextKey = key + "[" + i + "]";
					var serverSubToken = serverArr[i];
					var clientSubToken = clientArr[i];
					if (serverSubToken.Type != clientSubToken.Type)
					{
						compareResult.LogTokenTypeError(nextKey, clientSubToken, serverSubToken);
						return false;
					}
					var result = false;
					switch (serverSubToken.Type)
					{
						case JTokenType.Object:
							compareResult.comparePath.Push(nextKey);
							result = ((JObject)clientSubToken).GameStateComparison((JObject)serverSubToken, apiParams, compareResult);
							compareResult.comparePath.Pop();
							break;
						default:
							compareResult.comparePath.Push(nextKey);
							result = DeepCompare(nextKey, clientSubToken, serverSubToken, apiParams, compareResult);
							compareResult.comparePath.Pop();
							break;
					}
					if (!result)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
