/*
 * Plugs InteractivityTunables into Newtonsoft.Json by forwarding reads and writes, with their
 * arguments unchanged, to its static ReadJson and WriteJson methods.
 */
using System;
using Newtonsoft.Json;

namespace SportsData
{
    public class InteractivityTunablesConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            InteractivityTunables.WriteJson(writer, value, serializer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return InteractivityTunables.ReadJson(reader, objectType, existingValue, serializer);
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches InteractivityTunables and any class derived from it.
            return typeof(InteractivityTunables).IsAssignableFrom(objectType);
        }
    }
}
