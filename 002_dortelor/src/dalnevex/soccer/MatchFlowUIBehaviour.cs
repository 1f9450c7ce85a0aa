using System.Collections.Generic;
using UnityEngine;
using SportsData;

namespace dalnevex.soccer
{
	/// <summary>
	/// The match flow's side of the screens. MatchExitHelper ends a match: it writes the result
	/// into the game state (or cancels the match), sends the transaction to the server and leaves
	/// for the rewards the match gave, else for the home screen.
	/// </summary>
	public class MatchFlowUIBehaviour : MonoBehaviour
	{
		/// <summary>
		/// With writeResults the moments' results already in the game state are scored and written
		/// (TransformApi.WriteMatchResults); with cancelMatch the match is dropped unscored
		/// instead. With goHome the screens move on once that is done.
		/// </summary>
		public static void MatchExitHelper(int playerScore, int opponentScore, bool writeResults, bool cancelMatch, bool goHome)
		{
			Debug.Log("Match exit, score " + playerScore + " - " + opponentScore, "matchflow");

			GameStateManager gsm = GameStateManager.Instance;
			List<GeneralReward> rewards = new List<GeneralReward>();

			if (cancelMatch)
			{
				gsm.DoTransform(TransformApi.CancelMatch);
				gsm.SendCurrentTransactionToServer("CancelMatch");
			}
			else if (writeResults)
			{
				MatchInputData matchInput = gsm.GetGameStateProxy(TeamType.User).GetDocument<MatchInputData>();

				TransformApi.WriteMatchResultsParams resultParams = new TransformApi.WriteMatchResultsParams();
				resultParams.opponentRecord = gsm.GetGameStateProxy(TeamType.Opponent).userTeam.@record;
				TransformApi.WriteMatchResultsOutParams outParams = gsm.DoTransformWithResult<TransformApi.WriteMatchResultsOutParams, TransformApi.WriteMatchResultsParams>(TransformApi.WriteMatchResults, resultParams);
				gsm.SendCurrentTransactionToServer("MatchEnd");

				if (matchInput != null && matchInput.gameType == GameType.TOURNAMENT && MatchFlowBehaviour.Initialized)
				{
					MatchFlowBehaviour.Instance.SendTournamentMatchEndAnalytics(matchInput.TournamentID, outParams);
				}

				if (outParams.CupMatchRewards != null)
				{
					rewards.Add(outParams.CupMatchRewards);
				}
				if (outParams.PostMatchRewards != null)
				{
					rewards.Add(outParams.PostMatchRewards);
				}
				if (outParams.LadderRewards != null)
				{
					rewards.AddRange(outParams.LadderRewards);
				}
			}

			if (goHome)
			{
				if (rewards.Count > 0)
				{
					ScreenManager.Instance.PresentGeneralRewards(rewards);
				}
				else
				{
					ScreenManager.Instance.GoHome();
				}
			}
		}
	}
}
