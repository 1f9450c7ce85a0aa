/*
 * Character sockets that each hold a part id, colour and offset, and can follow another socket. A
 * socket built or fixed with an associated socket subscribes to it through
 * CharacterSocketObserver. When the associated socket's Attach changes its part, the attached
 * event calls this socket's OnNewSocketAttachment, which asks the character's asset wrangler for a
 * matching part and attaches it, so one change can cascade down a chain of sockets. Sockets read
 * from JSON or cloned have no character or subscription until FixSocket rebinds them.
 */
using System;
using Newtonsoft.Json;

namespace SportsData 
{
	/// <summary>
	/// Carries the socket whose part just changed; OnAttached also passes that same socket as the
	/// sender.
	/// </summary>
	public class NewSocketEventArgs : EventArgs {
		public CharacterSocket socket { get; set; }
	}
	
	[JsonObject( MemberSerialization.OptIn )]
	public class CharacterSocket : IDisposable, IOnNewSocketAttachment
	{
		[JsonProperty]
		public CharacterSocketIdentifier socketId;
		[JsonProperty]
		public string partId;
		[JsonProperty]
		public ColorData color = new ColorData();
		[JsonProperty]
		public TexturePoint offset = new TexturePoint();
		[JsonProperty]
		public bool buildIntoMesh = true;

		[JsonProperty]
		public CharacterSocket associated;
		[JsonProperty]
		public bool savePlayerSocketAssignment;
		
		/// <summary>
		/// Set only while this socket follows another; removeAssociation and Dispose release its
		/// subscription.
		/// </summary>
		CharacterSocketObserver<CharacterSocket> observeChange;
		
		public event NewSocketAttachment attached;
		
		// ctor
		public CharacterSocket() {
			scriptManaged = false;
		}
		
		// Ctr - with associated parts selection
		public CharacterSocket(CharacterSocket a_associated,
								CombinedCharacterData a_character,
								string a_socket,
								string a_partId,
								bool buildMesh,
								bool saveSocketData ) {
			scriptManaged = false;
			
			character = a_character;
			// character has to be set before this line, because its id becomes the character half
			// of the socket identifier.
			socketId = new CharacterSocketIdentifier( character.id, a_socket );
			partId = a_partId;
			savePlayerSocketAssignment = saveSocketData;
			buildIntoMesh = buildMesh;
			
			if( a_associated != null )
			{
				// Set the associated and observe its changes
				scriptManaged = true;
				associated = a_associated;
				// Subscribes immediately, so later part changes on the associated socket re-pick
				// this socket's part; nothing is picked for the associated socket's current part
				// here.
				observeChange = new CharacterSocketObserver<CharacterSocket>( this, associated );
			}
		}
		
		// Ctr - no associations
		public CharacterSocket(CombinedCharacterData a_character,
								string a_socket,
								string a_partId = null,
								bool buildMesh = true,
								bool saveSocketData = false ) {
			scriptManaged = false;
			
			character = a_character;
			socketId = new CharacterSocketIdentifier( character.id, a_socket );
			partId = a_partId;
			savePlayerSocketAssignment = saveSocketData;
			buildIntoMesh = buildMesh;
		}
		
		// ========================================================================
		// JSON OPERATION
		// ========================================================================
		public static CharacterSocket ReadJson( JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer ) {
			CharacterSocket tmp = new CharacterSocket();
			
			while( reader.Read() )
			{
				if( reader.TokenType == JsonToken.PropertyName )
				{
					switch( reader.Value.ToString() )
					{
						case "socketId":
							tmp.socketId = CharacterSocketIdentifier.ReadJson( reader, objectType, existingValue, serializer );
							break;
						
						case "partId":
							tmp.partId = JsonDeserializer.DeserializeValue<String>( reader );
							break;
						
						case "color":
							tmp.color = ColorData.ReadJson( reader, objectType, existingValue, serializer );
							break;
						
						case "offset":
							tmp.offset = TexturePoint.ReadJson( reader, objectType, existingValue, serializer );
							break;
							
						case "associated":
							// A nested socket is read recursively. A JSON null there reaches the
							// Null branch below, which leaves associated null.
							tmp.associated = ReadJson( reader, objectType, existingValue, serializer );
							break;
							
						case "buildIntoMesh":
							tmp.buildIntoMesh = JsonDeserializer.DeserializeValue<Boolean>( reader );
							break;
							
						case "savePlayerSocketAssignment":
							tmp.savePlayerSocketAssignment = JsonDeserializer.DeserializeValue<Boolean>( reader );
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
				else if( reader.TokenType == JsonToken.Null ) 
				{
					return null;
				}
			}
			
			return tmp;
		}
		
		// ========================================================================
		// FIELDS
		// ========================================================================
		public bool scriptManaged { get; protected set; }
		public CombinedCharacterData character { get; set; }
		
		
		// ========================================================================
		// METHODS
		// ========================================================================
		public CharacterSocket Clone() {
			// Copies socketId, colour and offset but shares the same associated instance, and
			// carries no character or subscription. The copy therefore doesn't react to changes
			// until FixSocket is called.
			return new CharacterSocket() {
						socketId = socketId.Clone(),
						partId = partId,
						color = color.Clone(),
						offset = offset.Clone(), 
						scriptManaged = scriptManaged, 
						associated = associated,
						savePlayerSocketAssignment = savePlayerSocketAssignment,
						buildIntoMesh = buildIntoMesh
					};
		}
		
		public bool HasAssociations(){
			return associated != null;
		}

		public void ToString( System.Text.StringBuilder builder )  {
			string combined = socketId.combinedId();

			builder.Append( "_" );
			builder.Append( partId );
			builder.Append( "_" );
			color.ToString(builder);
			builder.Append( "_" );
			offset.ToString(builder);
			builder.Append( "_" );
			builder.Append( scriptManaged );
			builder.Append( "_" );
			if( associated != null )
				builder.Append( associated.socketId.combinedId() );
		}
		
		public void removeAssociation() {
			scriptManaged = false;
			associated = null;
			if( observeChange != null )
				observeChange.Dispose();
			observeChange = null;
		}
		
		public void FixSocket( CombinedCharacterData a_character ){
			character = a_character;
			
			// The character's own socket with this id supplies the association, so associated is
			// replaced by the character's live instance rather than a deserialized copy.
			CharacterSocket tmpBase = character.GetSocket( socketId );

			if( tmpBase.associated != null ){
				associated = character.GetSocket( tmpBase.associated.socketId );
			}
			
			// Establish observation for script managed relationships.
			if( observeChange != null ){
				// Any earlier subscription is dropped first so the socket listens to one source at
				// most, and scriptManaged then reflects whether an association exists.
				observeChange.Dispose();
			}
			
			if( associated != null )
			{
				observeChange = new CharacterSocketObserver<CharacterSocket>( this, associated );
			}
			
			scriptManaged = associated != null;
		}
		
		// ========================================================================
		// EVENTING & OBSERVING
		// ========================================================================
		public void Attach( string a_partId ) {
			// The event fires only when the part id actually changes, so reattaching the same id
			// does nothing and a cascade stops once a socket's pick stays the same.
			if( partId != a_partId )
			{
				partId = a_partId;
				
				OnAttached();
			}
		}
		
		public void Clear(){
			// A socket whose partId is null still raises the event here, because null differs from
			// the empty string.
			Attach( String.Empty );
		}
		
		public virtual void OnAttached() {
			if( attached != null ) {
				NewSocketEventArgs args = new NewSocketEventArgs();
				args.socket = this;
				attached( this, args );
			}
		}


		// Callback from observed socket/attachment changing:
		public void OnNewSocketAttachment( System.Object sender, CharacterSocket newPart )  {
			// Uses the associated socket's new part as the observed part and takes the filters
			// from this socket's character. An empty candidate set attaches the empty string,
			// which clears this socket.
			Attach( character.assetWrangler.getAssociatedPartIdForSocketAndPart( 
				socketId, newPart.partId, character.Rank, character.SkinColour, character.Role, character.random ) );
		}
		
		// ========================================================================
		// DISPOSAL
		// ========================================================================
		public void Dispose(){
			if( observeChange != null )
				observeChange.Dispose();
		}
	}
}
