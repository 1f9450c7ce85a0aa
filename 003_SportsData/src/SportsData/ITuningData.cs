using System;
using Newtonsoft.Json.Linq;

namespace SportsData
{
    /// <summary>
    /// The game's tuning: one property per section of TuningDBDocInfo.sections. TuningData reads
    /// every section when loaded; LazyTuningData reads each section file on first use.
    /// </summary>
    public interface ITuningData
    {
        TextureDBData texturedb { get; }
        CardCatalogData cardcatalog { get; }
        LadderRewardData ladderrewards { get; }
        AssetBundleData textbibles { get; }
        TeamNamesData teamnames { get; }
        PricesData prices { get; }
        CardPacksData cardpacks { get; }
        PlayerDBData playerdb { get; }
        BoostDatabase boostdb { get; }
        RewardGeneratorTuningData rewardgenerator { get; }
        PlayerLevelsData playerlevels { get; }
        PlayerMeshAssetBundleData playermeshes { get; }
        SwrveableInteractivityTunables interactivitytunables { get; }
        MatchupInfoTunables matchupinfotunables { get; }
        DailyTrophyTuningData dailytrophy { get; }
        DailyRewardTuningData dailyreward { get; }
        StoreOfferTuningData storeoffers { get; }
        SwrveableCupModeTunables cupmode { get; }
        QuickMatchTuningData quickmatch { get; }
        InteractivityTutorials interactivitytutorials { get; }
        WelcomeFlow welcomeflow { get; }
        ClientDisplayData clientdisplay { get; }
        TournamentTuningData tournament { get; }
        TournamentBoostTuningData tournamentboost { get; }
        MatchFlowData matchflow { get; }
        RatingPromptData ratingprompt { get; }
        AchievementTuningData achievements { get; }
        SwrveableOpponentDifficultyTunables opponentdifficulty { get; }
        MarketingTuningData marketing { get; }
        LeaderboardTuningData leaderboard { get; }
        ScreenInfographicTuningData screeninfographic { get; }
        DailyChallengeTuningData dailychallenge { get; }
        CharacterGenerator charactergenerator { get; }
        PlayerRegionsData playerregions { get; }

        /// <summary>
        /// Loads the sections from the folder holding one "section.json" per section; the doc
        /// info, when given, records each section's revision.
        /// </summary>
        Boolean Load(String tuningCachePath, TuningDBDocInfo tuningDBDocInfo = null);

        /// <summary>
        /// Loads the sections held in one object keyed by section name.
        /// </summary>
        Boolean LoadDocs(JObject tuningDocs, TuningDBDocInfo tuningDBDocInfo);
    }
}
