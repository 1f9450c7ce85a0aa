#if EVENTS
using System.Collections.Generic;
using System.Linq;
using com.cybetra.events.service.soccer;
using dalnevex.soccer;
using UI;
using UnityEngine;
using Events;

public class GRGeneralRewardScroller : GeneralRewardScroller<GeneralRewardBase>
{


}

public interface IEventScroller
{
    void Refresh();
}

public abstract class EventScroller<T> : ScrollerModelBase<T>, IEventScroller
{
    /// <summary>
    /// Event Manager Instance.
    /// </summary>
    public EventManager EventInstance { get; set; }

    public abstract void Refresh();
}

public class GeneralRewardScroller<T> : EventScroller<GeneralRewardBase>
{
    public override void Refresh()
    {
        Debug.Log("GeneralRewardScroller Refresh");
        switch (ScrollerType)
        {
            case ScrollerTypes.InGeneralReward:
                {
                    var sportsDataRewardsBase = EventInstance.GetGeneralRewardsAsGeneralReward();
                    _data.Clear();
                    _data.AddRange(sportsDataRewardsBase);
                    _data = _data.OrderBy(x => x.MinTier).ToList();
                    break;
                }
            case ScrollerTypes.InLeagueHistory:
                {
                    var sportsDataRewardsBase = EventInstance.GetLeagueHistoriesAsGeneralReward();
                    _data.Clear();
                    _data.AddRange(sportsDataRewardsBase);
                    _data = _data.OrderBy(x => x.MinTier).ToList();
                    break;
                }
            case ScrollerTypes.InTournamentHistory:
                {
                    var sportsDataRewardsBase = EventInstance.GetTournamentHistoriesAsGeneralReward();
                    _data.Clear();
                    _data.AddRange(sportsDataRewardsBase);
                    _data = _data.OrderByDescending(x => x.RewardTierKey != null).ToList();
                    break;
                }
        }

        Setup();
    }
}

#endif
