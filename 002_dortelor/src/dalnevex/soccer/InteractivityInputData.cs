using System;
using System.Collections.Generic;
using SportsData;

namespace dalnevex.soccer
{
	/// <summary>
	/// What one moment of a match hands to the interactivity: the moment, the cards on each side
	/// and the rest of both teams, the score and clock before the moment, and the callback that
	/// gets the moment's result (true for success) when its mini-game is over.
	/// </summary>
	public class InteractivityInputData
	{
		public MatchFlowData.Moment Moment = MatchFlowData.Moment.Invalid;

		public List<PlayerData> SelectedPlayers = new List<PlayerData>();
		public List<PlayerData> SelectedOpponents = new List<PlayerData>();
		/// <summary>
		/// The players of each team that were not selected for the moment.
		/// </summary>
		public List<PlayerData> Players = new List<PlayerData>();
		public List<PlayerData> Opponents = new List<PlayerData>();

		public int PlayerSkill;
		public int OpponentSkill;

		public string playerTeamName;
		public string opponentTeamName;
		public int playerScore;
		public int opponentScore;

		public int MomentIndex;
		public int NumMoments;
		public int NumOvertimeMoments;
		public int MomentTimeSeconds;

		/// <summary>
		/// Key of the match's interactive tutorial in the tuning; empty for none.
		/// </summary>
		public string InteractiveTutorialKey = string.Empty;

		public Action<bool> OnComplete;
	}
}
