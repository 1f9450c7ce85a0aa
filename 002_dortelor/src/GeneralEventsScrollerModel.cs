using System.Collections.Generic;
using dalnevex.soccer;
using UnityEngine;
using SportsData;

#if EVENTS
public enum GeneralRewardState
{
    NA,
    Claimable,
    Claimed,
    InProgress,
}
#endif

public abstract class GeneralRewardBase : RewardBase
{
    #region Constants

    const int MAX_CARD_COUNT = 3;
    const int MAX_MISC_COUNT = 2;

    const int THREE_CARD_PREFAB_INDEX = 2;
    const int ONE_CARD_PREFAB_INDEX = 0;

    #endregion Constants

    public GeneralRewardState State { get; set; }
    public string TournamentName { get; set; }
    public string MilestoneId { get; set; }
    public int CurrentPoint { get; set; }
    public int TargetPoint { get; set; }
    public int MinTier { get; set; }
    public string RewardTierKey { get; set; }

    public override int CalculatePrefabIndex()
    {
        var retVal = 0;

        var generalRewards = Rewards;

        if (generalRewards != null)
        {
            List<SportsData.GeneralReward.DuplicateCardInfo> newCards, diamondCards, xpCards;
            generalRewards.CalculateCardDuplicates(GameStateManager.Instance.tuning.playerdb, out newCards, out diamondCards, out xpCards, false);
            var cardCount = newCards.Count + diamondCards.Count + xpCards.Count;
            var miscCount = generalRewards.CalculateMiscCount();

            Debug.Assert(cardCount <= MAX_CARD_COUNT);
            Debug.Assert(miscCount <= MAX_MISC_COUNT);

            var cardCount0to3 = Mathf.Min(MAX_CARD_COUNT, cardCount);
            var miscCount0to2 = Mathf.Min(MAX_MISC_COUNT, miscCount);
            var totalReward0to5 = cardCount0to3 + miscCount0to2;

            Debug.Assert(totalReward0to5 > 0);

            if (totalReward0to5 > 0)
            {
                switch (cardCount0to3)
                {
                    case 2:
                        {
                            // 2 cards 
                            retVal = THREE_CARD_PREFAB_INDEX - 1;
                            break;
                        }
                    case 3:
                        {
                            // 3 cards 
                            retVal = THREE_CARD_PREFAB_INDEX;
                            break;
                        }

                    case 1:
                        {
                            switch (miscCount0to2)
                            {
                                case 2:
                                    {
                                        // 1 card 2 misc
                                        retVal = THREE_CARD_PREFAB_INDEX;
                                        break;
                                    }
                                case 1:
                                case 0:
                                    {
                                        //1 card 0 or 1 misc
                                        retVal = ONE_CARD_PREFAB_INDEX;
                                        break;
                                    }
                                default:
                                    {
                                        Debug.LogError(string.Format("Unsupported Misc Count {0}!", miscCount0to2));
                                        break;
                                    }
                            }
                            break;
                        }
                    case 0:
                        {
                            // 0 cards
                            // guaranteed to have at least 1 misc
                            retVal = ONE_CARD_PREFAB_INDEX;
                            break;
                        }
                    default:
                        {
                            Debug.LogError(string.Format("Unsupported Card Count {0}!", cardCount0to3));
                            break;
                        }
                }
            }
        }

        return retVal;
    }
}
