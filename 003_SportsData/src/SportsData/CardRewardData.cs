/*
 * Reads a card reward from a JSON reader by hand: CardType is read as a value, GenData is handed
 * to CardPackGenData.ReadJson, and any other property is skipped.
 */
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace SportsData
{
	public class CardRewardData
	{
		public CardTypes CardType;
		
		public CardPackGenData GenData;
		
		public static CardRewardData ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer )
		{	
			CardRewardData reward = new CardRewardData();
			// The loop stops at the first EndObject token or when input runs out; properties
			// absent from the JSON keep their defaults.
			while(reader.Read())
			{
				if(reader.TokenType == JsonToken.PropertyName)
		            {
				    switch(reader.Value.ToString())
				    {
					    case nameof(CardType):
						    reward.CardType = JsonDeserializer.DeserializeValue<CardTypes>(reader);
						    break;
					    case nameof(GenData):
						    reward.GenData = CardPackGenData.ReadJson(reader, objectType, existingValue, serializer);
						    break;
					    // Skip on a property name moves past that property's whole value, so an
					    // unknown nested object cannot end the loop early.
					    default:
						    reader.Skip();
						    break;
				    }
			    }
			    else if(reader.TokenType == JsonToken.EndObject)
			    {
				    break;
			    }
		    }
		    
			return reward;
		}
	}
}
