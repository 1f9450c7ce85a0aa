/*
 * Holds one character's look: a player template id, a texture id, eye, hair, brow, beard and skin
 * colours, rank, role and a sorted set of sockets keyed by socket name. Every visible setter and
 * every socket change reaches listeners through the single onAttachment event. The socket
 * observers are rebuilt by FixSockets whenever the sockets dictionary is replaced, and MixInSocket
 * keeps observers and sockets in step after that. Load, Clone and the copy constructor all finish
 * by calling FixSockets, after the texture and asset wranglers, which are not serialized, have
 * been attached.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// RMEJSON001 - Note: Object structure change.
// Instead of racial which is composed of individual items, it will be now composed of sockets which are identified by ids.
namespace SportsData
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CombinedCharacterData : IDisposable, IOnNewSocketAttachment
	{
		[JsonProperty]
		public string playerTemplateId;		// RMEJSON001 (renamed it from racial to reflect the type of data it contains)

		[JsonProperty]
		public string id;	// The key to look up the texture in the composite mesh system.  Only set the value if there is no racial data.

		[JsonProperty]
		private EyeColour eyeColour;		// Make sure to use the getters/setters for code

		[JsonProperty]
		private ColorData hairColourRGB = new ColorData();

		[JsonProperty]
		private ColorData browColourRGB = new ColorData();

		[JsonProperty]
		private ColorData beardColourRGB = new ColorData();

		[JsonProperty]
		private SkinColour skinColour;		// Make sure to use the getters/setters for code
		[JsonProperty]
		private ItemRank rank;		// Make sure to use the getters/setters for code
		[JsonProperty]
		private PlayerRole role;		// Make sure to use the getters/setters for code

		// RMEJSON001 - Sockets = items.
		[JsonProperty]
		public SortedDictionary<string, CharacterSocket> sockets{ get; private set; }

		/// <summary>
		/// One observer per socket, keyed by the same socket name as sockets.
		/// </summary>
		private Dictionary<string, CharacterSocketObserver<CombinedCharacterData>> socketObservers = new Dictionary<string, CharacterSocketObserver<CombinedCharacterData>>();

		public dortelor.tech.hhRandom random;

		public bool forceAddMeshes = false;

		public CharacterAssetWranglerData assetWrangler = null;
		public TeamTextureWranglerData textureWrangler = null;

		/// <summary>
		/// Takes only the template id, id and sockets from _data; colours, rank and role keep their
		/// defaults. The sockets dictionary is the same instance as in _data, so changes made
		/// through either object are seen by both.
		/// </summary>
		public CombinedCharacterData(CombinedCharacterData _data, TeamTextureWranglerData _textureWrangler, CharacterAssetWranglerData _assetWrangler)
		{
			playerTemplateId = _data.playerTemplateId;
			id = _data.id;
			sockets = _data.sockets;
			assetWrangler = _assetWrangler;
			textureWrangler = _textureWrangler;
			FixSockets();
		}

		public event OnNewSocketAttachment onAttachment;

		public EyeColour EyeColour { 
			get { return eyeColour; } 
			set
			{ 
				eyeColour = value; 

				// Event Listener
				if(onAttachment != null)
				{
					onAttachment(this, null);
				}
			} 
		}

		public ColorData HairColour {
			get 
			{
				return hairColourRGB; 
			}
			set 
			{ 
				hairColourRGB = value; 
				
				// Event Listener
				if(onAttachment != null)
				{
					onAttachment(this, null);
				}
			} 
		}

		public ColorData BrowColour {
			// A null brow colour falls back to the hair colour. Clone keeps that null, so the
			// fallback survives copying.
			get { return browColourRGB != null ? browColourRGB : hairColourRGB; }
			set { 
				browColourRGB = value; 
				
				// Event Listener
				if(onAttachment != null)
				{
					onAttachment(this, null);
				}
			} 
		}

		public ColorData BeardColour {
			get { return beardColourRGB != null ? beardColourRGB : hairColourRGB; }
			set { 
				beardColourRGB = value;

				// Event Listener
				if(onAttachment != null)
				{
					onAttachment(this, null);
				}
			} 
		}

		public SkinColour SkinColour { 
			get { return skinColour; } 
			set
			{ 
				skinColour = value; 

				// Event Listener
				if(onAttachment != null)
				{
					onAttachment(this, null);
				}
			} 
		}

		public ItemRank Rank { 
			get { return rank; } 
			set
			{ 
				rank = value; 

				// Event Listener
				if(onAttachment != null)
				{
					onAttachment(this, null);
				}
			} 
		}

		public PlayerRole Role { 
			get { return role; } 
			set
			{ 
				role = value; 

				// Event Listener
				if(onAttachment != null)
				{
					onAttachment(this, null);
				}
			} 
		}

		/// <summary>
		/// The sockets dictionary starts empty rather than null, so ReadJson, Clone and ToString
		/// can use it at once.
		/// </summary>
		public CombinedCharacterData()
		{
			id = string.Empty;
			sockets = new SortedDictionary<string, CharacterSocket>();
		}

		// RMEJSON001 - ReadJson is declared public as it will be accessed by the CombinedCharacterMeshModel.
		// Override the ReadJson for this elem.
		public static CombinedCharacterData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) 
		{
			CombinedCharacterData customValue = new CombinedCharacterData();
			
			while(reader.Read()) 
			{
				if (reader.TokenType == JsonToken.PropertyName) 
				{
					switch(reader.Value.ToString()) 
					{
						case "playerDataId":
							customValue.playerTemplateId = JsonDeserializer.DeserializeValue<string>(reader);
							break;

						case "id":
							customValue.id = JsonDeserializer.DeserializeValue<string>(reader);
							break;
						
						// RMEJSON001 - Now parsing sockets.
						case "sockets":
							customValue.sockets = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, CharacterSocket>, string, CharacterSocket>(reader, objectType, existingValue, serializer, CharacterSocket.ReadJson);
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

		/// <summary>
		/// Each socket of this object is looked up in other by its socketId, and the count goes up
		/// when both part ids are equal. For example, if two of three sockets hold the same parts,
		/// the result is 2.
		/// </summary>
		public int CountIdenticalParts( CombinedCharacterData other )
		{
			int count = 0;
			foreach (KeyValuePair<string, CharacterSocket> pair in this.sockets)
			{
				if (pair.Value.partId == other.GetSocket(pair.Value.socketId).partId)
				{
					count += 1;
				}
			}
			return count;
		}

		/// <summary>
		/// Colours and sockets are copied deeply; the wranglers are shared by reference. FixSockets
		/// runs last so the new observers watch the cloned sockets rather than this object's.
		/// </summary>
		public CombinedCharacterData Clone()
		{
			CombinedCharacterData clone = new CombinedCharacterData();

			// RMEJSON001 - Update parsing to reflect object structure change.
			clone.playerTemplateId = this.playerTemplateId;
			clone.id = this.id;
			clone.eyeColour = this.eyeColour;
			clone.hairColourRGB = this.hairColourRGB.Clone();
			clone.browColourRGB = this.browColourRGB != null ? this.browColourRGB.Clone() : null;
			// This goes through the BeardColour setter and raises onAttachment, but the new clone
			// has no subscribers yet.
			clone.BeardColour = this.beardColourRGB != null ? this.beardColourRGB.Clone() : null;
			clone.skinColour = this.skinColour;
			clone.rank = this.rank;
			clone.role = this.role;
			clone.assetWrangler = assetWrangler;
			clone.textureWrangler = textureWrangler;

			foreach(KeyValuePair<string, CharacterSocket> pair in sockets)
			{
				clone.sockets.Add(pair.Key, pair.Value.Clone());
			}

			clone.FixSockets();
			return clone;
		}

		public string Save()
		{
			// TypeNameHandling.Auto writes a type name only where a value's runtime type differs
			// from its declared type. Load uses the same setting, so those values round-trip.
			string data = JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings {
				TypeNameHandling = TypeNameHandling.Auto
			});

			return data;
		}

		/// <summary>
		/// Builds id, "_", then for each socket its key, "_" and its own text. The sockets are
		/// walked in sorted key order, so equal sockets give the same string whatever order they
		/// were added in.
		/// </summary>
		public override string ToString()
		{
			StringBuilder id = new StringBuilder();
			id.Append(this.id);
			id.Append("_");

			foreach(KeyValuePair<string, CharacterSocket> pair in sockets)
			{
				id.Append(pair.Key);
				id.Append("_");
				pair.Value.ToString(id);
			}

			return id.ToString();
		}

		/// <summary>
		/// Only the [JsonProperty] members are filled from the JSON. The wranglers are assigned
		/// before FixSockets runs, so they are in place when each socket is fixed.
		/// </summary>
		public static CombinedCharacterData Load(string json, TeamTextureWranglerData textureWrangler, CharacterAssetWranglerData assetWrangler)
		{
			JsonSerializerSettings serializerSettings = new JsonSerializerSettings();
			serializerSettings.TypeNameHandling = TypeNameHandling.Auto;
			serializerSettings.Binder = new SerializerSettings.TuningTypeBinder();
			CombinedCharacterData data = JsonConvert.DeserializeObject<CombinedCharacterData>(json, serializerSettings);
			data.assetWrangler = assetWrangler;
			data.textureWrangler = textureWrangler;
			data.FixSockets();
			return data;
		}

		// RMEJSON001
		// More methoss for socket based part mixing.
		public CharacterSocket GetSocket(string socket)
		{
			CharacterSocket result = null;
			// TryGetValue leaves result null when there is no such socket, so callers receive null
			// for an unknown name.
			sockets.TryGetValue(socket, out result);
			return result;
		}

		public CharacterSocket GetSocket(CharacterSocketIdentifier socket)
		{
			CharacterSocket result = null;
			sockets.TryGetValue(socket.socket, out result);
			return result;
		}

		/// <summary>
		/// Clears all observers first and then adds one per socket. Without the clear, the Add
		/// calls would throw on keys left over from an earlier call.
		/// </summary>
		public void FixSockets()
		{
			socketObservers.Clear();
            foreach (var sock in sockets)
            {
                sock.Value.FixSocket(this);
                socketObservers.Add(sock.Key, new CharacterSocketObserver<CombinedCharacterData>(this, sock.Value));
            }
		}

		public void RandomizeSockets()
		{
		}

		public void AddSocketType(string socketName)
		{
			MixInSocket(new CharacterSocket(this, socketName ));
		}

		/// <summary>
		/// When the name is new, an observer and the socket are both added. When it already exists,
		/// the old observer is disposed and then replaced together with the socket, so exactly one
		/// observer is kept per key.
		/// </summary>
		public void MixInSocket(CharacterSocket socketUpdate)
		{
			if(!sockets.ContainsKey(socketUpdate.socketId.socket))
			{
				socketObservers.Add(socketUpdate.socketId.socket, new CharacterSocketObserver<CombinedCharacterData>(this, socketUpdate));
				sockets.Add(socketUpdate.socketId.socket, socketUpdate);
				return;
			}

			socketObservers[socketUpdate.socketId.socket].Dispose();
			socketObservers[socketUpdate.socketId.socket] = new CharacterSocketObserver<CombinedCharacterData>(this, socketUpdate);
			sockets[socketUpdate.socketId.socket] = socketUpdate;
		}

		/// <summary>
		/// Relays a socket's attachment to onAttachment, passing the original sender and part
		/// through unchanged.
		/// </summary>
		public void OnNewSocketAttachment(object sender, CharacterSocket newPart)
		{
			// Event Listener
			if(onAttachment != null)
			{
				onAttachment(sender, newPart);
			}
		}

		public void Dispose()
		{

		}


	}
}
