/*
 * Marketing tuning read from JSON: game-count intervals for winning streaks, losing streaks and
 * games played, plus interstitial settings. The 500 ms timeout and the empty list and dictionary
 * are kept when the JSON omits those keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SportsData
{
    public class MarketingTuningData
    {
        public int EveryWinningStreak;
        public int EveryLosingStreak;
        public int EveryGamesPlayed;
        public int InterstitialMinimumGamesPlayed;
        public bool InterstitialShowOnlyToNonPayers;
        public int InterstitialTimeoutMilliseconds = 500;
        public List<string> InterstitialProvidersPriority = new List<string>();
        public SortedDictionary<string, List<string>> InterstitialProviders = new SortedDictionary<string, List<string>>();
    }
}
