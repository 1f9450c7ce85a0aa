/*
 * Wraps one player record from a JSON string. The constructor parses it once, copies out
 * templateId, rank, country and cardSet for fast filtering, and keeps the parsed JObject.
 * ToPlayerData converts that JObject into a full PlayerData only on its first call, then caches
 * it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SportsData
{
  public class CardCatalogPlayerData
  {
    /// <summary>
    /// Static, so one serializer with the reader settings is shared by every instance.
    /// </summary>
    private static JsonSerializer reader = JsonSerializer.Create(SerializerSettings.ReaderSettings);

    public string templateId;
    public ItemRank rank;
    public Country country;
    public int cardSet;

    private JObject _data;
    private PlayerData _playerData;

    public CardCatalogPlayerData(string json_string)
    {
      var jobj = JObject.Parse(json_string);
      _data = jobj;
      templateId = jobj["templateId"].Value<string>();
      // Rank and country come as strings in the JSON and are mapped to enum values by name.
      rank = StringToEnumValue.ToEnum<ItemRank>(jobj["rank"].Value<string>());
      country = StringToEnumValue.ToEnum<Country>(jobj["country"].Value<string>());
      cardSet = jobj["cardSet"].Value<int>();
    }

    public PlayerData ToPlayerData()
    {
      // Later calls return the same cached PlayerData, so changes made to it are seen by every
      // caller.
      if (_playerData == null)
      {
        _playerData = _data.ToObject<PlayerData>(reader);
      }
      return _playerData;
    }
  }
}
