/*
 * Runs the transforms the client calls at session start and from profile screens, then checks the
 * fields each one writes on UserData, RatingPromptState and the tutorial state. The debug
 * transforms are tested in one sequence on a single fixture, so each step builds on the last.
 * Players are appended to the inventory list in order, and currency and energy start from known
 * values. Achievements, offers, daily rewards and cups are changed through their documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SportsData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The session-start and profile transforms, and the debug menu's transforms.
    /// </summary>
    public class Jobs1ProfileTests
    {
        [Fact]
        public void SessionAndProfileTransformsRecordWhatTheyName()
        {
            var f = new SportsDataFixture();
            DateTime now = SportsDataFixture.Start.AddHours(1);
            // All calls run at Start plus one hour, the time the time-zone offset below is
            // measured against.
            SportsDataFixture.At(now, () =>
            {
                f.Do(TransformApi.IncrementSessionNumber);
                f.Do(TransformApi.IncrementSessionNumber);
                f.Do(TransformApi.UpdateLastSeenVersion, new TransformApi.UpdateLastSeenVersionParams { version = "1.2.0" });
                // The client clock is 5 hours behind: Start+1h minus a client time of Start-4h
                // gives the stored offset of 5 hours.
                f.Do(TransformApi.UpdateTimeZone, new TransformApi.UpdateTimeZonenParams { clientTime = new SportsTimeTicks(now.AddHours(-5)) });
                f.Do(TransformApi.UpdateRatingResponse, new TransformApi.RatingResponseParams { response = RatingPromptState.Response.WaitGames, responseTime = 42, gamesPlayed = 3 });
                f.Do(TransformApi.UpdateTutorialState, new TransformApi.UpdateTutorialStateParams { state = new JObject { ["step"] = 4 } });
                f.Do(TransformApi.IncrementGamesCount);
            });
            UserData user = f.Proxy.user;
            // Two increments on a new user give 2.
            Assert.Equal(2, user.sessionNumber);
            Assert.Equal("1.2.0", user.lastVersionSeen);
            Assert.True(user.timeZoneSet);
            Assert.Equal(TimeSpan.FromHours(5), user.timeZone);
            Assert.Equal(1, user.gamesStarted);
            RatingPromptState rating = f.Proxy.ratingPromptState;
            // The response, its time and the games count are stored as given.
            Assert.Equal((RatingPromptState.Response.WaitGames, 42L, 3), (rating.response, rating.responseTime, rating.updateGamesPlayed));
            // The tutorial state is kept as the JObject passed in, so its step reads back as 4.
            Assert.Equal(4, (int)f.Proxy.tutorialState.state["step"]);
        }

        [Fact]
        public void GiveFacebookLoginRewardPaysOnce()
        {
            var f = new SportsDataFixture();
            f.Do(TransformApi.GiveFacebookLoginReward);
            f.Do(TransformApi.GiveFacebookLoginReward);
            // Premium goes from 50 to 60 after two calls, so the reward is 10 and the second call
            // pays nothing.
            Assert.Equal(60, f.Balance(CurrencyType.Premium));
            Assert.True(f.Proxy.user.isFBLoginRewardReceived);
        }

        [Fact]
        public void DebugTransformsChangeTheStateTheyName()
        {
            var f = new SportsDataFixture();
            // The list is fetched once and indexed after each transform, so it is changed in place
            // and new players are appended at the end.
            List<string> inventory = f.Proxy.userTeam.inventory.players;
            f.Do(TransformApi.__DebugCreatePlayer, new TransformApi.CreatePlayerParams { role = PlayerRole.KCK, rank = ItemRank.Gold });
            Assert.Equal((PlayerRole.KCK, ItemRank.Gold), (f.Proxy.players[inventory[0]].role, f.Proxy.players[inventory[0]].rank));
            f.Do(TransformApi.__DebugCreateChampionPlayer);
            Assert.Equal(ItemRank.Champion, f.Proxy.players[inventory[1]].rank);
            f.Do(TransformApi.__DebugCreateSilverTournamentMilestoneReward);
            PlayerData milestone = f.Proxy.players[inventory[2]];
            Assert.Equal((ItemRank.Silver, PlayerCreationType.TournamentMilestoneReward), (milestone.rank, milestone.creationType));
            PlayerData created = f.Do(TransformApi.__DebugCreateAndReturnPlayer, new TransformApi.CreatePlayerByTemplateIdParams { TemplateId = "gold_db_1" }).playerCard;
            Assert.Equal(created._id, inventory[3]);
            f.Do(TransformApi.__DebugCreateTournamentLeaderboardPlayer, new TransformApi.__DebugCreateTournamentLeaderboardPlayerParams { TemptelateId = "gold_qb_1", PoolId = "Event1Boosted", CreationType = PlayerCreationType.TournamentLeaderboardReward });
            Assert.Equal("gold_qb_1", f.Proxy.players[inventory[4]].templateId);
            // A legend template from the Event1Boosted pool is refused by throwing.
            Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.__DebugCreateTournamentLeaderboardPlayer, new TransformApi.__DebugCreateTournamentLeaderboardPlayerParams { TemptelateId = "legend_qb_1", PoolId = "Event1Boosted" }));
            PlayerData country = f.Do(TransformApi.__DebugCreateCountryCard, new TransformApi.__DebugCountryParams { country = Country.None, rank = ItemRank.Bronze }).player;
            // The country card lands in the lineup rather than the inventory, so the inventory
            // indexes used above stay at 0 to 4.
            Assert.Contains(country._id, f.Proxy.userTeam.lineup.players);

            f.Do(TransformApi.__DebugClearUnusedCards);
            Assert.Empty(inventory);
            // The inventory is emptied and 8 players remain, none of them in the inventory.
            Assert.Equal(8, f.Proxy.players.All.Count);

            f.Do(TransformApi.__DebugAddToCurrency, new TransformApi.__DebugCurrencyParams { StandardAmt = 5, PremiumAmt = 7 });
            // The starting balances of 1000 Standard and 50 Premium, plus 5 and 7.
            Assert.Equal((1005, 57), (f.Balance(CurrencyType.Standard), f.Balance(CurrencyType.Premium)));
            // Clearing first makes the amounts added below the exact levels read back.
            SportsDataFixture.At(SportsDataFixture.Start, () => f.Do(TransformApi.__DebugClearEnergy));
            SportsDataFixture.At(SportsDataFixture.Start, () => f.Do(TransformApi.__DebugAddToEnergy, new TransformApi.__DebugEnergyParams { GameEnergy = 2, EventEnergy = 3 }));
            UserData user = f.Proxy.user;
            long t = SportsDataFixture.Start.Ticks;
            Assert.Equal(2, user.GetEnergyByType(EnergyType.GameEnergy).GetCurrentEnergyData(f.Params.tuning, t).energyLevel);
            Assert.Equal(3, user.GetEnergyByType(EnergyType.EventEnergy).GetCurrentEnergyData(f.Params.tuning, t).energyLevel);

            f.Do(TransformApi.__DebugUnlockAchievement, new TransformApi.__DebugUnlockAchievementParams { id = "first_win" });
            Assert.True(f.Proxy.GetDocument<AchievementState>().HasAchieved("first_win"));
            Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.__DebugUnlockAchievement, new TransformApi.__DebugUnlockAchievementParams { id = "no_such" }));

            // The offer is put straight into the document so the debug transform has something to
            // clear.
            f.Proxy.GetDocument<StoreOfferState>().completedOffers.Add("offer");
            f.Do(TransformApi.__DebugUnClaimOneTimeOffers);
            Assert.Empty(f.Proxy.GetDocument<StoreOfferState>().completedOffers);
            int startDay = f.Proxy.GetDocument<DailyRewardState>().ActualStartDay;
            f.Do(TransformApi.__DebugStepForwardDailyRewardDay, new StepForwardDailyRewardDayParams());
            Assert.Equal(startDay - 1, f.Proxy.GetDocument<DailyRewardState>().ActualStartDay);

            f.Do(TransformApi.__DebugUnlockAllButLastCups);
            // With two cups in all, unlocking all but the last leaves only cup_league won;
            // unlocking all adds cup_knockout after it.
            Assert.Equal(new[] { "cup_league" }, f.Proxy.GetDocument<CupModeState>().WonCups);
            f.Do(TransformApi.__DebugUnlockAllCups);
            Assert.Equal(new[] { "cup_league", "cup_knockout" }, f.Proxy.GetDocument<CupModeState>().WonCups);
        }
    }
}
