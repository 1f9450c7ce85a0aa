using System;
using System.Collections.Generic;

namespace ClientInterfaces
{
    /// <summary>
    /// The daily challenges screen's view of the player's daily challenges.
    /// </summary>
    public interface IDailyChallenge
    {
        List<IDailyChallengeInstance> GetTodaysChallenges();
        bool ShowFirstTimeViewed();
        int GetClaimableChallengesCount();
        string GetTimeLeftInTheDay();
        TimeSpan GetTimeRemaining();
        int GetSwapsLeft();
        void CompleteFirstTimeViewed();
    }
}
