/*
 * Describes what a match costs: energy, an overcharge amount, a point multiplier, the energy type,
 * and any currency. Reading and writing are hand-coded. ReadJson starts from the constructor's
 * defaults and overwrites them with any known keys it finds. WriteJson emits only values that
 * differ from the defaults, except for currencyCost, which is written whenever it is non-null. For
 * example, a cost of 1 GameEnergy with no overcharge writes only the currencyCost property.
 */
using System;

using dortelor.tech;
using Newtonsoft.Json;

namespace SportsData
{
	public class MatchCostData
	{
		private const int 			  energyCost_DEFAULT			= 1;
		public const int              energyOverChargeCost_DEFAULT	= -1;
		private const float			  pointMultiplierFromOverCharge_DEFAULT  = 1;
		private const EnergyType 	  energyType_DEFAULT 			= EnergyType.GameEnergy;

		public int               energyCost;							// amount to decrease player's normal energy pool
		public int				energyOverChargeCost;				// additional overcharge cost
		public float			pointMultiplierFromOverCharge;	// the amount to increase end of match points
		public EnergyType		energyType;						// type of energy consumed by the match (eg gameEnergy, sessionEnergy);
		public CurrencyDict		currencyCost;						// any additional cost of the match (current only coins are supported)

		/// <summary>
		/// The literals 1, -1 and 1 match the _DEFAULT constants, so an object that has not been
		/// modified writes no energy fields. The currency dictionary starts empty rather than null.
		/// </summary>
		public MatchCostData()
		{
			currencyCost				= new CurrencyDict();
			energyCost					= 1;
			energyOverChargeCost		= -1;
			pointMultiplierFromOverCharge = 1;
			energyType					= energyType_DEFAULT;
		}
		//================================================================================
		// Json Parsing
		//================================================================================
		public static MatchCostData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			MatchCostData data = new MatchCostData();			
			
			while( reader.Read() ) {
				if( reader.TokenType == JsonToken.PropertyName ) {
					switch( reader.Value.ToString() ) {
					
					case "energyCost":
						data.energyCost = JsonDeserializer.DeserializeValue<int>(reader);
						break;
						
					case "energyOverChargeCost":
						data.energyOverChargeCost = JsonDeserializer.DeserializeValue<int>(reader);
						break;
						
					case "pointMultiplierFromOverCharge":						
						data.pointMultiplierFromOverCharge = JsonDeserializer.DeserializeValue<float>(reader);
						break;
						
					case "energyType":
						data.energyType = JsonDeserializer.DeserializeValue<EnergyType>(reader);
						break;
					
					case "currencyCost":						
						// The currency dictionary parses its own nested value from the current
						// reader position.
						data.currencyCost = CurrencyDict.ReadJson(reader, objectType, existingValue, serializer);
						break;
						
					default:
						reader.Skip();
						break;
					}
				} else if( reader.TokenType == JsonToken.EndObject ) {
					break;
				}
			}
			
			return data;
		}

		public static void WriteJson( JsonWriter writer, object value, JsonSerializer serializer)
		{
			if( value == null ) {
				writer.WriteNull();
				return;
			}
			
			MatchCostData val = (MatchCostData)value;
			
			writer.WriteStartObject();					

			// A cost of 1, which is the default, is omitted; a JSON without energyCost reads back
			// as 1.
			if( val.energyCost 					!= energyCost_DEFAULT) {				
				writer.WritePropertyName("energyCost");				
				writer.WriteValue( val.energyCost );				
			}			
			if( val.energyOverChargeCost 			!= energyOverChargeCost_DEFAULT ) {
				writer.WritePropertyName("energyOverChargeCost");
				writer.WriteValue( val.energyOverChargeCost );
			}
			if( val.pointMultiplierFromOverCharge 	!= pointMultiplierFromOverCharge_DEFAULT ) {
				writer.WritePropertyName("pointMultiplierFromOverCharge");
				writer.WriteValue( val.pointMultiplierFromOverCharge );
			}			
			if( val.energyType 						!= energyType_DEFAULT ) {				
				writer.WritePropertyName("energyType");
				writer.WriteValue( val.energyType );
			}
			// Because the constructor creates this dictionary, it is normally present in the
			// output, even when empty. It is serialized through the serializer rather than written
			// by hand.
			if( val.currencyCost != null ) {
				writer.WritePropertyName("currencyCost");
				serializer.Serialize( writer, val.currencyCost);
			}		
			writer.WriteEndObject();
		}
	}

}
