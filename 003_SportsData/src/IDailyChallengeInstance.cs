using SportsData;

namespace ClientInterfaces
{
    /// <summary>
    /// One of today's daily challenges: its state and reward, claiming and swapping it.
    /// </summary>
    public interface IDailyChallengeInstance
    {
        bool IsSwappable();
        bool IsClaimable();
        DailyChallengeState.DailyChallengeStateEnum GetState();
        GeneralReward ClaimChallengeReward();
        GeneralReward GetReward();
        IDailyChallengeInstance SwapChallenge();
        DailyChallengeViewInstance GetVisualData();
    }
}
