/*
 * Carries the single-tackling game's tunables and reads them from a JSON object. ReadJson fills a
 * fresh instance key by key: scalars go through JsonDeserializer.DeserializeValue, and float
 * arrays go through DeserializeList and then ToArray. TackleZoneScenarios goes through a
 * three-level chain: a dictionary helper calls a list helper, which calls
 * ActionZoneScenario.ReadJson for each element. Unrecognised keys are skipped, and missing ones
 * leave their fields at the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace SportsData {
	[JsonObject]
	public class SingleTacklingGameTunables {
		/// <summary>
		/// MinStartPos and MaxStartPos are independent arrays. No check ties their lengths together
		/// or orders their elements.
		/// </summary>
		public float[] MinStartPos;
		public float[] MaxStartPos;
		/// <summary>
		/// The only bool tunable here. It is false unless the JSON sets it.
		/// </summary>
		public bool UseTransparentPlayer;

		public float ChaserDistance;
		/// <summary>
		/// Each Min/Max pair in this class is read as two keys with no ordering check.
		/// </summary>
		public float ExtrasMinDistSide;
		public float ExtrasMaxDistSide;
		public float ExtrasMinDistBall;
		public float ExtrasMaxDistBall;
		public float DefenderToMarkSpacingMin;
		public float DefenderToMarkSpacingMax;
		public float RunnerDistance;

		public float TacklerXOffset;

		public float RunnerSpeed;
		public float RunnerCutDistance;

		public float HintStartTime;
		public float HintMinTime;
		public float HintMaxTime;
		public float TackleMinTime;
		public float TackleMaxTime;
		public float TacklerBuffer;

		public float[] CameraOffset;
		public float[] CameraLookAtOffset;
		public float[] CameraOffsetTackle;
		public float[] CameraLookAtOffsetTackle;
		public float TackleCameraBlendTime;

		/// <summary>
		/// Maps each DifficultyLevel to a list of ActionZoneScenario objects. It stays null if the
		/// JSON has no TackleZoneScenarios key, and a level absent from the JSON has no entry.
		/// </summary>
		public Dictionary<DifficultyLevel, List<ActionZoneScenario>> TackleZoneScenarios;

		public SingleTacklingGameTunables() {
		}

		/// <summary>
		/// The loop stops at the first EndObject it reads and returns the instance as filled so
		/// far. Every helper, including the nested scenario chain, must therefore leave no unread
		/// EndObject from its value.
		/// </summary>
		public static SingleTacklingGameTunables ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {
			var self = new SingleTacklingGameTunables();

			// read the json stream unrtil we don't have anything left or we reach the end of the object.
			while( reader.Read() && reader.TokenType != JsonToken.EndObject ) {
				if( reader.TokenType == JsonToken.PropertyName ) {
					switch( reader.Value.ToString() ) {
						case "MinStartPos":
							self.MinStartPos = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "MaxStartPos":
							self.MaxStartPos = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "UseTransparentPlayer":
							self.UseTransparentPlayer = JsonDeserializer.DeserializeValue<bool>( reader );
							break;

						case "ChaserDistance":
							self.ChaserDistance = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "ExtrasMinDistSide":
							self.ExtrasMinDistSide = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "ExtrasMaxDistSide":
							self.ExtrasMaxDistSide = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "ExtrasMinDistBall":
							self.ExtrasMinDistBall = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "ExtrasMaxDistBall":
							self.ExtrasMaxDistBall = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "DefenderToMarkSpacingMin":
							self.DefenderToMarkSpacingMin = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "DefenderToMarkSpacingMax":
							self.DefenderToMarkSpacingMax = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "RunnerDistance":
							self.RunnerDistance = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TacklerXOffset":
							self.TacklerXOffset = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "RunnerSpeed":
							self.RunnerSpeed = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "RunnerCutDistance":
							self.RunnerCutDistance = JsonDeserializer.DeserializeValue<float>( reader );
							break;
	
						case "HintStartTime":
							self.HintStartTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "HintMinTime":
							self.HintMinTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "HintMaxTime":
							self.HintMaxTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TackleMinTime":
							self.TackleMinTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TackleMaxTime":
							self.TackleMaxTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TacklerBuffer":
							self.TacklerBuffer = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "CameraOffset":
							self.CameraOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "CameraLookAtOffset":
							self.CameraLookAtOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "CameraOffsetTackle":
							self.CameraOffsetTackle = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "CameraLookAtOffsetTackle":
							self.CameraLookAtOffsetTackle = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "TackleCameraBlendTime":
							self.TackleCameraBlendTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TackleZoneScenarios":
							// The inner delegate builds one ActionZoneScenario through that type's
							// own ReadJson, passing on all four arguments.
							JsonDeserializer.InstantiateMethod instantiateTackleZoneScenariosCall = ( ri, oi, ei, si ) => { return ActionZoneScenario.ReadJson( ri, oi, ei, si ); };
							// The outer delegate reads one list per dictionary value. It passes
							// the inner delegate so that each element is built by
							// ActionZoneScenario.ReadJson.
							JsonDeserializer.InstantiateMethod instantiateListedTackleZoneScenariosCall = ( r, o, e, s ) => { return JsonDeserializer.DeserializeList<ActionZoneScenario>( r, o, e, s, instantiateTackleZoneScenariosCall ); };
							// The dictionary helper receives the outer delegate to build each
							// value. Both delegates are created anew each time this key is met,
							// and a repeated key replaces the whole dictionary.
							self.TackleZoneScenarios = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, List<ActionZoneScenario>>, DifficultyLevel, List<ActionZoneScenario>>( reader, objectType, existingValue, serializer, instantiateListedTackleZoneScenariosCall );
							break;

						default:
							// Skip jumps past an unknown property's whole value, nested objects
							// and arrays included.
							reader.Skip();
							break;
					}
				}
				else {
					if( reader.TokenType == JsonToken.EndObject )
						break;
				}
			}

			return self;
		}
	}
}
