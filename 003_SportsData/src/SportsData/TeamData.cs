/*
 * Serializable team data: names, texture and palette ids, a lineup of player ids, a card inventory
 * bucketed by item type, season records, matchmaking history and records per daily trophy type.
 * The constructors pre-fill every enum bucket so the typed getters can index directly.
 */
using System.Collections.Generic;
using UE = UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using JsonO = Newtonsoft.Json.JsonObjectAttribute;
using JsonP = Newtonsoft.Json.JsonPropertyAttribute;
using dortelor.tech;

namespace SportsData {
  [JsonO(MemberSerialization.OptIn)]
  public class PlayerLineup {

    public PlayerLineup() {
      players = new List<string>();
    }

    [JsonP]
    public List<string> players { get; internal set; }
  }

  [JsonO(MemberSerialization.OptIn)]
  public class CardInventory {
    public CardInventory() {
      items = new Dictionary<InventoryItemType, List<string>>();
      // Creates one list for each enum value below Count, so the players, boosts, evoItems and
      // abilities getters find their keys.
      for (int i = 0; i < (int)InventoryItemType.Count; ++i) {
        items[(InventoryItemType)i] = new List<string>();
      }
    }

    [JsonP]
    public Dictionary<InventoryItemType, List<string>> items { get; internal set; }

    public List<string> players {
      get {
        return items[InventoryItemType.Player];
      }
    }

    public List<string> boosts {
      get {
        return items[InventoryItemType.Boost];
      }
    }

    public List<string> evoItems {
      get {
        return items[InventoryItemType.Evolution];
      }
    }

    public List<string> abilities {
      get {
        return items[InventoryItemType.Ability];
      }
    }
  }

  public class TeamDataDict : Dictionary<string, TeamData> {
  }

  [JsonO(MemberSerialization.OptIn)]
  public class TeamData : Document {

    public TeamData() {
      lineup = new PlayerLineup();
      inventory = new CardInventory();
      record = new SeasonRecord();
      recentRecord = new SeasonRecord();
      matchmakingRecord = new List<MatchResult>();
      numPostMatchRewardsGranted = 0;
      dailyTrophyAlltime = new Dictionary<DailyTrophyType, SeasonRecord>();
      for (int i = 0; i < (int)DailyTrophyType.Count; i++) {
        // Seeds an entry for each DailyTrophyType below Count.
        dailyTrophyAlltime.getOrCreate((DailyTrophyType)i);
      };
    }

    [JsonP]
    public string name { get; internal set; }
    [JsonP]
    public string shortName { get; internal set; }
    [JsonP]
    public PlayerLineup lineup { get; internal set; }
    [JsonP]
    public string textureId { get; internal set; }
    [JsonP]
    public string paletteId { get; internal set; }
    [JsonP]
    public CardInventory inventory { get; internal set; }
    [JsonP]
    public SeasonRecord record;
    [JsonP]
    public SeasonRecord recentRecord;
    [JsonP]
    public List<MatchResult> matchmakingRecord;
    [JsonP]
    public int numPostMatchRewardsGranted;
    [JsonP]
    public Dictionary<DailyTrophyType, SeasonRecord> dailyTrophyAlltime;

    /// <summary>
    /// Builds a new SeasonRecord summed over all trophy types on every get, so changes to the
    /// returned object are not written back.
    /// </summary>
    public SeasonRecord dailyTrophyAlltimeSum {
      get {
        var record = new SeasonRecord();
        foreach ( var i in dailyTrophyAlltime ) {
          record.Add(i.Value);
        }
        return record;
      }
    }

    public static TeamData Create() {
      var result = new TeamData();
      return result;
    }

    /// <summary>
    /// Tolerates a null inventory, item map or bucket by skipping it, and gives 0 when nothing can
    /// be counted.
    /// </summary>
    public int GetTotalInventoryCount() {
      var num = 0;
      if (inventory != null && inventory.items != null) {
        foreach (var i in inventory.items.Values) {
          if (i != null) {
            num += i.Count;
          }
        }
      }
      return num;
    }

    /// <summary>
    /// Counts lineup players plus every inventory bucket. Unlike inventory, lineup is not
    /// null-checked.
    /// </summary>
    public int GetTotalCardCount() {
      return lineup.players.Count + GetTotalInventoryCount();
    }
  }
}
