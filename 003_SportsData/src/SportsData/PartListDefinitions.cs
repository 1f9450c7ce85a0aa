/*
 * Part-list data used to choose part ids for character sockets, with Json.NET reading done by
 * hand. Each ReadJson moves the reader forward property by property, skips names it doesn't know
 * and stops at its object's EndObject, passing nested values to the matching type's ReadJson or to
 * the JsonDeserializer helpers. CharacterAssetWranglerData keys its lists by string: socket lists
 * by a socket's combined id, and the other lists by the ToString of a skin colour, rank or role.
 * Its pickers intersect these lists to narrow a socket's candidates before making a random choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;


namespace SportsData 
{
	/// <summary>
	/// Pairs one part id (associatedPartId) with the part id on another socket (targetPartId) that
	/// it belongs with. Lists of these pairs are keyed by the associated socket's combined id.
	/// </summary>
	[JsonObject( MemberSerialization.OptIn )]
	public class AssociatedSocketData
	{
		[JsonProperty]
		public string associatedPartId;
		[JsonProperty]
		public string targetPartId;
		
		public AssociatedSocketData() {}
		
		public AssociatedSocketData( string a_associatedPartId, string a_targetPartId )
		{
			associatedPartId = a_associatedPartId;
			targetPartId = a_targetPartId;
		}
		
		public static AssociatedSocketData ReadJson( JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer )
		{
			AssociatedSocketData tmp = new AssociatedSocketData();
			
			while( reader.Read() )
			{
				if( reader.TokenType == JsonToken.PropertyName )
				{
					switch( reader.Value.ToString() )
					{
						case "associatedPartId":
							tmp.associatedPartId = JsonDeserializer.DeserializeValue<String>( reader );
							break;
						
						case "targetPartId":
							tmp.targetPartId = JsonDeserializer.DeserializeValue<String>( reader );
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
	}
	
	[Serializable]
	[JsonObject( MemberSerialization.OptIn )]
	public class CharacterSocketIdentifier
	{
		[JsonProperty]
		public string character;
		[JsonProperty]
		public string socket;
		
		public CharacterSocketIdentifier( string characterId, string socketId )
		{
			character = characterId;
			socket = socketId;
		}
		
		public CharacterSocketIdentifier() {}
		
		/// <summary>
		/// Builds the key into the wrangler's dictionaries; character "c1" and socket "helmet" give
		/// "c1_helmet".
		/// </summary>
		public string combinedId()
		{
			return character + "_" + socket;
		}
		
		public CharacterSocketIdentifier Clone()
		{
			return new CharacterSocketIdentifier( character, socket );
		}
		
		public static CharacterSocketIdentifier ReadJson( JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer )
		{
			CharacterSocketIdentifier tmp = new CharacterSocketIdentifier();
			
			while( reader.Read() )
			{
				if( reader.TokenType == JsonToken.PropertyName )
				{
					switch( reader.Value.ToString() )
					{
						case "character":
							tmp.character = JsonDeserializer.DeserializeValue<String>( reader );
							break;
						
						case "socket":
							tmp.socket = JsonDeserializer.DeserializeValue<String>( reader );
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
	}
	
	[JsonObject( MemberSerialization.OptIn )]
	public class CharacterAssetWranglerData
	{
		[JsonProperty]
		public SortedDictionary<String, List<String> > partLists = new SortedDictionary<String, List<String> >();
		[JsonProperty]
		public SortedDictionary<String, List<String> > ethnicityPartLists = new SortedDictionary<String, List<String> >();
		[JsonProperty]
		public SortedDictionary<String, List<String> > rankPartLists = new SortedDictionary<String, List<String> >();
		[JsonProperty]
		public SortedDictionary<String, List<String> > rolePartLists = new SortedDictionary<String, List<String> >();
		
		// Associations between Sockets and their Parts, and other Sockets and their Parts.
		// For Example (pseudo-code) :
		//  AssociatedParts[ (helmet_socket + helmet_option3) ] = // Tie this helmet...
		//       [ (facemask_socket + helmet_option3) ] + // To this facemask...
		//		 [ (facial_hair_socket + helmet_option3) ]  // And this facial hair
		[JsonProperty]
		public SortedDictionary<String, List<AssociatedSocketData> > associatedPartLists = new SortedDictionary<String, List<AssociatedSocketData> >();
		
		// ========================================================================
		// DESERIALIZATION
		// ========================================================================
		public static CharacterAssetWranglerData ReadJson( JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer )
		{
			CharacterAssetWranglerData tmp = new CharacterAssetWranglerData();
			
			while( reader.Read() )
			{
				if( reader.TokenType == JsonToken.PropertyName )
				{
					switch( reader.Value.ToString() )
					{
					case "partLists":{
							// Each dictionary value is a list, so the dictionary helper is given a
							// creator delegate that reads one list of strings per key. The next
							// three cases repeat this for their own dictionaries.
							JsonDeserializer.InstantiateMethod tmpCreator = delegate( JsonReader r, System.Type o, object e, JsonSerializer s ) {
								return JsonDeserializer.DeserializeList<String>( r, o, e, s );
							};
							tmp.partLists =	JsonDeserializer.DeserializeDictionaryType<SortedDictionary<String, List<String> >, String, List<String> >
							( reader, objectType, existingValue, serializer, tmpCreator );
							}
							break;
						
						case "ethnicityPartLists":{
							JsonDeserializer.InstantiateMethod tmpCreator = delegate( JsonReader r, System.Type o, object e, JsonSerializer s ) {
								return JsonDeserializer.DeserializeList<String>( r, o, e, s );
							};
							tmp.ethnicityPartLists =	JsonDeserializer.DeserializeDictionaryType<SortedDictionary<String, List<String> >, String, List<String> >
							( reader, objectType, existingValue, serializer, tmpCreator );
							}
							break;
							
						case "rankPartLists":{
							JsonDeserializer.InstantiateMethod tmpCreator = delegate( JsonReader r, System.Type o, object e, JsonSerializer s ) {
								return JsonDeserializer.DeserializeList<String>( r, o, e, s );
							};
							tmp.rankPartLists =	JsonDeserializer.DeserializeDictionaryType<SortedDictionary<String, List<String> >, String, List<String> >
							( reader, objectType, existingValue, serializer, tmpCreator );
							}
							break;
							
						case "rolePartLists":{
							JsonDeserializer.InstantiateMethod tmpCreator = delegate( JsonReader r, System.Type o, object e, JsonSerializer s ) {
								return JsonDeserializer.DeserializeList<String>( r, o, e, s );
							};
							tmp.rolePartLists =	JsonDeserializer.DeserializeDictionaryType<SortedDictionary<String, List<String> >, String, List<String> >
							( reader, objectType, existingValue, serializer, tmpCreator );
							}
							break;
						
						case "associatedPartLists":{
							JsonDeserializer.InstantiateMethod tmpCreator = delegate( JsonReader r, System.Type o, object e, JsonSerializer s ) {
								// Association values are objects, so each list element is read
								// through AssociatedSocketData.ReadJson.
								return JsonDeserializer.DeserializeList<AssociatedSocketData>( r, o, e, s, AssociatedSocketData.ReadJson );
							};
							tmp.associatedPartLists = 	JsonDeserializer.DeserializeDictionaryType<SortedDictionary<String, List<AssociatedSocketData> >, String, List<AssociatedSocketData> >
							( reader, objectType, existingValue, serializer, tmpCreator );
							}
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
		
		/// <summary>
		/// Fills the JsonProperty-marked dictionaries through JsonConvert.
		/// </summary>
		public static CharacterAssetWranglerData Load( string json )
		{
			return JsonConvert.DeserializeObject<CharacterAssetWranglerData>( json );
		}
				
		public string getRandomPartIdForSocket( CharacterSocket socket,
							ItemRank rank,
							SkinColour color,
							PlayerRole role,
							dortelor.tech.hhRandom random,
							bool allowEmpty = false )
		{
			// Candidates come from partLists under the socket's combined id. A socket with no
			// entry, or an empty list, goes straight to the String.Empty return.
			List<String> candidatePartIds = null;
			partLists.TryGetValue( socket.socketId.combinedId() , out candidatePartIds );
			
			if( candidatePartIds != null && candidatePartIds.Count > 0 )
			{
				List<String> ethnicityPartList;
				List<String> rankPartList;
				List<String> rolePartList;
				ethnicityPartLists.TryGetValue( color.ToString(),  out ethnicityPartList );
				rankPartLists.TryGetValue( rank.ToString(), out rankPartList );
				rolePartLists.TryGetValue( role.ToString(), out rolePartList );
				
				// A part is kept only if it appears in all three of the ethnicity, rank and role
				// lists, and if any of those lists is missing every candidate is dropped. For
				// example, candidates {h1, h2} with ethnicity {h1, h2}, rank {h1} and role {h1,
				// h2} leave {h1}.
				List<String> validParts = candidatePartIds.Where(
							delegate( String tmpPartId ) {
								return ethnicityPartList != null && 
										rankPartList != null &&
										rolePartList != null && 
										ethnicityPartList.Contains( tmpPartId ) &&
										rankPartList.Contains( tmpPartId ) &&
										rolePartList.Contains( tmpPartId );
							}).ToList();
				
				// validParts is a new list from ToList, so adding the empty string here leaves
				// partLists unchanged. With allowEmpty set, even an empty filter result still has
				// one candidate.
				List<String> tmpCandidateStrings = validParts;
				if( allowEmpty ){
					tmpCandidateStrings.Add( String.Empty );
				}
				
				if( tmpCandidateStrings.Count > 0 )
				{
					// A null result from the choice falls through to String.Empty, the same value
					// returned when nothing qualifies.
					var tmpReturn = random.Choice( tmpCandidateStrings );
					if( tmpReturn != null ) {
						return tmpReturn;
					}
				}
			}
			
			return String.Empty;
		}
		
		// Select randomly...
		public string getAssociatedPartIdForSocketAndPart( 
				CharacterSocketIdentifier associatedSocket,
				string observedPartId,
				ItemRank rank,
				SkinColour color,
				PlayerRole role,
				dortelor.tech.hhRandom random )
		{
			// The candidate list can hold the same id more than once when several associations
			// share it. Each copy is one slot for the index drawn below, so duplicated ids are
			// picked more often.
			var candidatePartIds = getCandidateAssociatedPartIdsForSocketAndPart( associatedSocket, observedPartId, color, rank, role );
			if( candidatePartIds.Count == 0 ){
				return string.Empty;
			}
			
			return candidatePartIds[ random.Next( 0, candidatePartIds.Count ) ];
		}
		
		public List<string> getCandidateAssociatedPartIdsForSocketAndPart( 
				CharacterSocketIdentifier associatedSocket,
				string observedPartId,
				SkinColour color = SkinColour.All,
				ItemRank rank = ItemRank.None,
				PlayerRole role = PlayerRole.None )
		{
			// Get the list of associations we should search through:
			List<AssociatedSocketData> associations = null;
			// Associations are keyed by the socket being filled, not by the observed one. A socket
			// with no entry produces an empty list.
			associatedPartLists.TryGetValue( associatedSocket.combinedId(), out associations );

			// Reset the list of valid Associated Part Ids
			List<string> validAssociatedPartIds = new List<string>();

			// Only associations whose targetPartId equals the observed part count. With (fm1 for
			// helmet3) and (fm2 for helmet4) and an observed part of helmet3, only fm1 is
			// considered.
			if( associations != null )
			{
				// Iterate on all valid associations:
				foreach( var association in associations )
				{
					// Filter based on selected part:
					if( association.targetPartId == observedPartId )
					{
						// Return either the default list, or if applicable, an ethnicity restricted set
						List<String> ethnicityPartList;
						// SkinColour.All skips the ethnicity filter entirely. Any other colour
						// requires both the target and the associated part to be in that colour's
						// list, and a colour with no list admits nothing.
						ethnicityPartLists.TryGetValue( color.ToString(), out ethnicityPartList );

						// Also apply rank rules when needed:
						List<String> rankPartList;
						rankPartLists.TryGetValue( rank.ToString(), out rankPartList );

						// Append the associated part to the list of valid IDs
						if( color == SkinColour.All ||
							(ethnicityPartList != null &&
							ethnicityPartList.Contains ( association.targetPartId ) &&
							ethnicityPartList.Contains ( association.associatedPartId))
							)
						{
							// The rank filter follows the same rule, with ItemRank.None skipping
							// it.
							if( rank == ItemRank.None ||
								(rankPartList != null &&
								rankPartList.Contains( association.targetPartId ) &&
								rankPartList.Contains( association.associatedPartId ))
								)
							{
								validAssociatedPartIds.Add( association.associatedPartId );
							}
						}
					}
				}
			}
			
			// Returns a new list on each call, which is empty rather than null when nothing
			// matches.
			return validAssociatedPartIds;
		}
	}
}
