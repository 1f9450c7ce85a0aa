/*
 * Holds the pass-rush game's ten float tunables and reads them from a JSON object. ReadJson starts
 * from a blank instance, assigns each recognised key through
 * JsonDeserializer.DeserializeValue<float>, skips the rest, and returns when the object closes or
 * the stream ends.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace SportsData {
	[JsonObject]
	public class PassRushGameTunables {

		// Difficulty Settings
		// Run Params
		public float QBBackpedalSpeed;

		// PassLine Settings
		public float OLineXSpacing;
		public float OLineZOffset;
		public float DLineZOffset;
		public float DLineXOffset;

		public float BlockerDistance;
		public float TimerTime;

		/// <summary>
		/// TapGameIncRateMin and TapGameIncRateMax are read separately, and nothing here keeps Min
		/// at or below Max.
		/// </summary>
		public float TapGameDec;
		public float TapGameIncRateMin;
		public float TapGameIncRateMax;

		public PassRushGameTunables() {
		}

		public static PassRushGameTunables ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {
			var self = new PassRushGameTunables();

			// read the json stream unrtil we don't have anything left or we reach the end of the object.
			while( reader.Read() && reader.TokenType != JsonToken.EndObject ) {
				// Only property names are acted on. The loop has already stopped at the first
				// EndObject read, or when Read returned false, and any field whose key never
				// appeared stays 0.
				if( reader.TokenType == JsonToken.PropertyName ) {
					switch( reader.Value.ToString() ) {
						case "QBBackpedalSpeed":
							self.QBBackpedalSpeed = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "OLineXSpacing":
							self.OLineXSpacing = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "OLineZOffset":
							self.OLineZOffset = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "DLineZOffset":
							self.DLineZOffset = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "DLineXOffset":
							self.DLineXOffset = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "BlockerDistance":
							self.BlockerDistance = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TimerTime":
							self.TimerTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapGameDec":
							self.TapGameDec = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapGameIncRateMin":
							self.TapGameIncRateMin = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapGameIncRateMax":
							self.TapGameIncRateMax = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						default:
							// Skip moves past an unknown key's whole value, so extra properties in
							// the JSON don't break the loop.
							reader.Skip();
							break;
					}
				}
				else {
					if( reader.TokenType == JsonToken.EndObject )
						break;
				}
			}

			return self;
		}
	}
}
