/*
 * Holds one pair of shared JSON settings, for writing and reading, which stay null until
 * SetJsonSerializerSettings assigns them. TuningCache reads ReaderSettings when it loads its
 * sections file.
 */
using SportsData;
using Newtonsoft.Json;

namespace Sky
{
    public static class SkySerializer
    {
        static JsonSerializerSettings _serializerSettings;
        static JsonSerializerSettings _deserializerSettings;

        public static JsonSerializerSettings WriterSettings { get { return _serializerSettings; } }
        public static JsonSerializerSettings ReaderSettings { get { return _deserializerSettings; } }

        public static void SetJsonSerializerSettings(JsonSerializerSettings serializerSettings, JsonSerializerSettings deserializerSettings)
        {
            _serializerSettings = serializerSettings;
            _deserializerSettings = deserializerSettings;
        }

    }
}
