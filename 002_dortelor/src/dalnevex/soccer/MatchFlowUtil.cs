using System.Collections.Generic;
using UnityEngine;
using SportsData;

namespace dalnevex.soccer
{
	/// <summary>
	/// Rules shared by the match flow screens: which cards a moment takes, how hard a moment is for
	/// a given skill difference, and how a difficulty looks.
	/// </summary>
	public static class MatchFlowUtil
	{
		/// <summary>
		/// Colour of each difficulty, from green (easy) to red and beyond (hard).
		/// </summary>
		public static readonly Dictionary<DifficultyLevel, Color> DIFFICULTY_TO_COLOR = new Dictionary<DifficultyLevel, Color>()
		{
			{ DifficultyLevel.VERY_EASY, new Color(0.25f, 0.67f, 0.15f) },
			{ DifficultyLevel.MedEasy, new Color(0.55f, 0.78f, 0.2f) },
			{ DifficultyLevel.MEDIUM, new Color(0.99f, 0.82f, 0.2f) },
			{ DifficultyLevel.HARD, new Color(0.98f, 0.5f, 0.1f) },
			{ DifficultyLevel.VERY_HARD, new Color(0.99f, 0.0f, 0.0f) },
			{ DifficultyLevel.SUPER_HARD, new Color(0.7f, 0.0f, 0.2f) },
			{ DifficultyLevel.INSANE, new Color(0.5f, 0.0f, 0.5f) },
		};

		/// <summary>
		/// A player may join a moment's selection when not already in it and of one of the roles
		/// the moment takes.
		/// </summary>
		public static bool FindIfValidPlayer(PlayerData p, List<PlayerData> selectedPlayers, List<PlayerRole> validRoles)
		{
			return !selectedPlayers.Contains(p) && validRoles.Contains(p.role);
		}

		/// <summary>
		/// The level whose [min, max] range of the interactivity tuning's DifficultyLevelRanges
		/// holds the skill difference (player minus opponent); defaultLevel when none does.
		/// </summary>
		public static DifficultyLevel GetDifficultyLevel(int playerDifference, DifficultyLevel defaultLevel)
		{
			if (GameStateManager.Initialized)
			{
				var ranges = GameStateManager.Instance.tuning.interactivitytunables.Tunables.GeneralTuning.DifficultyLevelRanges;
				if (ranges != null)
				{
					foreach (var range in ranges)
					{
						if (range.Value[0] <= playerDifference && playerDifference <= range.Value[1])
						{
							return range.Key;
						}
					}
				}
			}
			return defaultLevel;
		}

		/// <summary>
		/// The difficulty's name as shown in the card battle ("Card Battle/DIFFICULTY_&lt;level&gt;").
		/// </summary>
		public static string GetDifficultyLevelLoc(DifficultyLevel level)
		{
			return I2.Loc.LocalizationManager.GetTermTranslation("Card Battle/DIFFICULTY_" + level.ToString());
		}
	}
}
