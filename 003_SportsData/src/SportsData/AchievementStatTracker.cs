using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData
{
    /// <summary>
    /// The player's counters for achievements, daily challenges and records. A counter is one
    /// AchievementStat under a category path, e.g. W under "Record" or Complete under
    /// "Currency.Earn.Standard"; a sum over a category adds every path it starts.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AchievementStatTracker : Document
    {
        [JsonProperty]
        private Dictionary<string, Dictionary<AchievementStat, int>> stats = new Dictionary<string, Dictionary<AchievementStat, int>>();

        /// <summary>
        /// Not saved: the amounts added by IncrementStat since this tracker was loaded, and of
        /// those the part already reported per stat and category.
        /// </summary>
        private Dictionary<string, Dictionary<AchievementStat, int>> incremented = new Dictionary<string, Dictionary<AchievementStat, int>>();
        private Dictionary<string, int> reported = new Dictionary<string, int>();

        public AchievementStatTracker()
        {
        }

        private static string MakeKey(string[] path)
        {
            return path == null ? string.Empty : string.Join(".", path);
        }

        private static bool InCategory(string key, string category)
        {
            return category.Length == 0 || key == category || key.StartsWith(category + ".");
        }

        private static int Sum(Dictionary<string, Dictionary<AchievementStat, int>> values, AchievementStat stat, string category)
        {
            int sum = 0;
            foreach (var pair in values)
            {
                int value;
                if (InCategory(pair.Key, category) && pair.Value.TryGetValue(stat, out value))
                {
                    sum += value;
                }
            }
            return sum;
        }

        private static Dictionary<AchievementStat, int> GetOrCreate(Dictionary<string, Dictionary<AchievementStat, int>> values, string key)
        {
            Dictionary<AchievementStat, int> entry;
            if (!values.TryGetValue(key, out entry))
            {
                entry = new Dictionary<AchievementStat, int>();
                values[key] = entry;
            }
            return entry;
        }

        public void IncrementStat(int amount, AchievementStat stat, params string[] path)
        {
            string key = MakeKey(path);
            var entry = GetOrCreate(stats, key);
            int value;
            entry.TryGetValue(stat, out value);
            entry[stat] = value + amount;

            var added = GetOrCreate(incremented, key);
            added.TryGetValue(stat, out value);
            added[stat] = value + amount;
        }

        public void SetStat(int amount, AchievementStat stat, params string[] path)
        {
            GetOrCreate(stats, MakeKey(path))[stat] = amount;
        }

        /// <summary>
        /// The counter under exactly this path; 0 when it was never set.
        /// </summary>
        public int GetValue(AchievementStat stat, params string[] path)
        {
            Dictionary<AchievementStat, int> entry;
            int value = 0;
            if (stats.TryGetValue(MakeKey(path), out entry))
            {
                entry.TryGetValue(stat, out value);
            }
            return value;
        }

        /// <summary>
        /// The counters under the category and every path below it added together; no category
        /// adds them all.
        /// </summary>
        public int GetValueSum(AchievementStat stat, params string[] categoryList)
        {
            return Sum(stats, stat, MakeKey(categoryList));
        }

        /// <summary>
        /// How much IncrementStat added under the category since the last time this was asked for
        /// the same stat and category (since load, the first time).
        /// </summary>
        public int GetIncrementedAmount(AchievementStat stat, params string[] categoryList)
        {
            string category = MakeKey(categoryList);
            string reportKey = stat + ":" + category;
            int total = Sum(incremented, stat, category);
            int done;
            reported.TryGetValue(reportKey, out done);
            reported[reportKey] = total;
            return total - done;
        }
    }
}
