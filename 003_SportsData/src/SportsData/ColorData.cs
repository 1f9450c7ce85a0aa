/*
 * Holds one RGBA colour as four channels in an int array, which is the only serialized member; the
 * byte properties read and write that array. Float constructors scale values from 0 to 1 up to 0
 * to 255. The list and array setters copy up to four channels, and ReadJson rebuilds an instance
 * from a "colors" property. Distance, Equal and the white and black tests compare colours.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData {
	[JsonObject( MemberSerialization.OptIn )]
	public class ColorData {
		// Serialization
		[JsonProperty]
		int[] colors = new int[4]{ 255, 255, 255, 255 };
		
		// Constructors
		public ColorData() : this( (byte)255, (byte)255, (byte)255, (byte)255)
		{
		}
		
		public ColorData( byte Red, byte Green, byte Blue ) : this(Red, Green, Blue, (byte)255 )
		{
		}
		
		public ColorData( byte Red, byte Green, byte Blue, byte Alpha )
		{
			R = Red;
			G = Green;
			B = Blue;
			A = Alpha;
		}
		
		public ColorData( float Red, float Green, float Blue ) : this( Red, Green, Blue, (float)1.0f )
		{
		}
		
		/// <summary>
		/// Each channel is multiplied by 255 and then truncated by the byte cast, so 0.5f becomes
		/// 127 and 1.0f becomes 255.
		/// </summary>
		public ColorData( float Red, float Green, float Blue, float Alpha )
		{
			R = (byte)(Red * 255);
			G = (byte)(Green * 255);
			B = (byte)(Blue * 255);
			A = (byte)(Alpha * 255);
		}
		
		public ColorData( List<byte> channels )
		{
			setFromArray( channels );
		}
		
		public ColorData( byte[] channels )
		{
			setFromArray( channels );
		}
		
		// Comparison
		public double Distance( ColorData right ) {
			// Weighted RGB distance in which the red and blue weights shift with the mean red. For
			// white against black, rmean is 127 and r, g and b are 255 each, so the terms are
			// 162308, 260100 and 162562 and the result is about 764.8.
			long rmean = ((long)R + (long)right.R ) / 2;
			long r = (long)R - (long)right.R;
			long g = (long)G - (long)right.G;
			long b = (long)B - (long)right.B;
			return System.Math.Sqrt((((512+rmean)*r*r)>>8) + 4*g*g + (((767-rmean)*b*b)>>8));
		}
		
		public ColorData Clone() {
			return new ColorData( R, G, B, A );	
			
		}
		
		public void ToString( System.Text.StringBuilder builder ){
			builder.Append( R );
			builder.Append( "_" );
			builder.Append( G );
			builder.Append( "_" );
			builder.Append( B );
			builder.Append( "_" );
			builder.Append( A );
		}
		
		public bool Equal( ColorData other ){
			bool output;
			output = R == other.R;
			output &= G == other.G;
			output &= B == other.B;
			output &= A == other.A;
			return output;
		}
		
		// Properties
		public byte R { 
			get { return (byte) colors[ 0 ]; }
			set { colors[ 0 ] = (int) value; }
		}
		
		public byte G { 
			get { return (byte) colors[ 1 ]; }
			set { colors[ 1 ] = (int) value; }
		}
		
		public byte B { 
			get { return (byte) colors[ 2 ]; }
			set { colors[ 2 ] = (int) value; }
		}
		
		public byte A { 
			get { return (byte) colors[ 3 ]; }
			set { colors[ 3 ] = (int) value; }
		}
		
		public float percentR(){ return (float) colors[ 0 ] / 255.0f; }
		public float percentG(){ return (float) colors[ 1 ] / 255.0f; }
		public float percentB(){ return (float) colors[ 2 ] / 255.0f; }
		public float percentA(){ return (float) colors[ 3 ] / 255.0f; }
		
		public bool isWhite(){
			return G == 255 && R == 255 && B == 255 && A == 255;
		}
		
		/// <summary>
		/// Black here also requires alpha 0, so opaque (0,0,0,255) is not black, while isWhite
		/// requires alpha 255.
		/// </summary>
		public bool isBlack() {
			return R == 0 && G == 0 && B == 0 && A == 0;
		}
	
		// Utility 
		public void setFromArray( List<byte> channels )
		{
			// A null list leaves the colour unchanged. A list shorter than four overwrites only
			// the leading channels, so { 10, 20 } applied to white gives 10, 20, 255, 255.
			if( channels != null )
			{
				for( int i = 0; i < 4 && i < channels.Count; ++i ) {
					colors[i] = channels[i];
				}
			}
		}
		
		public void setFromArray( byte[] channels )
		{
			for( int i = 0; i < 4 && i < channels.Length; ++i ) {
				colors[i] = channels[i];
			}
		}

		public byte[] getArray(){
			byte[] color = new byte[ 4 ];
			for( int i = 0; i < 4; ++i ) {
				color[i] = (byte) colors[i];
			}
			return color;
		}
		
		public static ColorData ReadJson( JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer )
		{
			// Starts from opaque white, so a missing "colors" property yields white. Unknown
			// properties are skipped, and reading stops at this object's EndObject.
			ColorData tmp = new ColorData();
			
			while( reader.Read() )
			{
				if( reader.TokenType == JsonToken.PropertyName )
				{
					switch( reader.Value.ToString() )
					{
						case "colors":
							tmp.colors = JsonDeserializer.DeserializeList<int>( reader, objectType, existingValue, serializer ).ToArray();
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
}
