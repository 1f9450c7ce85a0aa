/*
 * Collects match-outcome types. A Reverse extension maps a result to the other side's view, and a
 * season tally keeps win/draw/loss counts with derived games played, points and goal difference.
 * Leaderboard and team score holders sit alongside a match result document that records one
 * success flag per rolled moment. A video reward request record is also included. Counters in the
 * tally are plain properties that callers add to or merge with Add.
 */
using System.Collections.Generic;

namespace SportsData
{
	using dortelor.tech;

	public static class MatchResultExt
	{
		/// <summary>
		/// Swaps Win and Loss. Every other value, not just Draw, comes back as Draw.
		/// </summary>
		public static MatchResult Reverse(this MatchResult result)
		{
			if (result == MatchResult.Win) {
				return MatchResult.Loss;
			} else if (result == MatchResult.Loss) {
				return MatchResult.Win;
			} else {
				return MatchResult.Draw;
			}
		}
	}

	public class SeasonRecord : ISeasonRecord
	{
		public int Wins { get; set; }
		public int Losses { get; set; }
		public int Draws { get; set; }
		public int GoalsConceded { get; set; }
		public int GoalsScored { get; set; }

		// This MatchResult[MatchResult] thing is where the indexer doesn't take different parameters, you
		// have to specify the same parameter type(s) for both set and get. So we end up parsing a string
		// to enum when trying to get.
		public int this[MatchResult result] {
			get {
				switch (result) {
				case MatchResult.Win:
					return Wins;
				case MatchResult.Draw:
					return Draws;
				case MatchResult.Loss:
					return Losses;
				default:
					throw new System.IndexOutOfRangeException("Invalid Match Result Value passed");
				}
			}
			set {
				switch (result) {
				case MatchResult.Win:
					Wins = value;
					break;
				case MatchResult.Draw:
					Draws = value;
					break;
				case MatchResult.Loss:
					Losses = value;
					break;
				default:
					throw new System.IndexOutOfRangeException("Invalid Match Result Value passed");
				}
			}
		}

		/// <summary>
		/// This indexer is read-only. The string is converted to a MatchResult first, and any
		/// result other than Win, Draw or Loss throws.
		/// </summary>
		public int this[string result] {
			get {
				MatchResult matchStatus = StringToEnumValue.ToEnum<MatchResult>(result);
				switch (matchStatus) {
				case MatchResult.Win:
					return Wins;
				case MatchResult.Draw:
					return Draws;
				case MatchResult.Loss:
					return Losses;
				default:
					throw new System.IndexOutOfRangeException("Invalid Match Result Value passed");
				}
			}
		}

		/// <summary>
		/// Computed from the three counters; the empty private setter discards assignments.
		/// </summary>
		public int GamesPlayed { get { return Wins + Losses + Draws; } private set { } }

		/// <summary>
		/// Formats the counters at MatchResult values 0, 1 and 2 joined by dashes, such as "3-1-2".
		/// Their order follows the enum's numbering.
		/// </summary>
		public override string ToString()
		{
			string[] rStrs = new string[3];
			for (int i = 0; i < 3; i++) {
				rStrs[i] = this[(MatchResult)i].ToString();
			}
			return string.Join("-", rStrs);
		}

		public int Points {
			get {
				int points = 0;
				for (int i = 0; i < 3; i++) {
					// Weights each result count by its PointMap entry. For example, if wins were
					// worth 3, draws 1 and losses 0, a 4-2-1 record would score 14.
					points += SportDefs.PointMap[(MatchResult)i] * this[(MatchResult)i];
				}
				return points;
			}
			private set { }
		}

		public int GoalDiffrential { get { return GoalsScored - GoalsConceded; } private set { } }
		public string GoalDiffrentialStr { 
			get
			{
				var diff = GoalDiffrential;
				// Positive differences get an explicit plus sign: 3 gives "+3", while 0 gives "0"
				// and -2 gives "-2".
				return diff > 0 ? ("+" + diff) : diff.ToString();
			}
			private set { } 
		}

		/// <summary>
		/// Adds rhs into this instance and returns this instance, so calls can be chained. rhs is
		/// left unchanged.
		/// </summary>
		public SeasonRecord Add(SeasonRecord rhs)
		{
			Wins = Wins + rhs.Wins;
			Losses = Losses + rhs.Losses;
			Draws = Draws + rhs.Draws;
			GoalsConceded = GoalsConceded + rhs.GoalsConceded;
			GoalsScored = GoalsScored + rhs.GoalsScored;
			return this;
		}
	}

	public class TeamMatchResultData
	{
		public string 		teamID;
		public int 			score;


	}

	public class LeaderboardMatchData
	{
		// Match Result Data
		public string LeaderboardID = "undefined";
		public int Points = 0;
	}

	public class MatchResultData : Document
	{ 
		public MatchInputData matchInput = new MatchInputData();

		public LeaderboardMatchData LeaderboardData = new LeaderboardMatchData();
	
		public List<bool> MomentState = new List<bool>();



		//================================================================================
		// Constructors
		//================================================================================
		// default
		public MatchResultData() : base()
		{
		}
		
		public MatchResultData( MatchInputData matchInput ): base()
		{
			this.matchInput  = matchInput;
		}  

		internal bool RollForSuccess(ApiParams apiParams, GameStateData gs, TargetTypes targetType)
		{
			// The current count of recorded moments is passed as the index of the moment being
			// rolled, and the result is appended. Calls therefore must happen once per moment, in
			// order.
			var success = InteractivityUtils.RollForSuccess(apiParams, gs, matchInput, MomentState.Count, targetType);
			MomentState.Add(success);
			return success;
		}	
	}


	public class VideoRequest
	{
		public int						_rewardAmount;

		public string 					_provider = string.Empty;

		public string 					_rewardtype = string.Empty;

		public SportsTimeTicks			_videoWatched;

		public string 					_id = string.Empty;
		
		public VideoRequest(System.DateTime time, string teamid, string provider,string rewardtype,int rewardAmount)
		{
			_provider			= provider;
			_rewardtype			= rewardtype;
			_rewardAmount		= rewardAmount;

			_videoWatched			= new SportsTimeTicks(time);
			// The id is the team id with the watch time's tick count appended, so two requests
			// from the same team at the same tick share an id.
			_id					= teamid + _videoWatched.DateTime.Ticks.ToString();

		}		

		public string GetRewardType()
		{
			return _rewardtype;
		}

		public void SetRewardAmount(int amount)
		{
			_rewardAmount = amount;
		}

		public int GetRewardAmount()
		{
			return _rewardAmount;
		}

		public string GetId()
		{
			return _id;
		}

	};
}
