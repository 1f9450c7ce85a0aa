using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SportsData;

namespace dortelor.tech
{
	/// <summary>
	/// A typed view of a JObject's properties. Each entry, an object or a string holding its JSON
	/// text (as the player database keeps its pools), is converted to T (with the tuning reader
	/// settings) the first time it is read and then kept, so changes to a returned entry show in
	/// later reads until Flush. The JObject itself is never changed.
	/// </summary>
	public class LazyJObjectText<T>
	{
		private readonly JObject source;
		private readonly Dictionary<string, T> parsed = new Dictionary<string, T>();
		private JsonSerializer serializer;

		public LazyJObjectText(JObject source)
		{
			this.source = source;
		}

		/// <summary>
		/// The entry under key; a key the JObject does not have throws KeyNotFoundException.
		/// </summary>
		public T this[string key]
		{
			get
			{
				T value;
				if (!TryGet(key, out value))
				{
					throw new KeyNotFoundException("LazyJObjectText<" + typeof(T).Name + ">: no entry '" + key + "'");
				}
				return value;
			}
		}

		/// <summary>
		/// The entry under key, or defaultValue when the JObject does not have it.
		/// </summary>
		public T get(string key, T defaultValue)
		{
			T value;
			if (TryGet(key, out value))
			{
				return value;
			}
			return defaultValue;
		}

		public bool ContainsKey(string key)
		{
			return parsed.ContainsKey(key) || source.ContainsKey(key);
		}

		/// <summary>
		/// Drops the converted entries; the next reads convert them again from the JObject.
		/// </summary>
		public void Flush()
		{
			parsed.Clear();
		}

		private bool TryGet(string key, out T value)
		{
			if (parsed.TryGetValue(key, out value))
			{
				return true;
			}

			JToken token;
			if (!source.TryGetValue(key, out token))
			{
				return false;
			}

			if (serializer == null)
			{
				serializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);
			}
			if (token.Type == JTokenType.String)
			{
				token = JToken.Parse(token.Value<string>());
			}
			value = token.ToObject<T>(serializer);
			parsed[key] = value;
			return true;
		}
	}
}
