/*
 * Binds CharacterGenerator, which bundles texture data, asset lists and a character template, to a
 * custom Json.NET converter. Reading walks the generator's object and passes each of its three
 * properties to that type's own ReadJson. Writing emits the same three properties in order through
 * the serializer. The string constructor parses three JSON texts and builds textures and asset
 * lists first, because the character load takes both.
 */
using System;
using Newtonsoft.Json;

namespace SportsData
{
	[JsonConverter(typeof( CharacterGeneratorConverter ))]
	public class CharacterGenerator
	{
		public CharacterGenerator() {}
		
		public CharacterGenerator( string textureWranglerTuning, string wranglerTuning, string characterTemplateTuning )
		{
			// CombinedCharacterData.Load receives the two objects built on these lines, so they
			// have to exist before it runs.
			textures = TeamTextureWranglerData.Load( textureWranglerTuning );
			wrangler = CharacterAssetWranglerData.Load( wranglerTuning );
			character = CombinedCharacterData.Load( characterTemplateTuning, textures, wrangler );
		}
		
		public CharacterGenerator( TeamTextureWranglerData textureWrangler, CharacterAssetWranglerData wranglerData, CombinedCharacterData characterData )
		{
			textures = textureWrangler;
			wrangler = wranglerData;
			character = characterData;
		}
		
		public CharacterAssetWranglerData wrangler { get; set; }
		public TeamTextureWranglerData textures { get; set; }
		public CombinedCharacterData character { get; set; }
		
		public static CharacterGenerator ReadJson( JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer )
		{
			// A JSON null at the current token yields no generator rather than an empty one.
			if( reader.TokenType == JsonToken.Null )
			{
				return null;
			}
			
			CharacterGenerator tmp = new CharacterGenerator();
			
			while( reader.Read() )
			{
				if( reader.TokenType == JsonToken.PropertyName )
				{
					switch( reader.Value.ToString() )
					{
						case "wrangler":
							tmp.wrangler = CharacterAssetWranglerData.ReadJson( reader, objectType, existingValue, serializer );
							break;
						
						case "textures":
							tmp.textures = TeamTextureWranglerData.ReadJson( reader, objectType, existingValue, serializer );
							break;
						
						case "character":
							tmp.character = CombinedCharacterData.ReadJson( reader, objectType, existingValue, serializer );
							break;
						
						default:
							reader.Skip();
							break;
					}
				}
				else if( reader.TokenType == JsonToken.EndObject )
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
			
			CharacterGenerator tmp = (CharacterGenerator) value;
			
			// The property names written here are the names ReadJson switches on, so the two
			// methods must change together.
			writer.WriteStartObject();
			writer.WritePropertyName( "wrangler" );
			serializer.Serialize( writer, tmp.wrangler );
			writer.WritePropertyName( "textures" );
			serializer.Serialize( writer, tmp.textures );
			writer.WritePropertyName( "character" );
			serializer.Serialize( writer, tmp.character );
			writer.WriteEndObject();
		}
	}
	
	public class CharacterGeneratorConverter : JsonConverter 
	{
		public override void WriteJson( JsonWriter writer, Object value, JsonSerializer serializer ) {
			CharacterGenerator.WriteJson( writer, value, serializer );
		} 
		
		public override Object ReadJson( JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer ) {
			return CharacterGenerator.ReadJson( reader, objectType, existingValue, serializer );
		}
		
		public override bool CanConvert( Type objectType ) {
			// Subclasses also match, but ReadJson always builds a plain CharacterGenerator.
			return typeof( CharacterGenerator ).IsAssignableFrom( objectType );
		}
	}
}
