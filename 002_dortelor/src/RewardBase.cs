/*
 * Abstract base for a reward with a title and a GeneralReward bundle. The bundle is either set
 * directly by SetRewardsDbg or built by CreateRewards from a ladder reward, using the primary
 * team's API parameters. By default the prefab index is 0 and Claim does nothing.
 */
using SportsData;
using UnityEngine;
using dalnevex.soccer;

public abstract class RewardBase
{
    protected RewardBase() { }

    public string Title { get; set; }
    public GeneralReward Rewards { get; private set; }

    public virtual int CalculatePrefabIndex()
    {
        return 0;
    }

    public void SetRewardsDbg(GeneralReward gr)
    {
        this.Rewards = gr;
    }

    public void CreateRewards(LadderReward ladderReward)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateManager gameStateMgr = Manager<GameStateManager>.Instance;
        this.Rewards = GeneralReward.CreateFromLadderReward(
            gameStateMgr.GetGameStateProxy(SportsData.TeamType.Primary).apiParams,
            null,
            ladderReward);
    }

    public virtual void Claim()
    {
    }
}
