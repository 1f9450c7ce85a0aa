/*
 * A match-flow tutorial's JSON is read and written by hand. The JsonConverter attribute routes
 * Newtonsoft through MatchFlowTutorialConverter, which forwards to the static ReadJson and
 * WriteJson. ReadJson walks the object token by token and hands MomentSettings to ReadMoments. For
 * each moment key, ReadMoments creates the settings class that MatchFlowData.InteractiveTutorials
 * gives for that moment and lets it read its own fields. WriteJson emits the same layout through
 * WriteJsonFields, so subclasses can add keys by overriding ReadJsonField and WriteJsonFields; the
 * concrete type is never written out and on read always comes from InteractiveTutorials.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData {
	[JsonConverter(typeof(MatchFlowTutorial.MatchFlowTutorialConverter))]
	public class MatchFlowTutorial {
		/// <summary>
		/// Read through JsonDeserializer.DeserializeListType and written with serializer.Serialize.
		/// It stays null when the JSON has no MomentOrder key.
		/// </summary>
		public List<MatchFlowData.Moment> MomentOrder;
		/// <summary>
		/// May be null after reading when the JSON gives null for MomentSettings; WriteJson then
		/// writes it as an empty object.
		/// </summary>
		public Dictionary<MatchFlowData.Moment, MomentTutorialSettings> MomentSettings {get; set;}
		public int NumOvertimeMoments;

		/// <summary>
		/// Field initialisers are the defaults kept for any key a settings object in the JSON
		/// leaves out, because ReadMoments starts from a fresh instance. Those defaults are empty
		/// strings, -1 for the three int overrides, and true for ShowCardBattle.
		/// </summary>
		public class MomentTutorialSettings {
			public string TutorialHeader = string.Empty;
			public string TutorialInfo = string.Empty;
			public string TutorialExtra = string.Empty;
			public string EndingText = string.Empty;
			public string PraiseText = string.Empty;
			public string FailEndingText = string.Empty;
			public string FailPraiseText = string.Empty;
			public bool ShowPostGamePraise;
			public bool ForceWinProbability;
			public bool ForceFailProbability;
			public int ProbabilityOverride = -1;
			public int NumProbabilityTargets = -1;
			public int TargetPositionOverride = -1;
			public bool AllowRedos;
			public bool ForceRedoOnNoProbability;
			public bool ShowCardBattle = true;
			public bool TeachProbability;
			public bool TeachProbabilityFail;
			public float TeachTargetCutoutScale;
			public bool ForceSpinnerLandsInBonus;

            /// <summary>
            /// Expects the reader on the settings object's StartObject and consumes tokens up to
            /// and including its EndObject. For each property name, ReadJsonField either reads the
            /// value or reports the key as unknown. For an unknown key, Skip passes over its value,
            /// nested objects included, so the key is ignored. Keys match case-sensitively.
            /// </summary>
            public void ReadJsonFields(JsonReader reader, Type objectType, JsonSerializer serializer) {
                while (reader.Read()) {
                    if (reader.TokenType == JsonToken.PropertyName){
                        bool useField = ReadJsonField(reader, objectType, serializer);
                        if (!useField)
                            reader.Skip();
                    }
                    
                    else if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
            }

            /// <summary>
            /// Returns true when the key was recognised and its value read, and false otherwise. An
            /// override can handle extra keys and pass the rest to this base method, which returns
            /// false for keys neither knows.
            /// </summary>
            protected virtual bool ReadJsonField(JsonReader reader, Type objectType, JsonSerializer serializer)
            {
                switch (reader.Value.ToString())
                {
                    case "ForceSpinnerLandsInBonus":
                        this.ForceSpinnerLandsInBonus = JsonDeserializer.DeserializeValue<bool>(reader);
                        break;
                    case "ShowPostGamePraise":
                        this.ShowPostGamePraise = JsonDeserializer.DeserializeValue<bool>(reader);
                        break;
					case "TutorialHeader":
                        this.TutorialHeader = JsonDeserializer.DeserializeValue<string>(reader);
                        break;
                    case "TutorialInfo":
                        this.TutorialInfo = JsonDeserializer.DeserializeValue<string>(reader);
                        break;
	                case "TutorialExtra":
                        this.TutorialExtra = JsonDeserializer.DeserializeValue<string>(reader);
                        break;
                    case "EndingText":
                        this.EndingText = JsonDeserializer.DeserializeValue<string>(reader);
                        break;
                    case "PraiseText":
                        this.PraiseText = JsonDeserializer.DeserializeValue<string>(reader);
                        break;
                    case "FailEndingText":
                        this.FailEndingText = JsonDeserializer.DeserializeValue<string>(reader);
                        break;
                    case "FailPraiseText":
                        this.FailPraiseText = JsonDeserializer.DeserializeValue<string>(reader);
                        break;
                    case "ForceWinProbability":
                        this.ForceWinProbability = JsonDeserializer.DeserializeValue<bool>(reader);
                        break;
                    case "ForceFailProbability":
                        this.ForceFailProbability = JsonDeserializer.DeserializeValue<bool>(reader);
                        break;
                    case "ProbabilityOverride":
                        this.ProbabilityOverride = JsonDeserializer.DeserializeValue<int>(reader);
                        break;
                    case "NumProbabilityTargets":
                        this.NumProbabilityTargets = JsonDeserializer.DeserializeValue<int>(reader);
                        break;
                    case "TargetPositionOverride":
                        this.TargetPositionOverride = JsonDeserializer.DeserializeValue<int>(reader);
                        break;
                    case "AllowRedos":
                        this.AllowRedos = JsonDeserializer.DeserializeValue<bool>(reader);
                        break;
                    case "ForceRedoOnNoProbability":
                        this.ForceRedoOnNoProbability = JsonDeserializer.DeserializeValue<bool>(reader);
                        break;
                    case "ShowCardBattle":
                        this.ShowCardBattle = JsonDeserializer.DeserializeValue<bool>(reader);
                        break;
                    case "TeachProbability":
                        this.TeachProbability = JsonDeserializer.DeserializeValue<bool>(reader);
                        break;
                    case "TeachProbabilityFail":
                        this.TeachProbabilityFail = JsonDeserializer.DeserializeValue<bool>(reader);
                        break;
                    case "TeachTargetCutoutScale":
                        this.TeachTargetCutoutScale = JsonDeserializer.DeserializeValue<float>(reader);
                        break;
                    default:
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Writes every key that ReadJsonField reads, so a write then read keeps these
            /// settings.
            /// </summary>
            public virtual void WriteJsonFields(JsonWriter writer, JsonSerializer serializer) {
                writer.WritePropertyName("ShowPostGamePraise");
                writer.WriteValue(this.ShowPostGamePraise);
                writer.WritePropertyName("TutorialHeader");
                writer.WriteValue(this.TutorialHeader);
                writer.WritePropertyName("TutorialInfo");
                writer.WriteValue(this.TutorialInfo);
                writer.WritePropertyName("TutorialExtra");
	            writer.WriteValue(this.TutorialExtra);
                writer.WritePropertyName("EndingText");
                writer.WriteValue(this.EndingText);
                writer.WritePropertyName("PraiseText");
                writer.WriteValue(this.PraiseText);
                writer.WritePropertyName("FailEndingText");
                writer.WriteValue(this.FailEndingText);
                writer.WritePropertyName("FailPraiseText");
                writer.WriteValue(this.FailPraiseText);
                writer.WritePropertyName("ForceWinProbability");
                writer.WriteValue(this.ForceWinProbability);
                writer.WritePropertyName("ForceFailProbability");
                writer.WriteValue(this.ForceFailProbability);
                writer.WritePropertyName("ProbabilityOverride");
                writer.WriteValue(this.ProbabilityOverride);
                writer.WritePropertyName("NumProbabilityTargets");
                writer.WriteValue(this.NumProbabilityTargets);
                writer.WritePropertyName("TargetPositionOverride");
                writer.WriteValue(this.TargetPositionOverride);
                writer.WritePropertyName("AllowRedos");
                writer.WriteValue(this.AllowRedos);
                writer.WritePropertyName("ForceRedoOnNoProbability");
                writer.WriteValue(this.ForceRedoOnNoProbability);
                writer.WritePropertyName("ShowCardBattle");
                writer.WriteValue(this.ShowCardBattle);
                writer.WritePropertyName("TeachProbability");
                writer.WriteValue(this.TeachProbability);
	            writer.WritePropertyName("TeachProbabilityFail");
	            writer.WriteValue(this.TeachProbabilityFail);
	            writer.WritePropertyName("TeachTargetCutoutScale");
                writer.WriteValue(this.TeachTargetCutoutScale);
                // The write order need not match ReadJsonField, because reading dispatches by
                // property name.
                writer.WritePropertyName("ForceSpinnerLandsInBonus");
                writer.WriteValue(this.ForceSpinnerLandsInBonus);
            }
        }

        /// <summary>
        /// Called with the reader on the MomentSettings property name. The first Read moves onto
        /// the value: a JSON null returns null, while a StartObject just falls through the loop.
        /// Each moment key is converted to a MatchFlowData.Moment and the reader is moved onto its
        /// StartObject. The settings instance then consumes tokens through its own EndObject, so
        /// the next EndObject seen here closes MomentSettings itself. A repeated moment key
        /// replaces the earlier settings.
        /// </summary>
        public static Dictionary<MatchFlowData.Moment, MomentTutorialSettings> ReadMoments(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer){
            //Attempts to read current moment definition as an object and populate settings
            var result = new Dictionary<MatchFlowData.Moment, MomentTutorialSettings>();
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName){
                    var currentMoment = JsonDeserializer.ConvertValue<MatchFlowData.Moment>(reader);
                    reader.Read();
                    
                    // The moment needs an entry in InteractiveTutorials whose type has a public
                    // parameterless constructor and derives from MomentTutorialSettings. Otherwise
                    // the "as" cast yields null and the next line throws.
                    var setObj = Activator.CreateInstance(MatchFlowData.InteractiveTutorials[currentMoment]) as MomentTutorialSettings;
                    setObj.ReadJsonFields(reader, objectType, serializer);
                    result[currentMoment] = setObj;
                    
                }
                else if (reader.TokenType == JsonToken.EndObject){
                    break;
                }
                else if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
            }
            return result;

        }

        /// <summary>
        /// Newtonsoft calls this with the reader on the object's StartObject. The loop reads
        /// properties until the first EndObject it meets, which is the matching one because nested
        /// values are consumed by the sub-readers. existingValue is not reused and a new instance
        /// is always returned. Unknown keys are skipped, and missing ones leave fields at null or
        /// 0.
        /// </summary>
        public static MatchFlowTutorial ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			var matchFlowTutorial = new MatchFlowTutorial();

			while (reader.Read()) {
				if (reader.TokenType == JsonToken.PropertyName) {
					switch (reader.Value.ToString()) {
						case "MomentOrder":
							matchFlowTutorial.MomentOrder = JsonDeserializer.DeserializeListType<List<MatchFlowData.Moment>, MatchFlowData.Moment>(reader, objectType, existingValue, serializer, null);
							break;
						case "NumOvertimeMoments":
							matchFlowTutorial.NumOvertimeMoments = JsonDeserializer.DeserializeValue<int>(reader);
							break;

						case "MomentSettings":
                            matchFlowTutorial.MomentSettings = ReadMoments(reader, objectType, existingValue, serializer);
					        break;

                        default:
							reader.Skip();
							break;
					}
				} else if (reader.TokenType == JsonToken.EndObject) {
					break;
				}
			}

			return matchFlowTutorial;
		}

		/// <summary>
		/// Writes MomentOrder, NumOvertimeMoments and MomentSettings in that order. Each moment key
		/// is its enum ToString() name. Each value is wrapped in its own object, so ReadJsonFields
		/// stops at the right EndObject when the JSON is read back.
		/// </summary>
		public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			if (value == null) {
				writer.WriteNull();
				return;
			}

			var matchFlowTutorial = (MatchFlowTutorial)value;

			writer.WriteStartObject();

			writer.WritePropertyName("MomentOrder");
			serializer.Serialize(writer, matchFlowTutorial.MomentOrder);

			writer.WritePropertyName("NumOvertimeMoments");
			writer.WriteValue(matchFlowTutorial.NumOvertimeMoments);

			writer.WritePropertyName("MomentSettings");
			writer.WriteStartObject();
			foreach (var momentSetting in matchFlowTutorial.MomentSettings ?? new Dictionary<MatchFlowData.Moment, MomentTutorialSettings>()) {
				writer.WritePropertyName(momentSetting.Key.ToString());
				writer.WriteStartObject();
				momentSetting.Value.WriteJsonFields(writer, serializer);
				writer.WriteEndObject();
			}
			writer.WriteEndObject();

			writer.WriteEndObject();
		}

		/// <summary>
		/// Bridges Newtonsoft to the static methods. CanConvert accepts MatchFlowTutorial and any
		/// subclass, while ReadJson always builds the base type.
		/// </summary>
		public class MatchFlowTutorialConverter : JsonConverter {
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
				MatchFlowTutorial.WriteJson(writer, value, serializer);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
				return MatchFlowTutorial.ReadJson(reader, objectType, existingValue, serializer);
			}

			public override bool CanConvert(Type objectType) {
				return typeof(MatchFlowTutorial).IsAssignableFrom(objectType);
			}
		}
	}
}
