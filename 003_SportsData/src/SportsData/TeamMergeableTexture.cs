/*
 * Describes how team textures are built from layers and how they are described in JSON.
 * ColoredTexture pairs a texture name with a colour. TeamMergeableTexture places five such layers
 * at a position and scale. The pool classes and TexturePoint describe which textures and positions
 * a team may use, and TeamTextureWranglerData groups the pools with named colour lists.
 * TeamTextureData holds a named set of merged textures and derives its Id from an md5 of their
 * concatenated text. Each class has its own static ReadJson, which walks tokens until its own
 * EndObject, hands nested values to JsonDeserializer helpers and skips unknown keys.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SportsData
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ColoredTexture {
		[JsonProperty]
		public string texture;
		[JsonProperty]
		public ColorData color = new ColorData();

		public ColoredTexture()
		{
		}

		public bool hasTexture()
		{
			// Both a null name and an empty name count as having no texture.
			return texture != null && texture != string.Empty;
		}

		public ColoredTexture Clone()
		{
			ColoredTexture copy = new ColoredTexture();
			copy.texture = texture;
			// The colour is cloned so that recolouring the copy leaves this one unchanged; the
			// texture name is a string and can be shared.
			copy.color = color.Clone();
			return copy;
		}

		/// <summary>
		/// Writes the texture name, "_", then the colour's own text. These pieces go into the
		/// string that TeamTextureData hashes for its Id.
		/// </summary>
		public void ToString(StringBuilder builder)
		{
			builder.Append(texture);
			builder.Append("_");
			color.ToString(builder);
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			ToString(builder);
			return builder.ToString();
		}

		/// <summary>
		/// Reads tokens until the first EndObject at this level. Nested values are consumed by
		/// DeserializeValue, ColorData.ReadJson or Skip, so an inner object's end never stops this
		/// loop. A missing key keeps the constructor default.
		/// </summary>
		public static ColoredTexture ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			ColoredTexture customValue = new ColoredTexture();
			
			while(reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch(reader.Value.ToString())
					{
					case "texture":
						customValue.texture = JsonDeserializer.DeserializeValue<string>(reader);
						break;
					case "color":
						customValue.color = ColorData.ReadJson(reader, objectType, existingValue, serializer);
						break;
					default:
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			
			return customValue;
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class TeamMergeableTexture {
		[JsonProperty]
    	public int x;
		[JsonProperty]
    	public int y;
		[JsonProperty]
    	public float scale = 1f;
		[JsonProperty]
		public bool useBackAlpha = false;
		/// <summary>
		/// The five slots are back, primary, secondary, tertiaryA and tertiaryB, at indexes 0 to 4,
		/// as the accessors below show.
		/// </summary>
		[JsonProperty]
		public ColoredTexture[] parts = new ColoredTexture[5] {
			new ColoredTexture(),
			new ColoredTexture(),
			new ColoredTexture(),
			new ColoredTexture(),
			new ColoredTexture()
		};

		public TeamMergeableTexture()
		{
		}

		public TeamMergeableTexture(int a_x, int a_y)
		{
			x = a_x;
			y = a_y;
		}

		public TeamMergeableTexture(int a_x, int a_y, float a_scale)
		{
			x = a_x;
			y = a_y;
			scale = a_scale;
		}

		/// <summary>
		/// The copy starts with five fresh slots, and each is overwritten by a clone of the part at
		/// the same index.
		/// </summary>
		public TeamMergeableTexture Clone()
		{
			TeamMergeableTexture copy = new TeamMergeableTexture();
			copy.x = x;
			copy.y = y;
			copy.scale = scale;
			copy.useBackAlpha = useBackAlpha;
			for(int i=0; i<parts.Length; i++)
			{
				copy.parts[i] = parts[i].Clone();
			}
			return copy;
		}

		/// <summary>
		/// Writes x, y and scale separated by "_", then every part one after another with no
		/// separator between parts. For example, x=3, y=4 and scale=1 begin the text with "3_4_1_".
		/// </summary>
		public void ToString(StringBuilder builder)
		{
			builder.Append(x);
			builder.Append("_");
			builder.Append(y);
			builder.Append("_");
			builder.Append(scale);
			builder.Append("_");
			for(int i=0; i<parts.Length; i++)
			{
				parts[i].ToString(builder);
			}
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			ToString(builder);
			return builder.ToString();
		}

		/// <summary>
		/// Only colours are taken from the palette, index by index over the palette's parts;
		/// textures, position and scale stay as they are. Each colour is cloned so later edits to
		/// the palette do not reach this texture.
		/// </summary>
		public void ApplyPalette(TeamMergeableTexture colorPalette)
		{
			for(int i=0; i<colorPalette.parts.Length; i++)
			{
				parts[i].color = colorPalette.parts[i].color.Clone();
			}
		}

		public ColoredTexture back { get { return parts[0]; } set { parts[0] = value; } }
		public ColoredTexture primary { get { return parts[1]; } set { parts[1] = value; } }
		public ColoredTexture secondary { get { return parts[2]; } set { parts[2] = value; } }
		public ColoredTexture tertiaryA { get { return parts[3]; } set { parts[3] = value; } }
		public ColoredTexture tertiaryB { get { return parts[4]; } set { parts[4] = value; } }

		public static TeamMergeableTexture ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			TeamMergeableTexture customValue = new TeamMergeableTexture();
			
			while(reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch(reader.Value.ToString())
					{
					case "parts":
						// Replaces the array with however many entries the JSON holds. The named
						// accessors still index slots 0 to 4.
						customValue.parts = JsonDeserializer.DeserializeList<ColoredTexture>(reader, objectType, existingValue, serializer, ColoredTexture.ReadJson).ToArray();
						break;
					case "x":
						customValue.x = JsonDeserializer.DeserializeValue<int>(reader);
						break;
					case "y":
						customValue.y = JsonDeserializer.DeserializeValue<int>(reader);
						break;
					case "scale":
						customValue.scale = JsonDeserializer.DeserializeValue<float>(reader);
						break;
					case "useBackAlpha":
						customValue.useBackAlpha = JsonDeserializer.DeserializeValue<bool>(reader);
						break;
					default:
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			
			return customValue;
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class TertiaryTextureDefinition {
		/// <summary>
		/// Holds two texture names, exposed as A (index 0) and B (index 1).
		/// </summary>
		[JsonProperty]
		public string[] parts = new string[2] {
			string.Empty,
			string.Empty,
		};

		public TertiaryTextureDefinition()
		{
		}

		public static TertiaryTextureDefinition ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			TertiaryTextureDefinition customValue = new TertiaryTextureDefinition();
			
			while(reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch(reader.Value.ToString())
					{
					case "parts":
						// No per-item reader is passed because the entries are plain strings.
						customValue.parts = JsonDeserializer.DeserializeList<string>(reader, objectType, existingValue, serializer).ToArray();
						break;
					default:
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			
			return customValue;
		}

		public string A
		{
			get { return parts[0]; }
			set { parts[0] = value; }
		}
		public string B
		{
			get { return parts[1]; }
			set { parts[1] = value; }
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class TeamAssociatedMergeTexturePool {
		[JsonProperty]
		public List<string> secondary = new List<string>();
		[JsonProperty]
		public List<TertiaryTextureDefinition> tertiary = new List<TertiaryTextureDefinition>();

		public TeamAssociatedMergeTexturePool()
		{
		}

		public static TeamAssociatedMergeTexturePool ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			TeamAssociatedMergeTexturePool customValue = new TeamAssociatedMergeTexturePool();
			
			while(reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch(reader.Value.ToString())
					{
					case "secondary":
						customValue.secondary = JsonDeserializer.DeserializeList<string>(reader, objectType, existingValue, serializer);
						break;
					case "tertiary":
						customValue.tertiary = JsonDeserializer.DeserializeList<TertiaryTextureDefinition>(reader, objectType, existingValue, serializer, TertiaryTextureDefinition.ReadJson);
						break;
					default:
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			
			return customValue;
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public struct TexturePoint {
		[JsonProperty]
		public int x;
		[JsonProperty]
		public int y;
		[JsonProperty]
		public int width;
		[JsonProperty]
		public int height;

		public TexturePoint(int a_x, int a_y, int a_width, int a_height)
		{
			x = a_x;
			y = a_y;
			width = a_width;
			height = a_height;
		}

		/// <summary>
		/// Divides in float, not int; for example, x=64 and width=256 give 0.25. A width of 0 gives
		/// an infinity or NaN rather than an exception.
		/// </summary>
		public float percentX()
		{
			return (float)(x) / (float)(width);
		}
		
		/// <summary>
		/// Same ratio as percentX but negated, so y=64 and height=256 give -0.25. height is
		/// promoted to float, so this is float division too.
		/// </summary>
		public float percentY()
		{
			return -(float)(y) / (height);
		}

		public TexturePoint Clone()
		{
			return new TexturePoint(x, y, width, height);
		}

		public void ToString(StringBuilder builder)
		{
			builder.Append(x);
			builder.Append("_");
			builder.Append(y);
			builder.Append("_");
			builder.Append(width);
			builder.Append("_");
			builder.Append(height);
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			ToString(builder);
			return builder.ToString();
		}

		public static TexturePoint ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// The struct starts all-zero, so any field missing from the JSON reads as 0.
			TexturePoint customValue = new TexturePoint();
			
			while(reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch(reader.Value.ToString())
					{
					case "x":
						customValue.x = JsonDeserializer.DeserializeValue<int>(reader);
						break;
					case "y":
						customValue.y = JsonDeserializer.DeserializeValue<int>(reader);
						break;
					case "width":
						customValue.width = JsonDeserializer.DeserializeValue<int>(reader);
						break;
					case "height":
						customValue.height = JsonDeserializer.DeserializeValue<int>(reader);
						break;
					default:
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			
			return customValue;
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class TeamMergeTexturePool {
		[JsonProperty]
		public string back = string.Empty;
		[JsonProperty]
		public bool useBackAlpha = true;
		[JsonProperty]
		public SortedDictionary<string, TeamAssociatedMergeTexturePool> collections = new SortedDictionary<string, TeamAssociatedMergeTexturePool>();
		[JsonProperty]
		public TexturePoint[] positions = new TexturePoint[1] {
			new TexturePoint()
		};
		[JsonProperty]
		public string colorPool = string.Empty;

		/// <summary>
		/// positions starts as one all-zero point; ReadJson replaces it with the list from the
		/// JSON.
		/// </summary>
		public TeamMergeTexturePool()
		{
			positions = new TexturePoint[1];
		}

		public static TeamMergeTexturePool ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			TeamMergeTexturePool customValue = new TeamMergeTexturePool();
			
			while(reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch(reader.Value.ToString())
					{
					case "back":
						customValue.back = JsonDeserializer.DeserializeValue<string>(reader);
						break;
					case "useBackAlpha":
						customValue.useBackAlpha = JsonDeserializer.DeserializeValue<bool>(reader);
						break;
					case "collections":
						customValue.collections = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, TeamAssociatedMergeTexturePool>, string, TeamAssociatedMergeTexturePool>(reader, objectType, existingValue, serializer, TeamAssociatedMergeTexturePool.ReadJson);
						break;
					case "positions":
						// Wraps TexturePoint.ReadJson in a lambda, whereas the class readers are
						// passed directly as method groups.
						JsonDeserializer.InstantiateMethod del = (JsonReader r, Type o, object e, JsonSerializer s) => {
							return TexturePoint.ReadJson(r, o, e, s);
						};
						customValue.positions = JsonDeserializer.DeserializeList<TexturePoint>(reader, objectType, existingValue, serializer, del).ToArray();
						break;
					case "colorPool":
						customValue.colorPool = JsonDeserializer.DeserializeValue<string>(reader);
						break;
					default:
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			
			return customValue;
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class TeamTextureData {
		[JsonProperty]
		public SortedDictionary<string, TeamMergeableTexture> textures = new SortedDictionary<string, TeamMergeableTexture>();
		[JsonProperty]
		private string idOverride = null;

    	private string id;
		private bool dirty = true;

		public TeamTextureData()
		{
		}

		public TeamTextureData(SortedDictionary<string, TeamMergeableTexture> textureParts)
		{
			textures = textureParts;
		}

		/// <summary>
		/// Indexes by position in sorted key order and copies the values into a new list on every
		/// call. An out-of-range index gets null, and an out-of-range set is ignored. A set marks
		/// the hash as dirty.
		/// </summary>
		public TeamMergeableTexture this[int a_index]
		{
			get
			{
				List<TeamMergeableTexture> texturesList = textures.Values.ToList();
				if(a_index < 0 || a_index >= texturesList.Count)
				{
					return null;
				}
				
				return texturesList[a_index];
			}
			set
			{
				List<string> textureKeys = textures.Keys.ToList();
				if(a_index < 0 || a_index >= textureKeys.Count)
				{
					return;
				}
				dirty = true;
				textures[textureKeys[a_index]] = value;
			}
		}
		
		public int Length
		{
			get
			{
				return textures.Count;
			}
		}

		/// <summary>
		/// Concatenates each texture's text in key order; the key names themselves are not part of
		/// the string.
		/// </summary>
		public override string ToString ()
		{
			StringBuilder builder = new StringBuilder();

			for(int i=0; i<Length; i++)
			{
				this[i].ToString(builder);
			}

			return builder.ToString();
		}

		/// <summary>
		/// A set idOverride always wins. Otherwise the md5 of ToString is cached and recomputed
		/// only when dirty is set. Only the indexer setter and ApplyPalette set dirty, so edits
		/// made through textures, array() or a returned TeamMergeableTexture leave the cached hash
		/// in place.
		/// </summary>
		public string Id
		{
			get
			{
				if(idOverride != null)
				{
					return idOverride;
				}
				if(dirty || id == null)
				{
					id = Hash.md5(ToString());
					dirty = false;
				}
				
				return id;
			}
			set
			{
				idOverride = value;
			}
		}

		public TeamMergeableTexture[] array()
		{
			return textures.Values.ToArray();
		}

		public string[] names()
		{
			return textures.Keys.ToArray();
		}
        
		/// <summary>
		/// Pairs textures by position in each side's sorted order, not by name, and loops over the
		/// palette's count.
		/// </summary>
		public void ApplyPalette(TeamTextureData colorPalette)
		{
			dirty = true;
			for(int i=0; i<colorPalette.Length; i++)
			{
                this[i].ApplyPalette(colorPalette[i]);
			}
		}
		
		/// <summary>
		/// Only the textures are copied, so the copy's Id is hashed from its content even when this
		/// object has an idOverride.
		/// </summary>
		public TeamTextureData Clone()
		{
			TeamTextureData copy = new TeamTextureData();
			foreach(var kvp in textures)
			{
				copy.textures.Add(kvp.Key, kvp.Value.Clone());
			}
			return copy;
		}

		public static TeamTextureData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			TeamTextureData customValue = new TeamTextureData();
			
			while(reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch(reader.Value.ToString())
					{
					case "textures":
						customValue.textures = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, TeamMergeableTexture>, string, TeamMergeableTexture>(reader, objectType, existingValue, serializer, TeamMergeableTexture.ReadJson);
						break;
					case "idOverride":
						customValue.idOverride = JsonDeserializer.DeserializeValue<string>(reader);
						break;
					default:
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			
			return customValue;
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class TeamTextureWranglerData {
		[JsonProperty]
		public SortedDictionary<string, List<ColorData>> colors = new SortedDictionary<string, List<ColorData>>();
		[JsonProperty]
		public SortedDictionary<string, TeamMergeTexturePool> texturePools = new SortedDictionary<string, TeamMergeTexturePool>();

		public TeamTextureWranglerData()
		{
		}

		public string Save()
		{
			string data = JsonConvert.SerializeObject(this);
			
			return data;
		}

		public static TeamTextureWranglerData Load(string json)
		{
			TeamTextureWranglerData data = JsonConvert.DeserializeObject<TeamTextureWranglerData>(json);
			
			data.Save();
			
			return data;
		}

		public static TeamTextureWranglerData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			TeamTextureWranglerData customValue = new TeamTextureWranglerData();
			
			while(reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch(reader.Value.ToString())
					{
					case "colors":
						// Each dictionary value is itself a JSON list, so the lambda reads that
						// list with ColorData.ReadJson for each item.
						JsonDeserializer.InstantiateMethod del = (JsonReader r, Type o, object e, JsonSerializer s) => {
							return JsonDeserializer.DeserializeList<ColorData>(r, o, e, s, ColorData.ReadJson);
						};
						customValue.colors = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, List<ColorData>>, string, List<ColorData>>(reader, objectType, existingValue, serializer, del);
						break;
					case "texturePools":
						customValue.texturePools = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, TeamMergeTexturePool>, string, TeamMergeTexturePool>(reader, objectType, existingValue, serializer, TeamMergeTexturePool.ReadJson);
						break;
					default:
						reader.Skip();
						break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			
			return customValue;
		}
	}
}
