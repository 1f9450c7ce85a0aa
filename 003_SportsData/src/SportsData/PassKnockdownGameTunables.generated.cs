/*
 * Fills a PassKnockdownGameTunables object, a flat set of float and float-array settings, from one
 * JSON object read token by token. ReadJson matches each property name to a field. It reads
 * scalars with JsonDeserializer.DeserializeValue and reads arrays with DeserializeList, then
 * converts the list to an array. Properties not named in the switch are skipped, and reading stops
 * at the object's closing token.
 */
using UnityEngine;
using System;

using Newtonsoft;
using Newtonsoft.Json;

namespace SportsData
{
	/// <summary>
	/// Fields absent from the JSON keep their defaults: zero for the floats and null for the
	/// arrays.
	/// </summary>
	public class PassKnockdownGameTunables
	{
		public float AttemptTimeOutTime;
		public float TimeToSlowTime;
		public float FeedbackTime;
		
		/// <summary>
		/// The reader accepts any element count for the array fields; nothing here checks that
		/// MinStartPos, MaxStartPos or the offset arrays have a particular length.
		/// </summary>
		public float[] MinStartPos;
		public float[] MaxStartPos;
		public float PassBlockXOffset;
		
		public float PassBlockZOffset;
		public float PassReceiverXOffset;
		public float PassReceiverZOffset;
		
		public float DefenderToPassReceiverOffset;
		public float LineXSpacing;
		public float LineZOffset;
		
		public float LineToLineOffset;
		public float TargetPlaneZOffset;
		public float[] ChasePlayerOffset;
		
		public float TargetMomentScale;
		public float TapMinTimeToTargetOn;
		public float []TapTargetTime;
		public float TapMaxSlowTime;
		
		public float []CameraOffset;
		public float []CameraLookAtOffset;
		public float CameraBlendTime;

		public float[] LowSideOffset;
		public float[] HighSideOffset;
		public float[] HighOffset;

		public float BallSpeed;
		public float []TimeBeforeImpactToAct_Success;
		public float[] TimeBeforeImpactToAct_Failure;


		/// <summary>
		/// Returns a new instance on each call and never reads existingValue itself; it only passes
		/// it, with objectType and serializer, on to DeserializeList. For {"BallSpeed": 12, "Foo":
		/// [1,2]} the result has BallSpeed 12, every other float 0 and every array null, and Foo is
		/// skipped.
		/// </summary>
		public static PassKnockdownGameTunables ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			PassKnockdownGameTunables data = new PassKnockdownGameTunables();

			while( reader.Read() )
			{
				// Only property names and the closing EndObject are acted on. Any other token read
				// at this level, such as an opening StartObject, falls through and the loop reads
				// on.
				if (reader.TokenType == JsonToken.PropertyName)
				{
					// The switch matches names exactly and case-sensitively, so a differently
					// cased key goes to the default branch and is skipped. If a name appears
					// twice, the later value overwrites the earlier one.
					var value = reader.Value.ToString();

					switch (value)
					{
						case "AttemptTimeOutTime":
							data.AttemptTimeOutTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;
						case "TapTargetTime":
							// The list is copied into a fixed array, so the field holds as many
							// elements as DeserializeList returned.
							data.TapTargetTime = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;	
						case "TapMinTimeToTargetOn":
							data.TapMinTimeToTargetOn = JsonDeserializer.DeserializeValue<float>(reader);
							break;		
						case "TapMaxSlowTime":
							data.TapMaxSlowTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						
						case "TimeBeforeImpactToAct_Success":
							data.TimeBeforeImpactToAct_Success = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;
						case "TimeBeforeImpactToAct_Failure":
							data.TimeBeforeImpactToAct_Failure = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;
						
						case "TimeToSlowTime":
							data.TimeToSlowTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "FeedbackTime":
							data.FeedbackTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
							
						case "TargetMomentScale":
							data.TargetMomentScale = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MinStartPos":
							data.MinStartPos = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;	
						case "MaxStartPos":
							data.MaxStartPos = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;	
						case "PassBlockXOffset":
							data.PassBlockXOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;	

						case "PassBlockZOffset":
							data.PassBlockZOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;			
						case "PassReceiverXOffset":
							data.PassReceiverXOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;			
						case "PassReceiverZOffset":
							data.PassReceiverZOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;		

						case "DefenderToPassReceiverOffset":
							data.DefenderToPassReceiverOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;	
						case "LineXSpacing":
							data.LineXSpacing = JsonDeserializer.DeserializeValue<float>(reader);
							break;	
						case "LineZOffset":
							data.LineZOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;	

						case "LineToLineOffset":
							data.LineToLineOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;	
						case "TargetPlaneZOffset":
							data.TargetPlaneZOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;	
						case "ChasePlayerOffset":
							data.ChasePlayerOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;		

						case "CameraOffset":
							data.CameraOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;	
						case "CameraLookAtOffset":
							data.CameraLookAtOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;
						case "CameraBlendTime":
							data.CameraBlendTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						
						case "LowSideOffset":
							data.LowSideOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;	
						case "HighSideOffset":
							data.HighSideOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;	
						case "HighOffset":
							data.HighOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;									

						
						case "BallSpeed":
							data.BallSpeed = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						default:
                        {
							// Skip consumes the whole value of an unknown property, including
							// nested objects or arrays, so their inner EndObject tokens cannot end
							// this loop early.
							reader.Skip();
                            break;
						}
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					// The first EndObject met at this level closes the tunables object. If the
					// stream ends before it, Read returns false and the partly filled object is
					// still returned.
					break;
				}
			}

			return data;
		}
	}

}
