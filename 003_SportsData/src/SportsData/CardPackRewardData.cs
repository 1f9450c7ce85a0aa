/*
 * Card pack reward; its static writer emits only the PackType name and value, so the caller opens
 * and closes the JSON object.
 */
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SportsData
{
	public class CardPackRewardData : RewardData 
	{
		public string PackType;

		static new public void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
		{
			var rw = value as CardPackRewardData;
			writer.WritePropertyName(nameof(PackType));      writer.WriteValue(rw.PackType);
		}		
	}
}
