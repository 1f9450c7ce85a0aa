/*
 * Simulates a league season. A team archetype is drawn from weighted seeding, and its Gaussian
 * parameters give a target win count and a draw chance. CalculateMatchResult then turns each game
 * index into a win, draw or loss. SimState keeps a table of entries and re-sorts it by points,
 * then goal differential, with the user's entry placed first among exact ties.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UE = UnityEngine;
using dortelor.tech;
using JsonO = Newtonsoft.Json.JsonObjectAttribute;
using JsonP = Newtonsoft.Json.JsonPropertyAttribute;
using MemberSer = Newtonsoft.Json.MemberSerialization;
using RE = SportsData.RandomExtensions.RandomExtensions;
using SportsData.RandomExtensions;
using SportsData;

namespace SportsData {
  public static class SimUtil {
    [JsonO(MemberSer.OptIn)]
    public class SimTeam {
      [JsonP]
      public string name;
      [JsonP]
      public string logo;
    }

    public class TeamArchetype {
      public GaussianParams GP;

      public GaussianParams WinPct;
      public GaussianParams ChanceForDraw;
    }

    /// <summary>
    /// The first targetWin indices (0-based) are wins. Each later index is a draw when
    /// r.NextFloat() falls below chanceForDraw, and a loss otherwise. For example, targetWin 3
    /// makes indices 0 to 2 wins. MatchResult.Count is only the starting value and every branch
    /// overwrites it.
    /// </summary>
    public static MatchResult CalculateMatchResult(hhRandom r, int index, int targetWin, double chanceForDraw) {
      var result = MatchResult.Count;
      if (index < targetWin) {
        result = MatchResult.Win;
      } else if (r.NextFloat() < chanceForDraw) {
        result = MatchResult.Draw;
      } else {
        result = MatchResult.Loss;
      }

      return result;
    }

    public static TeamArchetype GetTeamArchetype(hhRandom r, SortedDictionary<string, int> seeding, Dictionary<string, TeamArchetype> achetypes) {
      // Draws one key from seeding and looks it up in achetypes. A drawn key that is missing from
      // achetypes throws KeyNotFoundException.
      var val = r.DiscretePDF(seeding, 1)[0];
      var meh = achetypes[val];
      return meh;
    }

    public static void GetRecordProabilities(hhRandom r, TeamArchetype arch, int gameCount, out int targetWin, out double chanceForDraw) {
      chanceForDraw = RandomExtensions.RandomExtensions.Gaussian(r, arch.ChanceForDraw);
      // Half the sampled draw chance is taken off the sampled win percentage before it is scaled
      // by gameCount. The cast truncates toward zero: a 0.6 sample with a 0.2 draw chance over 10
      // games gives (0.6 - 0.1) * 10 = 5 wins. A negative product yields no wins in
      // CalculateMatchResult.
      var cfdCorrected = chanceForDraw * 0.5;
      targetWin = (int)((RandomExtensions.RandomExtensions.Gaussian(r, arch.WinPct) - cfdCorrected) * gameCount);
    }

    public class SimState {

      public List<Entry> sortedTable;
      public Entry userEntry;

      /// <summary>
      /// Gives the 1-based position of entry by reference equality, or -1 when entry is not in
      /// sortedTable.
      /// </summary>
      public int GetRank(Entry entry) {
        var rank = 1;
        foreach (var e in sortedTable) {
          if (entry == e) {
            return rank;
          }
          ++rank;
        }
        return -1;
      }

      /// <summary>
      /// Each call with the default true appends userEntry again, so pass false once it is already
      /// in the table.
      /// </summary>
      public void UpdateSortedTable(bool addUserEntry = true) {
        if (addUserEntry) {
          sortedTable.Add(userEntry);
        }

        var newTable = new List<Entry>();

        // NOTE: The requirement is that the user is ordered above all other
        // teams with the same number of points and goal diffs in the case of a
        // tie. We do that lexicographically using nested filters.
        var resorted = sortedTable.Where(x => true).OrderByDescending(x => x.record.Points);
        var uniquePoints = resorted.Select(x => x.record.Points).Distinct();

        // Walks the point groups from highest to lowest, then the goal-differential groups within
        // each, so the result is ordered lexicographically.
        foreach (var points in uniquePoints) {
          var nextResorted = resorted.Where(x => x.record.Points == points)
            .OrderByDescending(x => x.record.GoalDiffrential);

          var uniqueGD = nextResorted.Select(x => x.record.GoalDiffrential).Distinct();
          foreach (var diff in uniqueGD) {
            var thirdOrder = nextResorted.Where(x => x.record.GoalDiffrential == diff)
              .OrderByDescending(x => x == userEntry);
            newTable.AddRange(thirdOrder);
          }
        }
        // Replaces the list reference, so any list obtained from sortedTable earlier keeps the old
        // order.
        sortedTable = newTable;
      }

      public class Entry {
        public SimTeam team;
        public SeasonRecord record;

        public Entry(SimTeam team) {
          this.team = team;
          record = new SeasonRecord();
        }

        /// <summary>
        /// Gives the same order as UpdateSortedTable, where a negative result puts a first. Points
        /// come first: with a on 10 and b on 7, 7 - 10 = -3, so a ranks ahead. Ties fall back to
        /// the higher goal differential, and then playerEntry goes ahead.
        /// </summary>
        public class SortByRecord : IComparer<Entry> {
          public Entry playerEntry;
          public int Compare(Entry a, Entry b) {
            int pointsDiff = b.record.Points - a.record.Points;
            if (pointsDiff == 0) {
              if (a.record.GoalDiffrential < b.record.GoalDiffrential) {
                pointsDiff = 1;
              } else if (a.record.GoalDiffrential > b.record.GoalDiffrential) {
                pointsDiff = -1;
              }
            }

            if (pointsDiff == 0) {
              if (a == playerEntry) {
                pointsDiff = -1;
              } else if (b == playerEntry) {
                pointsDiff = 1;
              }
            }
            return pointsDiff;
          }
        }
      }
    }
  }
}
