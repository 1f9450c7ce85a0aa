/*
 * Reads and writes a tutorial dialog as a JSON array of six strings followed by a boolean, not as
 * an object. WriteJson writes the fields in the same order ReadJson assigns them, and a null
 * dialog is written as a JSON null.
 */
using System;
using Newtonsoft.Json;


namespace SportsData
{
	public class TutorialDialogData {
		public string Title;
		public string TopMessage;
		public string BottomMessage;
		public string ButtonText;
		public string Image;
		public string ForceScene;
		public bool ShowInOptionsDialog;
		
		public static TutorialDialogData ReadJson( JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer )
		{
			TutorialDialogData tmp = new TutorialDialogData();
			
			// A null token before the array starts makes the whole dialog null.
			bool inArray = reader.TokenType == JsonToken.StartArray;
			while( reader.Read() )
			{
				if( reader.TokenType == JsonToken.StartArray )
					inArray = true;
				
				if( reader.TokenType == JsonToken.Null && !inArray )
					return null;
				
				// Title comes from the token the loop has just read, and each later field is read
				// through DeserializeValue; the loop then continues until EndArray.
				if( reader.TokenType == JsonToken.String || reader.TokenType == JsonToken.Null )
				{
					// All seven values are read in one pass once the first element token is seen. A
					// reordered, shorter or longer array shifts every later field.
					tmp.Title = JsonDeserializer.ConvertValue<String>( reader );
					tmp.TopMessage = JsonDeserializer.DeserializeValue<String>( reader );
					tmp.BottomMessage = JsonDeserializer.DeserializeValue<String>( reader );
					tmp.ButtonText = JsonDeserializer.DeserializeValue<String>( reader );
					tmp.Image = JsonDeserializer.DeserializeValue<String>( reader );
					tmp.ForceScene = JsonDeserializer.DeserializeValue<String>( reader );
					tmp.ShowInOptionsDialog = JsonDeserializer.DeserializeValue<Boolean>( reader );
				}
				else if( reader.TokenType == JsonToken.EndArray )
				{
					break;
				}
			}

			return tmp;
		}
		
		public static void WriteJson( JsonWriter writer, Object value, JsonSerializer serializer )
		{
			if( value == null )
			{
				writer.WriteNull();
				return;
			}
		
			// The cast expects a TutorialDialogData; any other non-null value throws
			// InvalidCastException.
			TutorialDialogData tmp = (TutorialDialogData) value;
			
			writer.WriteStartArray();			
			writer.WriteValue( tmp.Title );
			writer.WriteValue( tmp.TopMessage );
			writer.WriteValue( tmp.BottomMessage );
			writer.WriteValue( tmp.ButtonText );
			writer.WriteValue( tmp.Image );
			writer.WriteValue( tmp.ForceScene );
			writer.WriteValue( tmp.ShowInOptionsDialog );

			writer.WriteEndArray();
		}
	}
}
