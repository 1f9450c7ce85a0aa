using Newtonsoft.Json;
using SportsData;

namespace dortelor.tech
{
	/// <summary>
	/// Copies an object by a JSON round trip with the game's settings, so only what Json.NET writes
	/// survives. Nulls and default values are written too, so fields whose initializers differ from
	/// the default still copy exactly; subclasses keep their type through $type.
	/// </summary>
	public static class DeepCopy
	{
		private static JsonSerializerSettings copyWriterSettings;

		public static T Copy<T>(T source)
		{
			if (copyWriterSettings == null)
			{
				copyWriterSettings = SerializerSettings.CreateWriterInstance(
					nullValueHandling: NullValueHandling.Include,
					defaultValueHandling: DefaultValueHandling.Include);
			}

			string json = JsonConvert.SerializeObject(source, typeof(T), Formatting.None, copyWriterSettings);
			return JsonConvert.DeserializeObject<T>(json, SerializerSettings.ReaderSettings);
		}
	}
}
