using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SportsData;
using System;
using System.Collections.Generic;
using System.IO;

namespace SportsData
{

#if NEWTONSOFT_JSON

	[JsonObject(MemberSerialization.OptIn)]
	public class ApiParamsSnapshot
	{
		[JsonProperty]
		public dortelor.tech.IRandom.State randomState;
		[JsonProperty]
		public HashSet<Document> dirtyDocs;
		[JsonProperty]
		public List<string> ids;

		public ApiParamsSnapshot() {}

		public ApiParamsSnapshot(ApiParams p)
		{
			this.randomState = p.r.GetState ();
		}
	}

	public class GameStateTransform
	{
		public int Sequence = 0;
		public string Method;
		public object[] Params;
		public GameStateData GameState;
		public GameStateData OpponentState;
		public ApiParamsSnapshot ClientState;
		public ApiParams Context; // Used to apply the transform locally to a state which has been snapshot.
		public SportsTimeTicks clientTime;
		static DateTime sessionStartTime = DateTime.MinValue;
		public TimeSpan sessionTime;
		public long prevTransformUID;

		public GameStateTransform()
		{
		}

		public GameStateTransform(string methodName, ApiParams state, object[] p = null)
		{
			if (p == null)
			{
				p = new object[0];
			}

			Method = methodName;
			Params = p;

			ClientState = new ApiParamsSnapshot(state);

			GameState = null;
			OpponentState = null;
			Context = null;
		}

		public void SetTime(DateTime now)
		{
			if (sessionStartTime == DateTime.MinValue)
			{
				sessionStartTime = now;
			}

			this.clientTime = new SportsTimeTicks(now);
			this.sessionTime = clientTime.DateTime - sessionStartTime;
		}

		public void UpdateApiSnapshot(HashSet<Document> dirtyDocs, List<string> ids)
		{
			this.ClientState.dirtyDocs = new HashSet<Document> (dirtyDocs);
			this.ClientState.ids = new List<string> (ids);
		}

		static public GameStateTransform FromFile(string filename)
		{
			GameStateTransform result = null;
			using (StreamReader reader = new StreamReader(filename))
			using (JsonTextReader jsonReader = new JsonTextReader (reader))
			{
				var serializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);
				result = serializer.Deserialize<GameStateTransform> (jsonReader);

			}

			return result;

		}
	}

	public class TransactionData
	{
		public string id;

		public TuningSignature TuningSignature;
		public string SportsDataLibHash;
		public JArray EventLog;
		public List<GameStateTransform> Transforms = new List<GameStateTransform>();
		public ApiParams ApiParams;
		public GameStateData ResultState;

		public GameStateData StartState;
		public bool SkipCompare = false;

		public TransactionData(ApiParams apiParams, string theSportsDataLibHash)
		{
			id = Guid.NewGuid().ToString();
			ApiParams = apiParams;
			StartState = null;
			ResultState = null;
			this.SportsDataLibHash = theSportsDataLibHash;
		}

		public void Add(GameStateTransform t)
		{
			Transforms.Add(t);
		}

		public void LogEvent(JObject eventData)
		{
			if (EventLog == null)
			{
				EventLog = new JArray();
			}

			EventLog.Add(eventData);
		}

		public void Reset()
		{
			Transforms.Clear();
			ApiParams.ids.Clear();
			ResultState = null;
			StartState = null;
		}

		public string Serialize()
		{
			return JsonConvert.SerializeObject(this, Formatting.None, SerializerSettings.WriterSettings); // set to none, to avoid stray space chars that can cause hashes to not match
		}

		public TransactionData DeepCopy()
		{
			string txnAsString = this.Serialize();
			TransactionData deepCopy = JsonConvert.DeserializeObject<TransactionData>(txnAsString, SerializerSettings.ReaderSettings);
			return deepCopy;
		}

		public override string ToString()
		{
			return Serialize();
		}

		static public TransactionData FromFile(string filename)
		{
			TransactionData result = null;
			using (StreamReader reader = new StreamReader(filename))
			using (JsonTextReader jsonReader = new JsonTextReader (reader))
			{
				var serializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);
				result = serializer.Deserialize<TransactionData> (jsonReader);

			}

			return result;
		}
	}
#endif // NEWTONSOFT_JSON
}
