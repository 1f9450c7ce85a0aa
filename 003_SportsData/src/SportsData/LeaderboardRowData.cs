/*
 * Holds one serialized leaderboard row and a map of rows keyed by integer, split between "top" and
 * "near" sets. A row wraps its tracker lazily as a season record.
 */
using dortelor.tech;
using Newtonsoft.Json;

namespace SportsData
{
	[JsonObject(MemberSerialization.OptIn)]
	public class LeaderboardRowData
	{
		[JsonProperty]
		public string                    _id;
	    [JsonProperty]
		public string                    name;
				
		[JsonProperty]
		public AchievementStatTracker    tracker;

		[JsonProperty]
		public double                    score;

		// non-serialized
		private AchievementTrackerBackedRecord        _record;

		public LeaderboardRowData()
		{
		}

		/// <summary>
		/// The wrapper is built on first access from whatever tracker is set at that moment and is
		/// then cached. Replacing tracker afterwards does not rebuild it.
		/// </summary>
		public ISeasonRecord record
		{
			get
			{
				if (_record == null)
				{
					_record = new AchievementTrackerBackedRecord(tracker);
				}
				return _record;
			}
		}
	}

	public class LeaderboardRankMap
	{
		public int                                              leaderboard_size;
		public int                                              request_size_near;
		public int                                              request_size_top;

		public hhSortedDictionary<int,LeaderboardRowData>    top      = new hhSortedDictionary<int, LeaderboardRowData>();
		public hhSortedDictionary<int,LeaderboardRowData>    near     = new hhSortedDictionary<int, LeaderboardRowData>();
	}
}
