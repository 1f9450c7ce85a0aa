/*
 * A per-player document records which ladder reward ids have been granted; only _RewardedIDs is
 * serialized. RewardsByNumOfPlayedGames uses it to grant each reached ladder reward once,
 * recording the id before applying the reward.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LadderRewardState : Document
    {
        [JsonProperty]
        private List<string> _RewardedIDs;

        public LadderRewardState()
        {
            _RewardedIDs = new List<string>();
        }

        /// <summary>
        /// Ids already present are skipped, so the list holds no duplicates. IsRewarded finds them
        /// by a linear scan.
        /// </summary>
        public void AddRewardId(string rewardId)
        {
            if (!IsRewarded(rewardId))
            {
                _RewardedIDs.Add(rewardId);
            }
        }

        public bool IsRewarded(string rewardId)
        {
            foreach (var id in _RewardedIDs)
            {
                if (id == rewardId)
                {
                    return true;
                }
            }
            return false;
        }
    
        public static void RewardsByNumOfPlayedGames(GameStateData gameState, ApiParams apiParams, int numOfGames, IList<GeneralReward> rewards) {
            // The reached-threshold lookup lets a jump past several thresholds grant all of them.
            // Example: with thresholds 5 and 10, going from 4 to 12 games grants both if neither
            // id is recorded.
            var possibleRewards = apiParams.tuning.ladderrewards.GetPossibleRewardForNumOfPlayedGames(numOfGames);
            if (possibleRewards == null)
            {
                return;
            }

            LadderRewardState ladderRewards = gameState.GetDocument<LadderRewardState>(null);
            foreach (var reward in possibleRewards)
            {
                if (ladderRewards.IsRewarded(reward.Id))
                {
                    continue;
                }

                gameState.GetDocument<LadderRewardState>(apiParams).AddRewardId(reward.Id);
                var r = GeneralReward.CreateAndApplyFromLadderReward(apiParams, gameState, reward);
                rewards.Add(r);
            }
        }
    }
}
