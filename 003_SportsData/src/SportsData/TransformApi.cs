/*
 * Holds the game's state-changing transforms as static methods. Most take ApiParams, which carries
 * tuning, the current time and the object reached through apiParams.r, plus a GameStateData. They
 * fetch documents with GetDocument, change them in place or replace them with SetDocument, and
 * return small IParams structs or classes. Rejected requests often throw
 * InvalidTransformationException, but some cost checks return false or a result enum instead. A
 * match runs CreateMatchInput, then UpdateMatchInputData, TargetSelected or MomentFailed, then
 * WriteMatchResults, which clears MatchInputData. Transforms that change achievement stats usually
 * call UpdateAchievementState in the same call so unlocks are worked out right away.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SportsData.Util;
using dortelor.tech;
using System;
using SportsData;

namespace SportsData {
  public static partial class TransformApi {
    #region Response Params
    /// <summary>
    /// Holds one awarded card. The pool giveaways fill playerCard for player and bonus cards and
    /// BoostCard for boost cards, and leave the other field at its default.
    /// </summary>
    public struct GetSingleRewardOutParams : TransformApi.IParams {
      public PlayerData playerCard;
      public BoostData BoostCard;
    }

    /// <summary>
    /// Returned by GiveThirdPartyRewardOptimistic. rewards stays null when there is no pending
    /// request, or when the request's reward type is none of the four strings that method handles.
    /// </summary>
    public struct VideoRequestOutParams : IParams {
      public RewardData rewards;
    };

    /// <summary>
    /// Filled by WriteMatchResults. On the tutorial path only ScoreResults, an empty LadderRewards,
    /// OpponentRecord and CupMatchRewards are set. PreviousWinStreak, WinStreak, EventBonus,
    /// EnergyOverChargeMultiplier and TournamentPoints are set in this method only on the
    /// tournament branch, although DailyTrophyState.UpdateDailyTrophy also receives the struct by
    /// ref.
    /// </summary>
    public struct WriteMatchResultsOutParams : IParams {
      public GeneralReward CupMatchRewards;
      public GeneralReward PostMatchRewards;
      public SeasonRecord OpponentRecord;
      public List<GeneralReward> LadderRewards;
      public ScoreResults ScoreResults;
      public int PreviousWinStreak;
      public int WinStreak;
      public float EventBonus;
      public float EnergyOverChargeMultiplier;
      public int TournamentPoints;
    }

    /// <summary>
    /// firstWin is true only when the cup's rewards were applied during this claim, which happens
    /// only on the first win of that cup key. finalRank is filled for every completed cup, won or
    /// not.
    /// </summary>
    public class ClaimCupModeRewardResult : IParams {
      public int finalRank;
      public IList<GeneralReward> rewards;
      public bool firstWin;
    }

    /// <summary>
    /// Result stays None when no CupModeState document exists, because RestartCupMode then changes
    /// nothing.
    /// </summary>
    public class RestartCupModeResult : IParams {
      public RestartCupModeResultType Result;
    }

    /// <summary>
    /// None is the starting value, InsufficientFunds means the restart cost failed validation, and
    /// Success or Failed mirror the success flag returned by CreateCupMode.
    /// </summary>
    public enum RestartCupModeResultType { None, InsufficientFunds, Success, Failed }

    /// <summary>
    /// Success is true only when the named cup was the active one and its active state was reset.
    /// </summary>
    public class EndCupModeResult : IParams
    {
        public bool Success;
    }

    /// <summary>
    /// The two halves are filled on different paths of UpdateDailyChallenge.
    /// partialProgressCurrentAndGoal is filled only when challenges roll over. claimableList and
    /// claimableCount are filled only when they do not roll over.
    /// </summary>
    public struct UpdateDailyChallengeResult : IParams {
      public List<DailyChallengeState.ChallengeState> activeList;
      public List<string> claimableList;
      public int claimableCount;
      /// <summary>
      /// Maps a challenge name to a two-element array of current progress from GetDelta and the
      /// goal from StatDelta, for example [3, 5] for a challenge three steps into a five-step goal.
      /// </summary>
      public Dictionary<string, int[]> partialProgressCurrentAndGoal;
    }

    /// <summary>
    /// newChallenge is set only when the claimed challenge was a carry-over and a replacement was
    /// created in its slot. Otherwise it stays null.
    /// </summary>
    public struct ClaimDailyChallengeResult : IParams {
      public GeneralReward reward;
      public DailyChallengeState.ChallengeState newChallenge;
    }

    /// <summary>
    /// oldProgressCurrentAndGoal holds the skipped challenge's progress and goal, in the same
    /// two-element layout as partialProgressCurrentAndGoal.
    /// </summary>
    public struct SkipChallengeResult : IParams {
      public DailyChallengeState.ChallengeState newChallenge;
      public String oldChallenge;
      public int[] oldProgressCurrentAndGoal;
    }

    /// <summary>
    /// Wraps the GeneralReward made from the day's LadderReward. It stays null when the reward list
    /// entry for the claim index is null.
    /// </summary>
    public struct ClaimDailyRewardResult : IParams {
      public GeneralReward rewards;
    }

    /// <summary>
    /// Carries no data, because ClaimDailyTrophyReward works only from the current DailyTrophyState
    /// and the current time.
    /// </summary>
    public class ClaimDailyTrophyRewardParams : IParams {
    }

    /// <summary>
    /// finalRank is the user's place in the trophy simulation. rewards holds at most one entry, and
    /// is empty when that place has no configured prize.
    /// </summary>
    public class ClaimDailyTrophyRewardResult : IParams {
      public int finalRank;
      public IList<GeneralReward> rewards;
    }

    public struct RetrieveActiveRewardPoolOutParams : IParams {
      public RewardPool pool;
    };
    #endregion

    #region Responses

    /// <summary>
    /// The reward ids are passed unchanged to AchievementState.ClaimPendingReward, which decides
    /// which of them can be claimed.
    /// </summary>
    public struct ClaimPendingRewardInput : IParams {
      public List<string> rewardIds;
    }

    /// <summary>
    /// Claims rewards against the player's global AchievementState, as opposed to the
    /// per-tournament achievement state used by ClaimTournamentMilestoneReward.
    /// </summary>
    public static IList<GeneralReward> ClaimPendingReward(ApiParams apiParams , GameStateData gs , ClaimPendingRewardInput inParams) {
      AchievementState achState = gs.GetDocument<AchievementState>(apiParams);
      return achState.ClaimPendingReward(apiParams, gs, inParams.rewardIds);
    }

    public struct ClaimTournamentMilestoneRewardInput : IParams {
      public string TournamentName;
      public List<string> rewardIds;
    }

    /// <summary>
    /// Tournament milestones live in the tournament's own AchievementState. The snapshot's
    /// ProgressionRewards are passed so the claim is checked against the reward table copied when
    /// the tournament was entered, not the live tuning.
    /// </summary>
    public static IList<GeneralReward> ClaimTournamentMilestoneReward(ApiParams apiParams , GameStateData gs , ClaimTournamentMilestoneRewardInput inParams) {
      TournamentStates tournamentStates = gs.GetDocument<TournamentStates>(apiParams);
      // A tournament name not yet entered, or already archived by FinalizeTournament, has no state
      // to claim from, so the request is rejected.
      if (!tournamentStates.ContainsKey(inParams.TournamentName)) {
        throw new InvalidTransformationException("ClaimTournamentMilestoneReward - No tournament:" + inParams.TournamentName);
      }
      var tournamentState = tournamentStates[inParams.TournamentName];
      var achState = tournamentState.AchievementState;
      return achState.ClaimPendingReward(apiParams, gs, inParams.rewardIds, tournamentState.TournamentSnapshotData.ProgressionRewards);
    }

    /// <summary>
    /// Runs the achievement rules in apiParams.tuning.achievements against the current stat tracker
    /// and returns the ids that changed. Callers run it after touching stats so unlocks land in the
    /// same transform.
    /// </summary>
    public static IList<string> UpdateAchievementState(ApiParams apiParams , GameStateData gs) {
      AchievementStatTracker clientStatTracker = gs.GetDocument<AchievementStatTracker>(null);
      AchievementState achState = gs.GetDocument<AchievementState>(null);
      // The reads above pass null instead of apiParams. UpdateAchievements both computes and
      // applies the changes.
      List<string> result = achState.UpdateAchievements(clientStatTracker, apiParams.tuning.achievements);
      // When at least one achievement changed, the document is fetched again with apiParams. The
      // return value is discarded, so any effect of this call lies inside GetDocument's handling
      // of apiParams.
      if (result.Count > 0) {
        gs.GetDocument<AchievementState>(apiParams);
      }
      return result;
    }

    public struct UpdateClientAchievementStateInput : IParams {
      public ClientAchievementStat stat;
      public string[] path;
      public int amount;
    }

    /// <summary>
    /// Adds amount to the stat at path, then recomputes achievements so a threshold crossed by this
    /// increment unlocks at once. For example, a stat at 9 with amount 1 and a goal of 10 unlocks
    /// in this call.
    /// </summary>
    public static void IncrementClientAchievementStat(ApiParams apiParams, GameStateData gs, UpdateClientAchievementStateInput inParams) {
      AchievementStat stat = inParams.stat.ToAchievementStat();
      AchievementStatTracker statTracker = gs.GetDocument<AchievementStatTracker>(apiParams);
      statTracker.IncrementStat(inParams.amount, stat, inParams.path);
      UpdateAchievementState(apiParams,gs);
    }

    /// <summary>
    /// Like IncrementClientAchievementStat, but overwrites the stat with amount instead of adding
    /// to it, so the value can also go down.
    /// </summary>
    public static void SetClientAchievementStat(ApiParams apiParams, GameStateData gs, UpdateClientAchievementStateInput inParams) {
      AchievementStat stat = inParams.stat.ToAchievementStat();
      AchievementStatTracker statTracker = gs.GetDocument<AchievementStatTracker>(apiParams);
      statTracker.SetStat(inParams.amount, stat, inParams.path);
      UpdateAchievementState(apiParams, gs);
    }


    /// <summary>
    /// cardSet and country together identify one catalog page. CardCatalogRewardState.MakeKey
    /// builds the analytics key from the same pair.
    /// </summary>
    public struct ClaimCardCatalogRewardParams : IParams {
      public Country country;
      public int cardSet;
    }

    /// <summary>
    /// Grants a country catalog completion reward once per country and card set. The grant is
    /// either the first template card or the currency listed in the completion reward. The pair is
    /// recorded afterwards so a second claim throws.
    /// </summary>
    public static void ClaimCardCatalogReward(ApiParams apiParams, GameStateData state, ClaimCardCatalogRewardParams p) {
      var rewardState = state.GetDocument<CardCatalogRewardState>(apiParams);
      // Checked before any grant so a duplicate claim changes nothing.
      if (CardCatalogRewardState.HasReward(rewardState, p.country, p.cardSet)) {
        throw new InvalidTransformationException("ClaimCardCatalogReward: Player already has reward!");
      }

      var playerdb = apiParams.tuning.playerdb;
      var inventory = state.GetDocument<CollectionInventory>(apiParams);
      var playerIds = inventory.GetItems();
      List<CardCatalogPlayerData> countryPlayers = playerdb.GetAllPlayersForCountry(p.country, p.cardSet);

      GeneralReward reward = apiParams.tuning.cardcatalog.GetCompletionReward(p.country);
      bool collectionComplete = true;
      // A country player counts as collected if its template id is in the inventory or is one of
      // the reward's own TemplateCardIDs, so the reward card need not be owned to claim it. For
      // example, with players A, B and C, inventory A and B, and TemplateCardIDs [C], the
      // collection is complete.
      foreach (CardCatalogPlayerData playerData in countryPlayers) {
        if (!playerIds.Contains(playerData.templateId) && (reward.TemplateCardIDs == null || !reward.TemplateCardIDs.Contains(playerData.templateId))) {
          collectionComplete = false;
          break;
        }
      }

      if (collectionComplete) {
        if (reward.TemplateCardIDs != null) {
          // Only the first template id is granted, even when TemplateCardIDs lists several.
          // CreatePlayerFromDBForInventory creates the card and places it in the inventory.
          string rewardCardTemplateId = reward.TemplateCardIDs[0];
          PlayerData player = PlayerInfo.CreatePlayerFromDBForInventory(apiParams, state, rewardCardTemplateId);
        } 
        else if (reward.Currency != null) {
          var userData = state.GetDocument<UserData>(apiParams);
          var currency = userData.currency;
          var curReward = new CurrencyDict();
          foreach(var pair in reward.Currency) {
            curReward.Add(pair.Key, pair.Value);
          }
          // The analytics callback tags the grant with the country and card-set key built by
          // CardCatalogRewardState.MakeKey.
          currency.AddToBalance(state, apiParams, curReward, analytics: CurrencyData.AnalyticsEventSource("CardCatalogReward", () => { 
            var key = CardCatalogRewardState.MakeKey(p.country, p.cardSet);
            var evt = new Analytics_EventInfo();
            evt.eventType = Analytics.AnalyticEventType.CustomEvent;
            evt.stringDataParams.Add("contents", key);
            return evt;
          }));
        }
        
        // Recorded after the grant, in the complete branch only. A reward that has neither
        // TemplateCardIDs nor Currency is still recorded, and it grants nothing.
        state.GetDocument<CardCatalogRewardState>(apiParams).Add(p.country, p.cardSet);
      }
      else {
        // An incomplete collection throws, and no currency, card or record is written.
        throw new InvalidTransformationException("ClaimCardCatalogReward: Attempt to claim reward when collection not complete.");
      }
    }

    public struct CreateCupModeParams : IParams {
      public string CupKey;
      public int MatchSimRandomSeed;
    }

    public struct CreateCupModeResult : IParams {
      public bool success;
    }

    /// <summary>
    /// Starts cup p.CupKey. A missing CupModeState is created and stored. An existing one has its
    /// active state reset and is then overwritten with the new cup's copies.
    /// </summary>
    public static CreateCupModeResult CreateCupMode(ApiParams apiParams, GameStateData gs, CreateCupModeParams p) {
      CupModeState State = gs.GetDocument<CupModeState>(apiParams);
      // An existing document is changed in place, so only a newly built one needs SetDocument
      // below.
      bool createdNew = State == null;
      if (createdNew)
        State = new CupModeState(apiParams);
      else
        State.ResetActiveState();
      CupModeTuningData.CupData Data = apiParams.tuning.cupmode.Tunables.Cups[p.CupKey];

      // Cups need an even team count. A TableTeamCount of 8 gives success, while 7 gives false and
      // the else branch throws, so callers never receive success == false from this method.
      CreateCupModeResult result = new CreateCupModeResult() {
        // Cups need to support an even number of teams.
        success = (Data.TableTeamCount % 2 == 0)
      };

      if (result.success) {
        // The cup data and setup snapshot are deep-copied, so later tuning changes do not alter a
        // cup in progress.
        State.CupKey = string.Copy( p.CupKey );
        State.Cup = DeepCopy.Copy(Data);
        State.Snapshot = DeepCopy.Copy(apiParams.tuning.cupmode.Tunables.Setup.Snapshot);
        // A cyteZo is seeded with the caller's MatchSimRandomSeed, and its GetState result is
        // stored as JSON in MatchSimRandomState. Callers that leave the seed unset pass the int
        // default.
        dortelor.tech.cyteZo rnd = new dortelor.tech.cyteZo(p.MatchSimRandomSeed);
        State.MatchSimRandomState = Newtonsoft.Json.Linq.JObject.FromObject(rnd.GetState());
        // Runs after Cup and Snapshot are assigned, because it receives the tuning and game state
        // after the new cup's data is in place.
        State.SetCupTeamOpponents( apiParams.tuning , gs );
      }
      else {
        // The message reads State.CupKey, which has not been set to p.CupKey in this branch.
        throw new InvalidTransformationException("Cup team counts must be even! (" + State.CupKey +" -> "+Data.TableTeamCount+")");
      }

      // The document is stored only after it is fully set up, and only when it was newly created.
      if (createdNew) {
        gs.SetDocument<CupModeState>( apiParams , State );
      }

      return result;
    }

    /// <summary>
    /// Settles a finished cup. It reports rank, applies the cup's reward list only on the first win
    /// of that cup key, updates the CupMode stats at path [CupMode, key], and reruns achievements.
    /// A missing or unfinished cup throws.
    /// </summary>
    public static ClaimCupModeRewardResult TryClaimCupModeRewards(ApiParams apiParams, GameStateData gs) {
      CupModeState State = gs.GetDocument<CupModeState>(apiParams);
      ClaimCupModeRewardResult result = new ClaimCupModeRewardResult();
      result.rewards = new List<GeneralReward>();
      result.firstWin = false;

      // Both a document and a complete cup are required. Completion is checked against the state's
      // own CupKey, not a caller-supplied key.
      if (State != null && State.GetIsCupComplete(State.CupKey)) {
        int rank = State.GetUserRankInCurrentCup(apiParams.tuning, new GameStateProxy(gs));
        result.finalRank = rank;

        bool userWonCup = State.StructureLogic.DidUserWinCup(apiParams.tuning, new GameStateProxy(gs));
        // WonCups acts as the first-win guard. A cup won before still updates stats but grants no
        // reward again.
        if (userWonCup && !State.WonCups.Contains(State.CupKey)) {
          foreach (GeneralReward reward in State.Cup.Rewards) {
            result.rewards.Add(reward);
            // Each reward is applied as it is added, so the returned list matches what was
            // granted.
            GeneralReward.Apply(apiParams, gs, reward);
          }

          State.WonCups.Add( State.CupKey );
          result.firstWin = true;
        }

        string[] achStatPath = { "CupMode" , State.CupKey };

        AchievementStatTracker tracker = gs.GetDocument<AchievementStatTracker>(apiParams);
        if (tracker != null) {
          // W and L are both incremented, one by 1 and one by 0, so a win adds 1 to W and 0 to L,
          // and a loss does the opposite. Complete and GP always rise by 1 per claim.
          tracker.IncrementStat( userWonCup ? 1 : 0 , AchievementStat.W , achStatPath );
          tracker.IncrementStat( userWonCup ? 0 : 1 , AchievementStat.L , achStatPath );
          tracker.IncrementStat( 1 , AchievementStat.Complete , achStatPath );
          tracker.IncrementStat( 1 , AchievementStat.GP, achStatPath );
        }

        // Check achievements
        UpdateAchievementState(apiParams, gs);
      }
      else {
        // The else branch only builds an error message and throws. cup is filled only when the
        // state exists but the cup is not complete.
        string reason = string.Empty;
        string cup = string.Empty;
        if (State == null && State?.GetIsCupComplete(State.CupKey) != true) {
          reason += "No Cup Mode Game State Data & Cup Isn't Complete!";
        }
        else if (State == null) {
          reason += "No Cup Mode Game State Data!";
        }
        else if (!State.GetIsCupComplete(State.CupKey)) {
          reason += "Cup Isn't Complete!";
          cup += State.CupKey;
        }
        else {
          reason += "Unsupported condition!";
        } 

        throw new InvalidTransformationException(string.Format("Cannot Claim Cup Mode Rewards for Cup '{0}' because: '{1}'", cup, reason));
      }

      return result;
    }

    public struct RestartCupModeParams : IParams {
      public string CupKey;
    }

    /// <summary>
    /// Restarts or starts a cup. If a cup is active, Snapshot.RestartCost must pass ValidateCosts,
    /// which deducts it. With no active cup, CreateCupMode runs without charge. With no
    /// CupModeState at all, Result stays None.
    /// </summary>
    public static RestartCupModeResult RestartCupMode(ApiParams apiParams, GameStateData gs, RestartCupModeParams p) {
      CupModeState State = gs.GetDocument<CupModeState>(apiParams);
      RestartCupModeResult result = new RestartCupModeResult() { Result = RestartCupModeResultType.None };
      if (State != null) {
        var isCupActive = State.GetIsCurrentCupActive();
        bool validCost = false;
        if (isCupActive) {
          try {
            // ValidateCosts throws when energy or currency is short and deducts both when it
            // passes. The catch turns a shortage into InsufficientFunds instead of failing the
            // whole transform.
            validCost = ValidateCosts(apiParams, gs, State.Snapshot.RestartCost, (long)apiParams.time, false);
          }
          catch (InvalidTransformationException ex) {
            Console.WriteLine("Restart Cup Cost Error: " + ex.ToString());
            validCost = false;
          }

          if (validCost) {
            // The active state is reset before CreateCupMode, which also resets it on an existing
            // document.
            State.ResetActiveState();
            // MatchSimRandomSeed is left at its default here, so a restarted cup seeds from that
            // default value.
            var res = CreateCupMode(apiParams, gs, new CreateCupModeParams() { CupKey = p.CupKey });
            result.Result = res.success ? RestartCupModeResultType.Success : RestartCupModeResultType.Failed;
          }
          else {
            result.Result = RestartCupModeResultType.InsufficientFunds;
          }
        }
        else {
          // No cost is checked or charged when no cup is active.
          var res = CreateCupMode(apiParams, gs, new CreateCupModeParams() { CupKey = p.CupKey });
          result.Result = res.success ? RestartCupModeResultType.Success : RestartCupModeResultType.Failed;
        }
      }

      return result;
    }

    public struct EndCupModeParams : IParams {
      public string CupKey;
    }

    /// <summary>
    /// Ends a cup only if p.CupKey is the active cup. Otherwise it returns Success == false and
    /// leaves the state untouched.
    /// </summary>
    public static EndCupModeResult EndCupMode(ApiParams apiParams, GameStateData gs, EndCupModeParams p) {
      CupModeState State = gs.GetDocument<CupModeState>(apiParams);

      EndCupModeResult result = new EndCupModeResult() { Success = State != null && State.GetIsCupActive(p.CupKey) };
      if (result.Success)
        State.ResetActiveState();

      return result;
    }

    /*
     *  Update and manage state of player's daily challenges
     */
    public static UpdateDailyChallengeResult UpdateDailyChallenge(ApiParams apiParams, GameStateData gameState) {
      // Rolls the challenge set over when the period has passed, the list is empty or missing, or
      // no group is recorded. On rollover it records in-progress challenges' progress and calls
      // StartDailyChallenges. Otherwise it promotes newly finished challenges to Claimable.
      // Progress always comes from the AchievementStatTracker.
      DailyChallengeState doc = gameState.GetDocument<DailyChallengeState>(apiParams);
      UserData userData = gameState.GetDocument<UserData>(apiParams);
      UpdateDailyChallengeResult result = new UpdateDailyChallengeResult();
      result.claimableList = new List<string>();
      result.partialProgressCurrentAndGoal = new Dictionary<string, int[]>();

      DailyChallengeTuningData dailyChallengeTuning = apiParams.tuning.dailychallenge;
      TimeSpan challengeTime = dailyChallengeTuning.Frequency;
      SportsTimeTicks sportsTime = apiParams.time;
      // Elapsed ticks since the current set started. It is compared with Frequency.Ticks, so a
      // one-day Frequency rolls over once 864,000,000,000 ticks have passed.
      long delta = (long)sportsTime - (long)doc.startedTime;

      if (doc.activeList == null ||
          doc.activeList.Count == 0 ||
          delta >= challengeTime.Ticks ||
          string.IsNullOrEmpty(doc.challengesReference) ) {
        // start new challenges

        // round off current time
        DateTime now = sportsTime.DateTime;
        // Rounds down to a multiple of Frequency in DateTime ticks. With a six-hour Frequency,
        // 13:20 becomes 12:00. With a one-day Frequency, any time becomes midnight of that
        // DateTime day.
        DateTime roundedTime = now.AddTicks(-(now.Ticks % challengeTime.Ticks));

        // Periods shorter than a day stay on the rounded server time. Daily and longer periods add
        // the stored timeZone offset. For example, an offset of +3 hours turns a rounded midnight
        // into 03:00.
        if (challengeTime.TotalDays < 1) {
          //round to UTC for hourly
          doc.startedTime = new SportsTimeTicks(roundedTime.Ticks);
        }
        else {
          //round to user time for daily/weekly
          doc.startedTime = new SportsTimeTicks(roundedTime.Ticks + userData.timeZone.Ticks);
        }
        
        // Records progress before the list is replaced, so the client can show how far unfinished
        // challenges got. Claimable challenges are skipped here because StartDailyChallenges
        // carries them over.
        if (doc.activeList != null) {
          var achievementStatTracker = gameState.GetDocument<AchievementStatTracker>(apiParams);
          for (int i = 0, ie = doc.activeList.Count; i < ie; ++i) {
            if (doc.activeList[i].state == DailyChallengeState.DailyChallengeStateEnum.InProgress) {
              // GetDelta gives progress since the challenge's startValue, and StatDelta gives the
              // goal. Both are keyed by challenge name from tuning.
              int delta2 = doc.activeList[i].GetDelta(dailyChallengeTuning.Challenges[doc.activeList[i].challengeName], achievementStatTracker);
              int statDelta = dailyChallengeTuning.Challenges[doc.activeList[i].challengeName].StatDelta;
              result.partialProgressCurrentAndGoal.Add(doc.activeList[i].challengeName, new int[] {delta2,statDelta});
            }
          }
        }

        StartDailyChallenges(apiParams, gameState, doc, dailyChallengeTuning);
      }
      else {
        // check for claimable challenges
        var achievementStatTracker = gameState.GetDocument<AchievementStatTracker>(apiParams);
        // This branch assumes activeList is non-null and non-empty, which the rollover condition
        // above guarantees.
        for (int i = 0, ie = doc.activeList.Count; i < ie; ++i) {
          DailyChallengeState.DailyChallengeStateEnum state =
             doc.activeList[i].GetState(dailyChallengeTuning, achievementStatTracker);
          // Only a change into Claimable is counted. The stored state is updated at the same time,
          // so later calls do not add to the DailyChallenge Complete stat or the claimable list
          // again.
          if (state == DailyChallengeState.DailyChallengeStateEnum.Claimable && 
            doc.activeList[i].state != state) {
            achievementStatTracker.IncrementStat(1, AchievementStat.Complete, new string[] { "DailyChallenge" });
            doc.activeList[i].state = state;

            result.claimableList.Add(doc.activeList[i].challengeName);
            result.claimableCount++;
          }
        }
      }

      // The document's list itself is returned, not a copy.
      result.activeList = doc.activeList;

      return result;
    }

    /*
     *  take new challenges and replace any previous challenges
     */
    private static void StartDailyChallenges(ApiParams apiParams, GameStateData gameState, DailyChallengeState doc, DailyChallengeTuningData dailyChallengeTuning) {
      // Builds a new challenge list for doc.challengesReference. swapsUsed resets, so each period
      // gets a fresh SkipChallenge allowance. Claimable but unclaimed challenges keep their slot
      // and are marked carryOver, and the other slots get new challenges.
      doc.swapsUsed = 0;
      // Keyed by challengeSlot. Dictionary.Add throws if two claimable challenges share a slot.
      Dictionary<int, DailyChallengeState.ChallengeState> SavedChallenges = new Dictionary<int,DailyChallengeState.ChallengeState>();

      for (int i = 0, ie = doc.activeList.Count; i < ie; ++i) {
        if (doc.activeList[i].state == DailyChallengeState.DailyChallengeStateEnum.Claimable) {
          SavedChallenges.Add(doc.activeList[i].challengeSlot, doc.activeList[i]);
        }
      }

      // The old list is dropped after the claimable entries are saved, and InProgress entries are
      // discarded.
      doc.activeList = new List<DailyChallengeState.ChallengeState>();
      // The group is chosen from tuning at rollover, so a change to ActiveDayChallengeGroup takes
      // effect at the next period.
      doc.challengesReference = dailyChallengeTuning.ActiveDayChallengeGroup;

      // carried-over challenges are used too, so no new pick repeats one
      List<String> usedChallenges = SavedChallenges.Values.Select(state => state.challengeName).ToList();

      // One entry per slot of the group. A saved challenge whose slot index is at or beyond the
      // new group's count is dropped.
      for (int i = 0, ie = dailyChallengeTuning.DayChallengesGroup[doc.challengesReference].Count; i < ie; ++i) {
        if (SavedChallenges.ContainsKey(i)) {
          // prevous challenge not claimed, carry it over
          SavedChallenges[i].carryOver = true;
          doc.activeList.Add(SavedChallenges[i]);
        }
        else {
          // usedChallenges grows as slots are filled, so later slots cannot draw a name already
          // placed in an earlier slot or carried over.
          string chosenChallenge = 
            ChooseChallenge(apiParams, dailyChallengeTuning, i, dailyChallengeTuning.DayChallengesGroup[doc.challengesReference], usedChallenges);
          usedChallenges.Add(chosenChallenge); //Store this for future updates to not choose a duplicate.

          // Each new challenge starts counting from the stat's current sum, so earlier progress
          // does not count toward it.
          doc.activeList.Add(CreateChallengeInstance(apiParams, gameState, doc, dailyChallengeTuning, chosenChallenge, i));
        }
      }
    }

    /*
     * randomly select a challenge from the current ranked pools
     */
    private static string ChooseChallenge(ApiParams apiParams, DailyChallengeTuningData storeOffersData, int i, List<DailyChallengeTuningData.ChallengeInstance> activeChallenges, List<String> usedChallenges) {
      // Returns the slot's fixed ChallengeName when tuning sets one. Otherwise it draws until it
      // finds a name not in usedChallenges.
      String currentActivating;
      if (String.IsNullOrEmpty(activeChallenges[i].ChallengeName)) {
        // generate new challenge
        int attempt = 20; //20 tries to find a valid challenge without a repeat.
        do {
          // DiscretePDF over the slot's RankDistribution picks an ItemRank. ChooseN then picks one
          // name from RankedChallenges for that rank.
          ItemRank ranking = apiParams.r.DiscretePDF(activeChallenges[i].RankDistribution, 1)[0];
          currentActivating = apiParams.r.ChooseN(storeOffersData.RankedChallenges[ranking], 1)[0];
          attempt--;
          if (attempt <= 0) {
            throw new InvalidTransformationException("Unable to find New challenge!");
          }
        } while (usedChallenges.Contains(currentActivating));
      }
      else {
        // use set challenge
        currentActivating = activeChallenges[i].ChallengeName;
      }
      return currentActivating;
    }

    /*
     * Create a new challenge item
     */
    private static DailyChallengeState.ChallengeState CreateChallengeInstance(ApiParams apiParams, GameStateData gameState, DailyChallengeState doc, DailyChallengeTuningData storeOffersData, string currentActivating, int slot) {
      // Builds an InProgress challenge for a slot. startValue snapshots the stat sum now, so
      // progress is measured from this point. randomSeed stores the JSON of apiParams.r's GetState
      // at creation.
      DailyChallengeState.ChallengeState newChallenge = new DailyChallengeState.ChallengeState();
      newChallenge.challengeName = currentActivating;
      newChallenge.state = DailyChallengeState.DailyChallengeStateEnum.InProgress;
      DailyChallengeTuningData.DailyChallenge challengeData = storeOffersData.Challenges[currentActivating];
      AchievementStatTracker statTracker = gameState.GetDocument<AchievementStatTracker>(apiParams);
      // StatPath is split on dots into a path array. For example, "A.B" becomes ["A", "B"], and
      // GetValueSum totals StatKey under that path.
      newChallenge.startValue = statTracker.GetValueSum(challengeData.StatKey, challengeData.StatPath.Split('.'));
      newChallenge.randomSeed = Newtonsoft.Json.Linq.JObject.FromObject(apiParams.r.GetState());
      newChallenge.challengeSlot = slot;
      return newChallenge;
    }

    public struct ClaimDailyChallengeParams : IParams {
      public string challengeName;
    }

    /*
     * pay out reward
     */
    public static ClaimDailyChallengeResult ClaimDailyChallenge(ApiParams apiParams, GameStateData gameState,ClaimDailyChallengeParams inParams) {
      // Pays out one Claimable challenge of the current period. It rejects late claims, missing
      // names and non-Claimable states, marks the challenge Claimed, applies the reward, and
      // refills the slot if the challenge was a carry-over.
      SportsTimeTicks now = apiParams.time;
      String claimedName = inParams.challengeName;

      DailyChallengeState doc = gameState.GetDocument<DailyChallengeState>(apiParams);
      AchievementStatTracker statTracker = gameState.GetDocument<AchievementStatTracker>(apiParams);
      DailyChallengeTuningData dailyChallengeTuning = apiParams.tuning.dailychallenge;

      TimeSpan challengeTime = dailyChallengeTuning.Frequency;

      // A claim exactly one Frequency after startedTime is already too late. With a one-day
      // Frequency, 23:59 after the start passes and 24:00 throws.
      long delta = (long)now - (long)doc.startedTime;
      if (delta >= challengeTime.Ticks) {
        throw new InvalidTransformationException("Too late to claim challenge");
      }
      DailyChallengeState.ChallengeState claimedChallenge = GetChallengeByName(claimedName, doc);
      DailyChallengeTuningData.DailyChallenge challengeData = dailyChallengeTuning.Challenges[claimedChallenge.challengeName];
      // Recomputes the state from current stats, so a challenge already marked Claimed, or one not
      // yet finished, throws here.
      ValidateChallengeState(dailyChallengeTuning, statTracker, claimedChallenge);

      // Marked Claimed before the reward is applied.
      claimedChallenge.state = DailyChallengeState.DailyChallengeStateEnum.Claimed;

      // The reward is created from the challenge's stored seed, so repeating the claim logic
      // yields the same reward.
      GeneralReward generalReward = AwardReward(apiParams, gameState, dailyChallengeTuning, claimedChallenge, challengeData);

      ClaimDailyChallengeResult result = new ClaimDailyChallengeResult();
      result.reward = generalReward;

      //generate a new one if this is a carry over
      if (claimedChallenge.carryOver) {
        // Names are gathered before the claimed entry is removed, so the replacement cannot repeat
        // the claimed challenge or any other active one.
        List<string> usedChallenges = doc.activeList.ConvertAll(state => state.challengeName);
        string chosenChallenge = ChooseChallenge(apiParams, dailyChallengeTuning, claimedChallenge.challengeSlot, dailyChallengeTuning.DayChallengesGroup[doc.challengesReference], usedChallenges);
        // Remove then Add puts the new challenge at the end of the list. Slot identity is kept in
        // challengeSlot, not in the list position.
        doc.activeList.Remove(claimedChallenge);
        var newChallenge = CreateChallengeInstance(apiParams, gameState, doc, dailyChallengeTuning, chosenChallenge, claimedChallenge.challengeSlot);
        doc.activeList.Add(newChallenge);
        result.newChallenge = newChallenge;
      }
      return result;
    }

    /// <summary>
    /// Sets apiParams.r to the challenge's GeneralRewardsSeed state only while the reward is
    /// created, then restores the prior state. Apply runs after the restore, so it sees the same
    /// sequence it would have without this reward.
    /// </summary>
    private static GeneralReward AwardReward(ApiParams apiParams, GameStateData gameState, DailyChallengeTuningData dailyChallengeTuning, DailyChallengeState.ChallengeState claimedChallenge, DailyChallengeTuningData.DailyChallenge challengeData) {
      IRandom.State randomState = apiParams.r.GetState();
      apiParams.r.SetState(claimedChallenge.GeneralRewardsSeed);

      //generate general rewards for this state
      if (!dailyChallengeTuning.RewardsDict.ContainsKey(challengeData.RewardKey)) {
        throw new InvalidTransformationException("No such reward exists in RewardsList" + challengeData.RewardKey);
      }

      var generalReward = GeneralReward.CreateFromLadderReward(apiParams, gameState, dailyChallengeTuning.RewardsDict[challengeData.RewardKey]);
      apiParams.r.SetState(randomState);
      GeneralReward.Apply(apiParams, gameState, generalReward);

      return generalReward;
    }

    /// <summary>
    /// Throws unless the challenge is Claimable right now, as recomputed from tuning and current
    /// stats.
    /// </summary>
    private static void ValidateChallengeState(DailyChallengeTuningData dailyChallengeTuning, AchievementStatTracker statTracker, DailyChallengeState.ChallengeState claimedChallenge) {
      DailyChallengeState.DailyChallengeStateEnum challengeState = claimedChallenge.GetState(dailyChallengeTuning, statTracker);
      if (challengeState != DailyChallengeState.DailyChallengeStateEnum.Claimable) {
        throw new InvalidTransformationException("Challenge State invalid " + challengeState);
      }
    }

    /// <summary>
    /// Linear search over activeList that returns the first match by name. A missing name throws
    /// instead of returning null.
    /// </summary>
    private static DailyChallengeState.ChallengeState GetChallengeByName(string claimedName, DailyChallengeState doc) {
      DailyChallengeState.ChallengeState result = null;
      for (int i = 0, ie = doc.activeList.Count; i < ie; ++i) {
        if (doc.activeList[i].challengeName == claimedName) {
          result = doc.activeList[i];
          break;
        }
      }
      if (result == null) throw new InvalidTransformationException("No Active Challenge found by the name: " + claimedName);

      return result;
    }

    public struct SkipChallengeParams : IParams {
      public string challengeName;
    }

    /// <summary>
    /// Swaps a generated challenge for another one in the same slot, within the per-period
    /// SwapsPerDay limit. It returns the new challenge and the old one's progress.
    /// </summary>
    public static SkipChallengeResult SkipChallenge(ApiParams apiParams, GameStateData gameState, SkipChallengeParams inParams) {
      String claimedName = inParams.challengeName;

      DailyChallengeState doc = gameState.GetDocument<DailyChallengeState>(apiParams);
      DailyChallengeTuningData dailyChallengeTuning = apiParams.tuning.dailychallenge;
      DailyChallengeState.ChallengeState claimedChallenge = GetChallengeByName(claimedName, doc);

      // Slots whose tuning sets a fixed ChallengeName cannot be skipped, because ChooseChallenge
      // would return the same name.
      if (!String.IsNullOrEmpty(dailyChallengeTuning.DayChallengesGroup[doc.challengesReference][claimedChallenge.challengeSlot].ChallengeName)) {
        throw new InvalidTransformationException("Invalid Skip state: Cannot Skip Set Challenges " + claimedChallenge.challengeName + " " + dailyChallengeTuning.DayChallengesGroup[doc.challengesReference][claimedChallenge.challengeSlot].ChallengeName);
      }

      // With SwapsPerDay of 3, skips are allowed while swapsUsed is 0, 1 or 2, and the fourth skip
      // throws. StartDailyChallenges resets the count.
      if (doc.swapsUsed >= dailyChallengeTuning.SwapsPerDay) {
        throw new InvalidTransformationException("Invalid Skip state: Max Swaps used");
      }

      // Includes the skipped challenge's own name, so the replacement is always a different
      // challenge.
      List<string> usedChallenges = doc.activeList.ConvertAll(state => state.challengeName);
      string chosenChallenge = ChooseChallenge(apiParams, dailyChallengeTuning, claimedChallenge.challengeSlot, dailyChallengeTuning.DayChallengesGroup[doc.challengesReference], usedChallenges);

      // Incremented only after ChooseChallenge returns, so a failed draw does not use up a swap.
      doc.swapsUsed++;
      //replace the challenge in active
      doc.activeList.Remove(claimedChallenge);
      var newChallenge = CreateChallengeInstance(apiParams, gameState, doc, dailyChallengeTuning, chosenChallenge, claimedChallenge.challengeSlot);
      doc.activeList.Add(newChallenge);

      SkipChallengeResult result = new SkipChallengeResult();
      result.newChallenge = newChallenge;

      AchievementStatTracker statTracker = gameState.GetDocument<AchievementStatTracker>(apiParams);

      result.oldChallenge = claimedName;

      // Progress is read from the removed object, which still holds its startValue, so the result
      // reflects how far the old challenge got.
      var delta = claimedChallenge.GetDelta(dailyChallengeTuning.Challenges[claimedName], statTracker);
      var statDelta = dailyChallengeTuning.Challenges[claimedName].StatDelta;
      
      result.oldProgressCurrentAndGoal = new int[]{delta,statDelta};

      return result;
    }

    public struct UpdateChallengeStateParams : IParams {
      public String challengeName;
      public bool state;
      public bool firstView;
    }

    public static void UpdateChallengeState(ApiParams apiParams, GameStateData gameState,UpdateChallengeStateParams inParams) {
      DailyChallengeState doc = gameState.GetDocument<DailyChallengeState>(apiParams);
      // Only firstTimeViewed is changed, and it is set to true.
      doc.firstTimeViewed = true;
    }
    #endregion

    #region Daily Reward Transforms

    public struct StartDailyRewardCycleParams : IParams {
      public SportsTimeTicks timestamp;
    }

    /// <summary>
    /// Starts a new daily reward card when none is active at apiParams.time. It sets the schedule
    /// window, the claim period and the reward list from tuning, and clears ClaimedDays. An active
    /// card is left alone.
    /// </summary>
    public static void StartDailyRewardCycle(ApiParams apiParams, GameStateData gameState, StartDailyRewardCycleParams p) {
      DailyRewardState dailyReward = gameState.GetDocument<DailyRewardState>(apiParams);

      SportsTimeTicks ts = apiParams.time;
      DailyRewardTuningData dailyRewardTuning = apiParams.tuning.dailyreward;

      if (!dailyReward.IsCardActive((long)ts)) {
        dailyReward.ActualStartDay = 0;

        // Relative schedules repeat in spans of Frequency times Length. For example, a one-day
        // Frequency and Length 7 give seven-day spans counted from Schedule.StartTime. spansSince
        // selects which span's start and end are stored.
        if (dailyRewardTuning.Schedule.Type == DailyRewardTuningData.ScheduleType.Relative) {
          long ticksPerFrequency = dailyRewardTuning.Schedule.Frequency.Ticks;
          TimeSpan scheduleSpan = new TimeSpan(ticksPerFrequency * dailyRewardTuning.Schedule.Length);
          int spansSince = SportsTime.GetTimeSpansSince(dailyRewardTuning.Schedule.StartTime, ts.DateTime, scheduleSpan);

          DateTime nextScheduleStart = SportsTime.GetStartOfSpan(dailyRewardTuning.Schedule.StartTime, scheduleSpan, spansSince);
          // Setting the last claim period one Frequency before the schedule start means the
          // current period counts as unclaimed.
          dailyReward.LastClaimPeriodStart = new SportsTimeTicks(nextScheduleStart - dailyRewardTuning.Schedule.Frequency);
          dailyReward.ScheduleStartTime = new SportsTimeTicks(nextScheduleStart);
          dailyReward.ScheduleEndTime = new SportsTimeTicks(SportsTime.GetEndOfSpan(dailyRewardTuning.Schedule.StartTime, scheduleSpan, spansSince));

          dailyReward.Frequency = new SportsTimeTicks(ticksPerFrequency);
          // Relative schedules record which day of the span the player joined on, as computed by
          // GetRewardDay with the new schedule values.
          dailyReward.ActualStartDay = dailyReward.GetRewardDay((long)ts);
        }
        else if (dailyRewardTuning.Schedule.Type == DailyRewardTuningData.ScheduleType.UserDates) {
          long ticksPerFrequency = dailyRewardTuning.Schedule.Frequency.Ticks;
          TimeSpan scheduleSpan = new TimeSpan(ticksPerFrequency * dailyRewardTuning.Schedule.Length);
          int spansSince = SportsTime.GetTimeSpansSince(dailyRewardTuning.Schedule.StartTime, ts.DateTime, scheduleSpan);
          DateTime scheduleEnd = SportsTime.GetEndOfSpan(dailyRewardTuning.Schedule.StartTime, scheduleSpan, spansSince);              

          dailyReward.LastClaimPeriodStart = new SportsTimeTicks((long)ts);
          dailyReward.Frequency = new SportsTimeTicks(dailyRewardTuning.Schedule.Frequency.Ticks);
          dailyReward.ScheduleStartTime = new SportsTimeTicks((long)ts);
          dailyReward.ScheduleEndTime = new SportsTimeTicks(scheduleEnd);
        }
        // Cleared for every new card, whatever the schedule type, so claims from the previous card
        // never carry over.
        dailyReward.ClaimedDays = new List<int>();
        dailyReward.RewardListKey = dailyRewardTuning.Schedule.ActiveRewardList;
      }
    }

    public struct ClaimDailyRewardParams : IParams {
      public SportsTimeTicks timestamp;
      public bool modalAppears;
    }

    /// <summary>
    /// Grants the next daily reward if CheckDailyReward says OK. Any other result throws with that
    /// result in the message.
    /// </summary>
    public static ClaimDailyRewardResult ClaimDailyReward(ApiParams apiParams, GameStateData gameState, ClaimDailyRewardParams p) {
      ClaimDailyRewardResult result = new ClaimDailyRewardResult();

      var dailyRewardTuning = apiParams.tuning.dailyreward;
      DailyRewardState dailyReward = gameState.GetDocument<DailyRewardState>(apiParams);

      SportsTimeTicks ts = apiParams.time;
      DailyRewardClaimResult claim = dailyReward.CheckDailyReward((long)ts);

      if (claim == DailyRewardClaimResult.OK) {
        // day is the schedule day from the current time. recvIndex is the number of claims so far,
        // and it picks the reward. For example, with ClaimedDays [0, 1] and day 4, the third
        // reward is given and ClaimedDays becomes [0, 1, 4].
        int day = dailyReward.GetRewardDay((long)ts);
        int recvIndex = dailyReward.ClaimedDays.Count;

        // The bound is checked against day, not recvIndex. With a seven-entry list, day 7 throws
        // even if only a few rewards were claimed.
        if (day >= dailyRewardTuning.RewardLists[dailyReward.RewardListKey].Count) {
          throw new InvalidTransformationException("Failed to attempt to ClaimDailyReward: No Claimable Day");
        }

        // We don't necessarily give out days in order, so we need to look this reward up
        DailyRewardTuningData.Reward reward = dailyRewardTuning.RewardLists[dailyReward.RewardListKey][recvIndex];
        // A null entry grants nothing, but the claim is still recorded below.
        if (reward != null) {
          LadderReward ladderReward = reward.Rewards;
          result.rewards = GeneralReward.CreateAndApplyFromLadderReward(apiParams, gameState, ladderReward);
        }

        // LastClaimPeriodStart moves to the start of span number day of length Frequency from
        // ScheduleStartTime, which marks the current day's period as claimed.
        DateTime nextClaimBegin = SportsTime.GetStartOfSpan(new DateTime((long)dailyReward.ScheduleStartTime), new TimeSpan((long)dailyReward.Frequency), day);
        dailyReward.LastClaimPeriodStart = new SportsTimeTicks(nextClaimBegin);
        dailyReward.LastClaimTimeStamp = new SportsTimeTicks((long)ts);
        dailyReward.ClaimedDays.Add(day);
      }
      else {
        throw new InvalidTransformationException("Failed attempt to ClaimDailyReward: " + claim);
      }

      return result;
    }

    #endregion

    #region Daily Trophy Transforms

    public struct CreateDailyTrophyParams : IParams {
      public List<DailyTrophyTeam> opponents;
      public DailyTrophyType dailyTrophyType;
    }

    /// <summary>
    /// Creates the current daily trophy only when none exists. A call while one is running changes
    /// nothing and does not throw.
    /// </summary>
    public static void CreateDailyTrophy(ApiParams apiParams, GameStateData gs, CreateDailyTrophyParams p) {
      if (gs.GetDocument<DailyTrophyState>(null) == null) {
        // The document is seeded with the JSON of apiParams.r's current state.
        DailyTrophyState doc = new DailyTrophyState(Newtonsoft.Json.Linq.JObject.FromObject(apiParams.r.GetState()));
        doc.dailyTrophyType = p.dailyTrophyType;
        doc.StartTimeTicks = apiParams.time;
        doc.Duration = apiParams.tuning.dailytrophy.Setup.Duration;
        // The snapshot, matchmaking data and archetypes are deep-copied, so the running trophy
        // keeps the tuning from its creation.
        doc.tuningSnapshot = DeepCopy.Copy<DailyTrophyTuningData.SnapshotData>(apiParams.tuning.dailytrophy.Snapshot);
        // Copies the caller's list, so later changes to p.opponents do not reach the document.
        doc.teams = new List<DailyTrophyTeam>(p.opponents);
        doc.tuningSnapshot.Table.Matchmaking = DeepCopy.Copy<DailyTrophyTuningData.DailyTrophyMatchmakingData>(apiParams.tuning.dailytrophy.Matchmaking[p.dailyTrophyType]);
        doc.tuningSnapshot.Table.TeamArchetypes = DeepCopy.Copy<Dictionary<string, SimUtil.TeamArchetype>>(apiParams.tuning.dailytrophy.TeamArchetypes);

        gs.SetDocument<DailyTrophyState>(apiParams, doc);
      }
    }

    /// <summary>
    /// Settles a finished daily trophy. It runs the sim to get the user's rank, updates the
    /// all-time win/loss record and the DailyTrophy stats, applies the place prize if one is
    /// configured, and removes the trophy document.
    /// </summary>
    public static ClaimDailyTrophyRewardResult ClaimDailyTrophyReward(ApiParams apiParams, GameStateData gs, ClaimDailyTrophyRewardParams p) {

      var doc = gs.GetDocument<DailyTrophyState>(apiParams);
      ClaimDailyTrophyRewardResult result = new ClaimDailyTrophyRewardResult();
      result.rewards = new List<GeneralReward>();

      // Before the end time this throws and reports the current time and StartTimeTicks plus
      // Duration.
      if (doc.IsComplete((long)apiParams.time)) {
        GameStateProxy gameState = new GameStateProxy(gs);
        // The sim result gives final standings, and only the user's rank is used below.
        SimUtil.SimState simState = DailyTrophySim.UpdateDailyTrophy(gameState, apiParams.time);

        int userRank = simState.GetRank(simState.userEntry);
        result.finalRank = userRank;

        Console.WriteLine("User Team finished in rank: " + userRank);

        AchievementStatTracker statTracker = gs.GetDocument<AchievementStatTracker>(apiParams);
        TeamData userTeam = gs.GetDocument<TeamData>(apiParams);

        // Only first place counts as a win, and every other rank counts as a loss for the all-time
        // record.
        if (userRank == 1) {
          userTeam.dailyTrophyAlltime[doc.dailyTrophyType].Wins = userTeam.dailyTrophyAlltime[doc.dailyTrophyType].Wins + 1;
          statTracker.IncrementStat(1, AchievementStat.W, new string[] { "DailyTrophy", doc.dailyTrophyType.ToString() });
        }
        else {
          userTeam.dailyTrophyAlltime[doc.dailyTrophyType].Losses = userTeam.dailyTrophyAlltime[doc.dailyTrophyType].Losses + 1;
        }

        // The SetStat calls below overwrite W, L, Complete and GP at [DailyTrophy, type] with the
        // all-time totals. For example, 3 wins and 2 losses give W 3, L 2, Complete 5 and GP 5.
        var trophyRecord = userTeam.dailyTrophyAlltime[doc.dailyTrophyType];

        var achievementCategory = new string[] { "DailyTrophy", doc.dailyTrophyType.ToString() };

        if (statTracker != null) {
          statTracker.SetStat(trophyRecord.Wins, AchievementStat.W, achievementCategory);
          statTracker.SetStat(trophyRecord.Losses, AchievementStat.L, achievementCategory);
          statTracker.SetStat(trophyRecord.Wins + trophyRecord.Losses, AchievementStat.Complete, achievementCategory);
          statTracker.SetStat(trophyRecord.Wins + trophyRecord.Losses, AchievementStat.GP, achievementCategory);
        }

        // Runs after the stats above are written, so trophy-count achievements unlock in this
        // claim.
        UpdateAchievementState(apiParams, gs);

        string chosenAward;
        // PlaceRewards maps rank to a reward key. Ranks with no entry get no prize, and rewards
        // stays empty.
        if (doc.tuningSnapshot.PlaceRewards.TryGetValue(userRank, out chosenAward)) {
          Console.WriteLine("User Team received: " + chosenAward);
          LadderReward longTermRewards;
          //check the table for each doctype
          if (apiParams.tuning.dailytrophy.Rewards[doc.dailyTrophyType].TryGetValue(chosenAward, out longTermRewards)) {

            GeneralReward rewards = GeneralReward.CreateAndApplyFromLadderReward(
              apiParams, gs, longTermRewards);

            // Only ranks 1 to 3 get a Title. Other rewarded ranks keep whatever Title the ladder
            // reward produced.
            switch (userRank) {
            case 1:
              rewards.Title = "1st Place";
              break;
            case 2:
              rewards.Title = "2nd Place";
              break;
            case 3:
              rewards.Title = "3rd Place";
              break;
            }

            rewards.Id = chosenAward;

            result.rewards.Add(rewards);

          }
        }
        // The trophy is removed once claimed, which lets CreateDailyTrophy build the next one.
        gs.SetDocument<DailyTrophyState>(apiParams, null);
      }
      else {
        throw new InvalidTransformationException(String.Format("ClaimDailyTrophyReward called when current trophy is not complete. CurrentTime={0}, EndTime={1}", apiParams.time.DateTime.ToString(), doc.StartTimeTicks.DateTime + doc.Duration));
      }

      return result;

    }

    #endregion

    #region MatchFlow Transforms

    public class StartMatchFlowParams : IParams {
      public GameType gameType;
      public string tournamentId;
      public SportsTimeTicks currentTime;

      public StartMatchFlowParams(GameType _gameType, string _tournamentId, DateTime _currentTime) {
        gameType = _gameType;
        tournamentId = _tournamentId;
        currentTime = new SportsTimeTicks(_currentTime);
      }
    }

    /// <summary>
    /// A fresh MatchFlowContext replaces any stored one, so earlier flow progress is not kept.
    /// </summary>
    public static void StartMatchFlow(ApiParams apiParams, GameStateData gs, StartMatchFlowParams p) {
      MatchFlowContext progress = new MatchFlowContext();
      progress.StartMatchFlow(apiParams, gs, p);
      gs.SetDocument<MatchFlowContext>(apiParams, progress);
    }

    /// <summary>
    /// Also stores a fresh context, after EndMatchFlow has run on it.
    /// </summary>
    public static void EndMatchFlow(ApiParams apiParams, GameStateData gs) {
      MatchFlowContext progress = new MatchFlowContext();
      progress.EndMatchFlow(apiParams, gs);
      gs.SetDocument<MatchFlowContext>(apiParams, progress);
    }

    #endregion

    #region Match Engine Transforms
    //Match Input Data
    public struct CreateMatchInputParams : IParams {
      public String matchID;
      public GameType gameType;
      public String difficulty;
      public String tournamentId;
      public String cupModeId;
      public bool useOverChargeEnergyCost;
    }

    /// <summary>
    /// Starts a match. It checks timing, picks the match cost and reward class by game type,
    /// charges the cost, and stores new MatchInputData and MatchResultData. It returns false
    /// without storing anything when the cost check fails, and throws for invalid timing, game
    /// types or missing cost data.
    /// </summary>
    public static bool CreateMatchInput(ApiParams apiParams, GameStateData gameState, CreateMatchInputParams inParams) {

      // Timing is checked before any document is written or any cost is charged.
      MatchInputData.ValidateStartTimeResult startTimeValidate = MatchInputData.ValidateStartTime(inParams, apiParams.time, gameState.GetDocument<TournamentStates>(null), apiParams.tuning.tournament);
      if (startTimeValidate.error) {
        throw new InvalidTransformationException(startTimeValidate.errorMessage);
      }

      MatchInputData doc = new MatchInputData();

      doc.gameType = inParams.gameType;
      doc.Difficulty = inParams.difficulty;
      doc.TournamentID = inParams.tournamentId;
      doc.cupModeId = inParams.cupModeId;
      doc.useOverChargeEnergyCost = inParams.useOverChargeEnergyCost;

      OpponentTeamState opponentState = gameState.GetDocument<OpponentTeamState>(apiParams);
      // The difficulty preset is pushed into the opponent state when both exist. The tournament
      // case clears it again.
      RandomTeamDists difficultyData = apiParams.tuning.opponentdifficulty.Tunables.Difficulty.get(inParams.difficulty);
      if (difficultyData != null && opponentState != null) {
        opponentState.SetDifficultyData(difficultyData);
      }

      MatchCostData matchInfo = null;

      switch (inParams.gameType) {
      // The tutorial takes its cost from the active cup and never grants post-match rewards. With
      // no active cup, matchInfo stays null and the check below throws.
      case GameType.INITIAL_TUTORIAL_GAME:
        CupModeState cupMode = gameState.GetDocument<CupModeState>(apiParams);
        if (cupMode != null && cupMode.GetIsCurrentCupActive()) {
          matchInfo = cupMode.Cup.MatchInfo;
        }
        doc.rewardClass = RewardGeneratorTuningData.RewardClass.NoReward;
        break;
      case GameType.QUICK_MATCH:
        matchInfo = apiParams.tuning.quickmatch.MatchInfo;
        doc.rewardClass = apiParams.tuning.rewardgenerator.GetRewardClassForDifficulty(inParams.difficulty);
        break;
      case GameType.DAILY_TROPHY:
        matchInfo = apiParams.tuning.dailytrophy.Setup.MatchInfo;
        doc.rewardClass = apiParams.tuning.rewardgenerator.GetRewardClassForDifficulty(inParams.difficulty);
        break;
      case GameType.TOURNAMENT:
        // Tournament cost comes from the snapshot taken on entry. Indexing by tournamentId relies
        // on EnterTournament having run for that id.
        matchInfo = gameState.GetDocument<TournamentStates>(null)[inParams.tournamentId].TournamentSnapshotData.MatchCost;
        doc.rewardClass = apiParams.tuning.rewardgenerator.GetRewardClassForDifficulty(inParams.difficulty);
        if (opponentState != null) {
          // Tournaments clear the difficulty preset set above.
          opponentState.SetDifficultyData(null);
        }
        break;
      case GameType.CUP_MODE:
        cupMode = gameState.GetDocument<CupModeState>(apiParams);
        if (cupMode != null && cupMode.GetIsCurrentCupActive()) {
          matchInfo = cupMode.Cup.MatchInfo;
          doc.rewardClass = cupMode.Cup.CupRewardClass;
        }
        else {
          throw new InvalidTransformationException("Attempting to Start Cup Mode Match with invalid Cup Data!");
        }
        break;
      default:
        throw new InvalidTransformationException("Unhandled GameType " + inParams.gameType.ToString());
      }

      // Every case must end with cost data, because ValidateCosts reads energy and currency from
      // it.
      if (matchInfo == null) {
        throw new InvalidTransformationException("matchInfo is null.  GameType: " + inParams.gameType.ToString());
      }

      bool canPlay = false;
      // ValidateCosts both checks and deducts. Its exception is caught so a shortage returns false
      // to the caller instead of failing the transform.
      try {
        canPlay = ValidateCosts(apiParams, gameState, matchInfo, apiParams.time.DateTime.Ticks, inParams.useOverChargeEnergyCost);
      }
      catch (InvalidTransformationException ex) {
        Console.WriteLine("Match Input Cost Error: " + ex.ToString());
        canPlay = false;
      }

      if (!canPlay) {
        return false;
      }      

      // startTicks is set only after costs are paid, just before the document is stored.
      doc.startTicks = apiParams.time; //set the starting time (prevent saving on internet brownout)  
      gameState.SetDocument<MatchInputData>(apiParams, doc);

      // A fresh MatchResultData built from the new input replaces any earlier result document.
      MatchResultData mrd = new MatchResultData(doc);
      gameState.SetDocument<MatchResultData>(apiParams, mrd);


      var analyticsEvent = StaticStringBuilder.Init();
      // The event name is "games/match/" + matchID + "/Start". For example, id m1 gives
      // games/match/m1/Start.
      analyticsEvent.Append("games/match/").Append(inParams.matchID).Append("/Start");
      string eventName = analyticsEvent.ToString();
      Analytics.SendEventWithDefaults(eventName); //for backstats of the players

      return true;
    }
    /// <summary>
    /// Removes both match documents. No energy or currency charged by CreateMatchInput is returned
    /// here.
    /// </summary>
    public static void CancelMatch(ApiParams apiParams, GameStateData gs) {
      gs.SetDocument<MatchInputData>(apiParams, null);
      gs.SetDocument<MatchResultData>(apiParams, null);
    }

    public class MatchInputUpdateParams : IParams {
      public List<MatchInputData.MomentInputData> MomentData = new List<MatchInputData.MomentInputData>();
      public bool wasSimulated;

      /// <summary>
      /// SelectedPlayerData lists the user's team slot first and the opponent's second.
      /// </summary>
      public void AddMomentData(MatchFlowData.Moment moment, PlayerData userPlayer, PlayerData opponentPlayer, MatchInputData.MomentOverrideData overrideData = null)
      {
        MatchInputData.MomentInputData moment1InputData = new MatchInputData.MomentInputData();
        moment1InputData.SelectedPlayerData = new List<TeamSlotType>() { userPlayer.teamSlot, opponentPlayer.teamSlot };
        moment1InputData.Moment = moment;
        moment1InputData.MomentOverrideData = overrideData;
        MomentData.Add(moment1InputData);
      }
    }

    /// <summary>
    /// Copies the moment inputs onto the stored match input, then replaces MatchResultData with one
    /// rebuilt from it. Results recorded on the old result document are not carried over by this
    /// code.
    /// </summary>
    public static void UpdateMatchInputData(ApiParams apiParams, GameStateData gameStateData, MatchInputUpdateParams inParams) {
      MatchInputData matchInputData = gameStateData.GetDocument<MatchInputData>(apiParams);
      matchInputData.MomentData = inParams.MomentData;
      matchInputData.wasSimulated = inParams.wasSimulated;
      MatchResultData matchResultData = new MatchResultData(matchInputData);
      gameStateData.SetDocument<MatchResultData>(apiParams, matchResultData);
    }

    public class SetOpponentTeamStateParams : IParams {
      public TeamTemplate teamTemplate;
      public Newtonsoft.Json.Linq.JObject MatchmakingMatchData;

      public SetOpponentTeamStateParams(TeamTemplate teamTemplate, Newtonsoft.Json.Linq.JObject MatchmakingMatchData) {
        this.teamTemplate = teamTemplate;
        this.MatchmakingMatchData = MatchmakingMatchData;
      }
    }

    public static void SetOpponentTeamState(ApiParams apiParams, GameStateData gs, SetOpponentTeamStateParams p) {
      // Only teamTemplate is used to build the state, and the stored OpponentTeamState replaces
      // any previous one.
      OpponentTeamState state = OpponentTeamState.Create(apiParams.tuning, p.teamTemplate);
      gs.SetDocument<OpponentTeamState>(apiParams, state);
    }


    /// <summary>
    /// Checks energy first, then currency, and throws InvalidTransformationException on the first
    /// shortage. If both pass, it subtracts currency and then energy and returns true, so it never
    /// returns false. For example, energyCost 5 with energyOverChargeCost 15, energy 10 and
    /// overcharge on throws needed 15, have 10.
    /// </summary>
    private static bool ValidateCosts(ApiParams apiParams, GameStateData gameState, MatchCostData matchInfo, long currentTicks, bool useOverChargeEnergyCost) {
      var userEnergy = gameState.GetDocument<UserData>(apiParams).GetEnergyByType(matchInfo.energyType);
      // Energy is evaluated at the caller's tick value.
      CurrentEnergyData currentLocalEnergy = userEnergy.GetCurrentEnergyData(apiParams.tuning, currentTicks);
      int localEnergyLevel = currentLocalEnergy.energyLevel;

      int energyToCharge = useOverChargeEnergyCost ? matchInfo.energyOverChargeCost : matchInfo.energyCost;
      if (localEnergyLevel < energyToCharge) {
        throw new InvalidTransformationException(String.Format("Failed CreatePreSimData - Not enough energy - needed: {0} have: {1}", energyToCharge.ToString(),localEnergyLevel.ToString()));
      }

      if (matchInfo.currencyCost != null) {
        if (!gameState.GetDocument<UserData>(apiParams).currency.balance.SufficientFunds(matchInfo.currencyCost)) {
          var need = matchInfo.currencyCost;
          var have = gameState.GetDocument<UserData>(apiParams).currency.balance;
          // The message uses -1 for any currency missing from either the price or the balance.
          throw new InvalidTransformationException(String.Format("Failed CreatePreSimData - Not enough currency - needed: {0}/{1} have: {2}/{3}", need.ContainsKey(CurrencyType.Standard) ? need[CurrencyType.Standard] : -1, need.ContainsKey(CurrencyType.Premium) ? need[CurrencyType.Premium] : -1, have.ContainsKey(CurrencyType.Standard) ? have[CurrencyType.Standard] : -1, have.ContainsKey(CurrencyType.Premium) ? have[CurrencyType.Premium] : -1));
        }
        CurrencyData currencyData = gameState.GetDocument<UserData>(apiParams).currency;
        currencyData.SubtractFromBalance(gameState, apiParams, matchInfo.currencyCost, analytics: CurrencyData.AnalyticsEventSink("PlayMatch"));
      }

      // The energy deduction is stamped with apiParams.time, not currentTicks.
      userEnergy.DecrementEnergyLevel(gameState._id, apiParams, energyToCharge, (long)apiParams.time);
      return true;
    }

    public struct TargetSelectedParams : IParams {
      public TargetTypes TargetType;
    }

    /// <summary>
    /// Delegates the success roll for the chosen target to the stored MatchResultData.
    /// </summary>
    public static bool TargetSelected(ApiParams apiParams, GameStateData gameStateData, TargetSelectedParams inParams) {
      var doc = gameStateData.GetDocument<MatchResultData>(apiParams);
      return doc.RollForSuccess(apiParams, gameStateData, inParams.TargetType);
    }

    /// <summary>
    /// Appends a failed moment. WriteMatchResults later scores from these MomentState entries.
    /// </summary>
    public static void MomentFailed(ApiParams apiParams, GameStateData gameStateData) {
      var doc = gameStateData.GetDocument<MatchResultData>(apiParams);
      doc.MomentState.Add(false);
    }
    #endregion


    public struct AddVideoRequestParams : IParams {
      public VideoRequest request;
    }

    #region Optimistic Credit Transforms


    public struct PendingVideoRequestParams : IParams {
      public VideoRequest request;
    }

    /// <summary>
    /// Sets the reward amount on an incoming video request and stores it as the single pending
    /// request, replacing any request already pending.
    /// </summary>
    public static void AddPendingVideoRequest(ApiParams apiParams, GameStateData gameState, PendingVideoRequestParams p) {

      Console.WriteLine("AddPendingVideoRequest " + p.request.GetId());
      OptimisticRewardState doc = gameState.GetDocument<OptimisticRewardState>(apiParams);
      Console.WriteLine("rewardType :" + p.request.GetRewardType());
      //then set it
      if(p.request.GetRewardType().Equals("Premium")){
        SortedDictionary<string , int> rewardsDict  = apiParams.tuning.rewardgenerator.EarnRewardsCurrencyProbabilities;
        //pull from the preset thats in the tuning data
        int choice = System.Convert.ToInt32(apiParams.r.DiscretePDF(rewardsDict, 1)[0]);
        p.request.SetRewardAmount(choice);
      }else{
        // Other reward types take a fixed amount from the price tuning, looked up by the request's
        // provider and then its reward type.
        int addedRew = apiParams.tuning.prices.RewardedVideoProvidersAmountOverrides[p.request._provider][p.request.GetRewardType()];
        p.request.SetRewardAmount(addedRew);
      }
      Console.WriteLine("Add Pending Request :" + p.request);
      doc.pending = p.request;
    }

    /// <summary>
    /// Converts the pending video request into a currency or energy reward, records it unless a
    /// removal arrived while it was pending, clears the pending slot, and grants the reward through
    /// GiveThirdPartyReward.
    /// </summary>
    public static VideoRequestOutParams GiveThirdPartyRewardOptimistic(ApiParams apiParams, GameStateData gameState) {
      OptimisticRewardState doc = gameState.GetDocument<OptimisticRewardState>(apiParams);
      VideoRequestOutParams response = new VideoRequestOutParams();
      response.rewards = null;

      VideoRequest optimisticRequest = doc.pending;
      if (doc.pending == null) { Console.WriteLine("the game state has an invalid pending video request"); return response; }
      Console.WriteLine("AddVideoRequest " + optimisticRequest.GetId());
      Console.WriteLine("rewardType :" + optimisticRequest.GetRewardType());
      //currently takes the request and turns it into a Local Currency reward..other options will exist later!
      if(optimisticRequest.GetRewardType().Equals("Premium")){
        var rewardObj = new CurrencyRewardData {
          Reward = new CurrencyDict(),
          RewardType = RewardType.Currency
        };
        rewardObj.Reward.Add(CurrencyType.Premium, optimisticRequest.GetRewardAmount());
        response.rewards = rewardObj;
      }

      if(optimisticRequest.GetRewardType().Equals("Standard")){
        var rewardObj = new CurrencyRewardData {
          Reward = new CurrencyDict(),
          RewardType = RewardType.Currency
        };
        rewardObj.Reward.Add(CurrencyType.Standard, optimisticRequest.GetRewardAmount());
        response.rewards = rewardObj;
      }

      if(optimisticRequest.GetRewardType().Equals("Energy")){
        var rewardObj = new EnergyRewardData();
        rewardObj.RewardType = RewardType.Energy;
        rewardObj.Reward.EnergyType = EnergyType.GameEnergy;
        rewardObj.Reward.EnergyIncrement = optimisticRequest.GetRewardAmount();
        response.rewards = rewardObj;
      }

      if(optimisticRequest.GetRewardType().Equals("EventEnergy")){
        response.rewards = new EnergyRewardData() { RewardType = RewardType.Energy,
          Reward = { 
            EnergyType = EnergyType.EventEnergy, 
            EnergyIncrement = optimisticRequest.GetRewardAmount() 
          } 
        };
      }

      // RemoveVideoRequest sets pendingRemovalID when a removal targets the still-pending request.
      // In that case the request is not added to optimisticVideoRequests, but the reward below is
      // still granted.
      if (doc.pendingRemovalID != doc.pending.GetId()) {
        doc.optimisticVideoRequests.Add(optimisticRequest);
      }

      // Both fields are cleared before granting, so the next AddPendingVideoRequest starts clean.
      doc.pendingRemovalID = string.Empty;
      doc.pending = null;
      Console.WriteLine("return " + response.rewards);
      GiveThirdPartyReward(apiParams, gameState, new GiveThirdPartyRewardParams() {
        _id = optimisticRequest.GetId(),
        Claimed = false,
        Reward = response.rewards,
        Type = optimisticRequest._provider,
        Vendor = optimisticRequest._provider
      });
      return response;
    }

    public struct VideoRemoveParams : IParams {
      public string videoHash;
      public string _id;
    }

    /// <summary>
    /// Removes the first recorded request whose id equals videoHash. If none matches, it flags a
    /// matching pending request for GiveThirdPartyRewardOptimistic to skip, and otherwise only
    /// logs.
    /// </summary>
    public static void RemoveVideoRequest(ApiParams apiParams, GameStateData gameState, VideoRemoveParams p) {
      var doc = gameState.GetDocument<OptimisticRewardState>(apiParams);
      for (var i = 0; i < doc.optimisticVideoRequests.Count; ++i) {
        if (doc.optimisticVideoRequests[i].GetId() == p.videoHash) {
          doc.optimisticVideoRequests.RemoveAt(i);
          Console.WriteLine("RemoveVideoRequest removed:" + p.videoHash);
          return;
        }
      }

      if (doc.pending != null && doc.pending.GetId() == p.videoHash ) {
        doc.pendingRemovalID = p.videoHash;
        return;
      }

      Console.WriteLine("Could not find video with hash:" + p.videoHash);
    }

    #endregion

    /*
      A Store Offer is a one-time promotional offer. The store can be used while an offer is available,
      and plays can change the version of the offer made availble based on the accrued wins and losses.
      As with other long-term rewards, an offer can be claimed more than once from the last time it was
      claimed.
      */

    //Responses

    public struct ActivateStoreOfferParams : IParams {
      public String offerKey;
      public String billingPlatform;
    }

    /// <summary>
    /// Starts a store offer that is not yet running. Completed offers throw, and so does any
    /// CanClaimOffer result other than OK_Unstarted.
    /// </summary>
    public static void ActivateStoreOffer(ApiParams apiParams, GameStateData gameState, ActivateStoreOfferParams p) {
      SportsTimeTicks ts = apiParams.time;
      StoreOfferState doc = gameState.GetDocument<StoreOfferState>(apiParams);
      StoreOfferTuningData storeOffers = apiParams.tuning.storeoffers;

      if (doc.completedOffers.Contains(p.offerKey)) {
        throw new InvalidTransformationException("Cannot start claimed offer");
      }

      var state = new GameStateProxy(gameState, apiParams);
      var claimState = doc.CanClaimOffer(p.offerKey, (long)ts, apiParams.tuning.storeoffers, state);
      if (claimState == StoreOfferClaimResult.OK_Unstarted) {
        IRandom.State rngstate = apiParams.r.GetState();
        // The offer state is created with apiParams.r's current state, which becomes the offer's
        // reward seed.
        doc.CreateOfferState(p.offerKey, storeOffers, rngstate, ts);
      }
      else {
        throw new InvalidTransformationException("Cannot start offer: " + p.offerKey + " Reason: " + claimState.ToString());
      }
    }

    /// <summary>
    /// Finds the LadderReward for an offer and builds a GeneralReward from it without applying it.
    /// Repeating offers use RewardsList, and one-time offers use the IAP store item's reward.
    /// Callers set apiParams.r's state before calling.
    /// </summary>
    public static GeneralReward CreateOfferGeneralReward(ApiParams apiParams, GameStateData gameState, string offerKey, string billingPlatform, StoreOfferTuningData storeOffers) {
      LadderReward ladderReward = null;
      StoreOfferTuningData.OfferData offerData = storeOffers.OffersList[offerKey];
      if (offerData.Repeat) {
        //Do process at time of claim
        if (!(string.IsNullOrEmpty(offerData.Reward)) &&
          apiParams.tuning.storeoffers.RewardsList.ContainsKey(offerData.Reward)) {
          ladderReward = apiParams.tuning.storeoffers.RewardsList[offerData.Reward];
        }
      }
      else {
        //Do process at time of activate
        if (!(string.IsNullOrEmpty(offerData.IAPStoreItem)) &&
          apiParams.tuning.prices.IAPStoreItems.ContainsKey(offerData.IAPStoreItem)) {
          ladderReward = apiParams.tuning.prices.IAPStoreItems[offerData.IAPStoreItem].Reward;
        }
      }

      // Tuning that names no existing reward for this kind of offer throws, with the keys that
      // were tried.
      if (ladderReward == null) {
        throw new InvalidTransformationException("Invalid tuning data! " + offerKey + " " + offerData.IAPStoreItem + " " + offerData.Reward);
      }
      GeneralReward reward = GeneralReward.CreateFromLadderReward(apiParams, gameState, ladderReward);
      return reward;
    }
#region Claim Store Offer
    public struct ClaimStoreOfferParams : IParams {
      public String offerKey;
      public String billingPlatform;
      public bool fromStore;
    }

    public struct ClaimStoreOfferResult : IParams {
      public GeneralReward rewarded;
      public StoreOfferState.OfferState claimedOfferState;
      public bool success;
    }

    /// <summary>
    /// Claims a store offer. An unstarted offer is started and claimed in one call. The reward is
    /// made from the offer's seed, any price is paid, the offer is completed if it does not repeat,
    /// and the reward is applied directly for non-IAP offers.
    /// </summary>
    public static ClaimStoreOfferResult ClaimStoreOffer(ApiParams apiParams, GameStateData gameState, ClaimStoreOfferParams p) {
      bool result = false;
      SportsTimeTicks ts = apiParams.time;
      StoreOfferState doc = gameState.GetDocument<StoreOfferState>(apiParams);
      SportsTimeTicks time = ts;
      StoreOfferTuningData storeOffers = apiParams.tuning.storeoffers;

      var state = new GameStateProxy(gameState, apiParams);
      StoreOfferClaimResult claimResult = doc.CanClaimOffer(p.offerKey, time.DateTime.Ticks, storeOffers, state);
      if (claimResult == StoreOfferClaimResult.OK_Unstarted) {
        IRandom.State rngstate = apiParams.r.GetState();
        doc.CreateOfferState(p.offerKey, storeOffers, rngstate, time);
        claimResult = StoreOfferClaimResult.OK;      
      }

      // An expired offer is moved to completed and removed from active, and the check below then
      // throws with OfferExpired.
      if (claimResult == StoreOfferClaimResult.OfferExpired) {
        doc.completedOffers.Add(p.offerKey);
        doc.activeOffers.Remove(p.offerKey);
      }

      if (claimResult != StoreOfferClaimResult.OK) {
        throw new InvalidTransformationException(String.Format("Offer {0}, cannot be claimed. Reason {1}", p.offerKey, claimResult));
      }

      StoreOfferState.OfferState offerState = doc.GetOfferData(p.offerKey);
      // An offer state without a reward seed cannot produce its reward, so it throws before any
      // payment.
      if (offerState.generalRewardsSeed == null) {
        throw new InvalidTransformationException(String.Format("Offer {0} has invalid tuning data!", p.offerKey));
      }
      StoreOfferTuningData.OfferData data = storeOffers.OffersList[p.offerKey];

      CurrencyData currencyData = gameState.GetDocument<UserData>(apiParams).currency;

      // Seeds apiParams.r from the offer's stored state so the reward comes out the same each
      // time, then restores the prior state.
      IRandom.State offerRandomState = apiParams.r.GetState();
      apiParams.r.SetState(offerState.generalRewardsSeed);
      GeneralReward rewarded = CreateOfferGeneralReward(apiParams, gameState, p.offerKey, p.billingPlatform, storeOffers);
      apiParams.r.SetState(offerRandomState);

      // The price is paid after the reward is built but before ClaimedCount and the reward are
      // applied, so insufficient funds leave the offer unclaimed.
      if (data.Price != null) {
        if (currencyData.balance.SufficientFunds(data.Price)) {
          currencyData.SubtractFromBalance(gameState, apiParams, data.Price, analytics: CurrencyData.AnalyticsEventSink(string.Concat("StoreOffer.", p.offerKey), () => { 
            var evt = new Analytics_EventInfo();
            evt.eventType = Analytics.AnalyticEventType.PurchaseEvent;
            evt.stringDataParams.Add("contents", Newtonsoft.Json.JsonConvert.SerializeObject(rewarded));
            evt.ConvertToPurchaseData(data.Price);
            return evt;
          }));
        }
        else {
          throw new InvalidTransformationException(String.Format("Offer {0}, cannot be claimed. Reason Insufficient Funds", p.offerKey));
        }
      }

      offerState.ClaimedCount++;
      // One-time offers are completed here, and the tree node that follows them starts as
      // purchased.
      if (!data.Repeat) {
        doc.completedOffers.Add(p.offerKey);
        doc.activeOffers.Remove(p.offerKey);
        //Activate any available trees
        ActivateTreeOffer(p.offerKey, storeOffers, doc, ts, true);
      }
      offerState.lastTimeClaimed = time;

      // Offers with no IAP item are applied here. IAP offers were applied by PurchaseCurrency,
      // which cached the reward, so the cached one is returned for display instead.
      if (string.IsNullOrEmpty(data.IAPStoreItem)) {
        GeneralReward.Apply(apiParams, gameState, rewarded);
      }
      else {//IAP
        //There's an issue if the offer store is changed between activation and claiming.
        //We need to cache the reward at activation in case the store changes.
        //We want only the important parts cached, like the random seed, and not leetjs.
        if (offerState.cachedReward != null) {
          rewarded = offerState.cachedReward;
        }
      }

      // Repeating offers store the state from before the seed swap as the next claim's seed, so
      // the next claim yields a different reward.
      if (data.Repeat) {
        offerState.randomSeed = Newtonsoft.Json.Linq.JObject.FromObject(offerRandomState);
      }

      result = true;

      return new ClaimStoreOfferResult() {
        claimedOfferState = offerState,
        rewarded = rewarded,
        success = result
      };
    }
    #endregion
    /// <summary>
    /// Expires timed-out active offers, marks them declined and starts their tree nodes as not
    /// purchased. Tree nodes whose delay has passed then activate their follow-up offers, and
    /// finished nodes are removed.
    /// </summary>
    public static void UpdateStoreTree(ApiParams apiParams, GameStateData gameState) {
      SportsTimeTicks ts = apiParams.time;
      StoreOfferState doc = gameState.GetDocument<StoreOfferState>(apiParams);
      StoreOfferTuningData storeOffers = apiParams.tuning.storeoffers;

      // Check for active offers to expire.
      var expiredOfferNames = new List<string>();
      // Expired names are collected first and removed afterwards, because changing a dictionary
      // while enumerating it throws.
      foreach (var offerPair in doc.activeOffers) {
        if (storeOffers.OffersList.ContainsKey(offerPair.Key) &&
            offerPair.Value.CanClaim(ts, storeOffers.OffersList[offerPair.Key]) == StoreOfferClaimResult.OfferExpired) {
          expiredOfferNames.Add(offerPair.Key);
        }
      }

      for (int i = 0; i < expiredOfferNames.Count; ++i) {
        doc.activeOffers.Remove(expiredOfferNames[i]);
        doc.declinedOffers.Add(expiredOfferNames[i]);
        ActivateTreeOffer(expiredOfferNames[i], storeOffers, doc, ts, false);
      }


      //Check for active tree nodes to promote
      List<string> nodesToPrune = new List<string>();

      // A node follows its purchased or not-purchased branch, each with its own offer name and
      // delay.
      foreach (var node in doc.activeTrees) {
        if (node.Value.Purchased) {
          string offerName = storeOffers.OffersTree[node.Key].PurchasedOfferName;
          long activateDelay = storeOffers.OffersTree[node.Key].PurchasedDelay.Ticks;
          CheckNodeTime(ref nodesToPrune, offerName, node.Key, ts, node.Value.NodeStarted, doc, apiParams, activateDelay);
        }
        else {
          string offerName = storeOffers.OffersTree[node.Key].NotPurchasedOfferName;
          long activateDelay = storeOffers.OffersTree[node.Key].NotPurchasedDelay.Ticks;
          CheckNodeTime(ref nodesToPrune, offerName, node.Key, ts, node.Value.NodeStarted, doc, apiParams, activateDelay);
        }
      }

      // Pruning waits until enumeration ends, for the same reason as the expiry list.
      for (int i = 0; i < nodesToPrune.Count; ++i) { doc.activeTrees.Remove(nodesToPrune[i]); }
    }

    /// <summary>
    /// A node with no follow-up offer is pruned at once. Otherwise, once currentTime minus
    /// nodeStartTime reaches activateDelay in ticks, the follow-up offer state is created and the
    /// node is pruned. For example, a one-hour delay means 36,000,000,000 ticks.
    /// </summary>
    private static void CheckNodeTime(ref List<string> nodesToPrune, string offerName, string nodeKey, SportsTimeTicks currentTime, SportsTimeTicks nodeStartTime, StoreOfferState doc, ApiParams apiParams, float activateDelay) {
      StoreOfferTuningData storeOffers = apiParams.tuning.storeoffers;

      if (string.IsNullOrEmpty(offerName)) {
        //Cover case where one node is configured for more offers than the other
        nodesToPrune.Add(nodeKey);
        return;
      }

      long spanSinceStart = currentTime.DateTime.Ticks - nodeStartTime.DateTime.Ticks;
      if (spanSinceStart >= activateDelay) {
        nodesToPrune.Add(nodeKey);
        IRandom.State rngState = apiParams.r.GetState();
        doc.CreateOfferState(offerName, storeOffers, rngState, currentTime);
      }
    }

    /// <summary>
    /// Starts a node for the first tree entry whose OfferName matches. It records the start time
    /// and whether the offer was bought, and never restarts a node that already exists.
    /// </summary>
    private static void ActivateTreeOffer(string offerName, StoreOfferTuningData storeOffers, StoreOfferState doc, SportsTimeTicks currentTimeTicks, bool purchased) {
      foreach (var offer in storeOffers.OffersTree) {
        if (offer.Value.OfferName == offerName) {
          if (!doc.activeTrees.ContainsKey(offer.Key)) {
            doc.activeTrees.Add(offer.Key, new StoreOfferState.OfferTreeState() { NodeStarted = currentTimeTicks, Purchased = purchased });
          }
          break;
        }
      }
    }

    public struct EnterTournamentParams : IParams {
      public string TournamentUID; //Not validated at this time.
      public string TournamentName;
    }

    /// <summary>
    /// Enters a scheduled tournament the player is not already in. It snapshots the tournament's
    /// tuning, creates its instance times, stores the tuning signature, and sets the finalize time.
    /// </summary>
    public static void EnterTournament(ApiParams apiParams, GameStateData gameState, EnterTournamentParams p) {
      TournamentStates tournamentStates = gameState.GetDocument<TournamentStates>(apiParams);


      // is the tournament already in progress?
      if (tournamentStates.ContainsKey(p.TournamentName)) {
        throw new InvalidTransformationException("EnterTournament - Attempt to call before Tournament has been completed.  User already in tournament:" + p.TournamentName);
      }

      // Is the tournament we are trying to enter a valid tournament from the schedule?
      if (!apiParams.tuning.tournament.TournamentList.Contains(p.TournamentName)) {
        throw new InvalidTransformationException("EnterTournament - Tournament is not in tournaments.Schedule." + p.TournamentName);
      }

      // Create a tournament from the tournament data.
      TournamentState state = new TournamentState();
      // The snapshot is deep-copied, so this entry keeps its costs and rewards even if tuning
      // changes mid-event.
      TournamentData tournamentData = apiParams.tuning.tournament.TournamentDict[p.TournamentName];
      state.TournamentSnapshotData = DeepCopy.Copy(tournamentData.Snapshot);
      TournamentStartData startData = TournamentStartData.CreateTournamentInstance(p.TournamentName, tournamentData, apiParams.time.DateTime, apiParams.tuning.tournament.UpcomingStartTimeWindow);
      // A null start data means CreateTournamentInstance found no instance for the current time
      // within UpcomingStartTimeWindow, and the entry is rejected.
      if (startData == null) {
        throw new InvalidTransformationException("CreateTournamentInstance - Failed to create tournament:" + p.TournamentName);
      }
      state.TournamentInstanceData = startData;

      state.tuningSignature = apiParams.tuningSignature;
      // The finalize time is EndTime plus the grace seconds plus a delay drawn by apiParams.r.Next
      // between the min and max delay seconds. For example, 300 grace seconds and a 45-second
      // delay give EndTime plus 345 seconds.
      int clientDelay = apiParams.r.Next(apiParams.tuning.tournament.FinalizationClientDelayMinSeconds, apiParams.tuning.tournament.FinalizationClientDelayMaxSeconds);
      state.FinalizeSpanTicks = new SportsTimeTicks(state.TournamentInstanceData.EndTime + TimeSpan.FromSeconds(apiParams.tuning.tournament.FinalizationGracePeriodSeconds + clientDelay));

      tournamentStates.Add(p.TournamentName, state, tournamentData.Snapshot);
    }

    public struct FinalizeTournamentParams : IParams {
      public string TournamentName;
      public string TournamentUID;
      public string PlaceRewardKey;
    }

    public struct FinalizeTournamentResult : IParams {
      public GeneralReward reward;
    }

    /// <summary>
    /// Completes a finished tournament. It checks that the UID matches the stored entry, archives
    /// it, and applies the place reward named by PlaceRewardKey. An empty key archives without a
    /// reward.
    /// </summary>
    public static FinalizeTournamentResult FinalizeTournament(ApiParams apiParams, GameStateData gameState, FinalizeTournamentParams p) {
      GeneralReward generalReward = null;
      TournamentStates tournamentStates = gameState.GetDocument<TournamentStates>(apiParams);
      if (tournamentStates.ContainsKey(p.TournamentName)) {
        TournamentState tournamentState = tournamentStates[p.TournamentName];

        if (tournamentState.UID != p.TournamentUID) {
          throw new InvalidTransformationException("FinalizeTournament - TournamentUID and TournamentName mismatch." + p.TournamentName);
        }

        // Archive and reward happen only when GetActiveState reports Completed at the current
        // time. Any other state throws and the entry stays.
        if (tournamentState.GetActiveState(apiParams.time.DateTime) == ActiveTournamentState.Completed) {
          tournamentStates.Archive(p.TournamentName);
          if (!string.IsNullOrEmpty(p.PlaceRewardKey)) {
            var snapshot = tournamentState.TournamentSnapshotData;
            var rewards = snapshot.PlaceRewards;

            var ladderReward = rewards[p.PlaceRewardKey];
            generalReward = GeneralReward.CreateAndApplyFromLadderReward(apiParams, gameState, ladderReward);
          }
        }
        else {
          throw new InvalidTransformationException("FinalizeTournament - tournament is not Complete:" + p.TournamentName);
        }
      }
      else {
        throw new InvalidTransformationException("FinalizeTournament - failed to find tournament:" + p.TournamentName);
      }
      return new FinalizeTournamentResult() { reward = generalReward };
    }

    #region Debug Transforms

    public struct CreatePlayerParams : IParams {
      public PlayerRole role;
      public ItemRank rank;
    }

    public struct CreatePlayerByTemplateIdParams : IParams {
      public string TemplateId;
    }

    /// <summary>
    /// Debug transforms create cards, currency, energy or match results directly and bypass the
    /// normal costs and checks.
    /// </summary>
    public static void __DebugCreatePlayer(ApiParams apiParams, GameStateData gameState, CreatePlayerParams p) {
      __DebugCreatePlayerHelper(apiParams, gameState, p.role, p.rank);
    }

    public static GetSingleRewardOutParams __DebugCreateAndReturnPlayer(ApiParams apiParams, GameStateData gameState, CreatePlayerByTemplateIdParams p) {
      // Creates the card from the template id, adds it to the inventory, and also returns it.
      return new GetSingleRewardOutParams() { playerCard = PlayerInfo.CreatePlayerFromDBForInventory(apiParams, gameState, p.TemplateId) };
    }

    /// <summary>
    /// Logs any creation failure before rethrowing it, so the exception still reaches the caller.
    /// </summary>
    public static void __DebugCreatePlayerHelper(ApiParams apiParams, GameStateData gameState, PlayerRole role, ItemRank rank) {
      try {
        PlayerInfo.CreatePlayerFromDBForInventory(apiParams, gameState, role, rank);
      }
      catch (Exception ex) {
        Console.WriteLine(ex.ToString());
        throw ex;
      }
    }

    public static void __DebugCreateBronzePlayer(ApiParams apiParams, GameStateData gameState) {
      // The role comes from casting apiParams.r.Next(6) to PlayerRole, and the rank is fixed per
      // method.
      __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(6), ItemRank.Bronze);
    }

    public static void __DebugCreateSilverPlayer(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(6), ItemRank.Silver);
    }

    public static void __DebugCreateGoldPlayer(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(6), ItemRank.Gold);
    }

    public static void __DebugCreatePlatinumPlayer(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(6), ItemRank.Platinum);
    }

    public static void __DebugCreateAllStarPlayer(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(6), ItemRank.AllStar);
    }

    public static void __DebugCreateSuperstarPlayer(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(6), ItemRank.Superstar);
    }

    public static void __DebugCreateChampionPlayer(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayerHelper(apiParams, gameState, (PlayerRole)apiParams.r.Next(6), ItemRank.Champion);
    }

    public struct __DebugDebugCreatePlayersParams : IParams {
      public List<string> _templateIDs;
    }

    /// <summary>
    /// Creates one inventory card per template id in list order and returns them.
    /// </summary>
    public static List<PlayerData> __DebugCreatePlayersList(ApiParams apiParams, GameStateData gameState, __DebugDebugCreatePlayersParams p) {
      List<PlayerData> players = new List<PlayerData>(p._templateIDs.Count);
      p._templateIDs.ForEach(templateID => {
        players.Add(PlayerInfo.CreatePlayerFromDBForInventory(apiParams, gameState, templateID));
      });
      return players;
    }

    public static void __DebugCreatePlayers(ApiParams apiParams, GameStateData gameState, __DebugDebugCreatePlayersParams p) {
      __DebugCreatePlayersList(apiParams, gameState, p);
    }

    public class __DebugQuickPlayCupMatchParams : IParams {
      public MatchResult result;
      public string cupKey;
    }

    public class __DebugTournamentMatchParams : IParams {
      public MatchResult result;
      public string tournamentId;
      public bool useOverChargeEnergyCost;
    }

    public class __DebugPlayMatchWithResultParams : IParams {
      public string difficulty;
      public GameType gameType;
      public MatchResult desiredResult;
      public string tournamentId;
      public string cupModeId;
      public bool useOverChargeEnergyCost;
    }

    public class __DebugPlayMatchWithResultResult {
      public WriteMatchResultsOutParams writeMatchResults;
      public MatchInputData matchInput;
    }

    /// <summary>
    /// Plays a scripted cup-mode match at "Beginner" difficulty with no overcharge. The cost and
    /// timing checks in CreateMatchInput still apply.
    /// </summary>
    public static void __DebugQuickPlayCupMatch(ApiParams apiParams, GameStateData gameState, __DebugQuickPlayCupMatchParams p) {
      __DebugPlayMatchWithResultParams matchParams = new __DebugPlayMatchWithResultParams();
      matchParams.gameType = GameType.CUP_MODE;
      matchParams.difficulty = "Beginner";
      matchParams.desiredResult = p.result;
      matchParams.useOverChargeEnergyCost = false;
      __DebugPlayMatchWithResult(apiParams, gameState, matchParams);
    }

    public static void __DebugQuickDailyTrophyMatch(ApiParams apiParams, GameStateData gameState, __DebugQuickPlayCupMatchParams p) {
      __DebugPlayMatchWithResultParams matchParams = new __DebugPlayMatchWithResultParams();
      matchParams.gameType = GameType.DAILY_TROPHY;
      matchParams.difficulty = "Beginner";
      matchParams.desiredResult = p.result;
      matchParams.useOverChargeEnergyCost = false;
      __DebugPlayMatchWithResult(apiParams, gameState, matchParams);
    }

    public static void __DebugTournamentMatch(ApiParams apiParams, GameStateData gameState, __DebugTournamentMatchParams tournamentMatchParams) {
      __DebugPlayMatchWithResultParams matchParams = new __DebugPlayMatchWithResultParams();
      matchParams.gameType = GameType.TOURNAMENT;
      matchParams.difficulty = "Beginner";
      matchParams.desiredResult = tournamentMatchParams.result;
      matchParams.useOverChargeEnergyCost = tournamentMatchParams.useOverChargeEnergyCost;
      __DebugPlayMatchWithResult(apiParams, gameState, matchParams);
    }

    public static void __DebugCreateBronzeTournamentLeaderboardReward(ApiParams apiParams, GameStateData gameState) {
      // These helpers create event cards from the "Event1Boosted" pool at a fixed rank, and differ
      // only in the creation type recorded on the card.
      __DebugCreatePlayersWithCreationTypeHelper(apiParams, gameState, "Event1Boosted", ItemRank.Bronze, PlayerCreationType.TournamentLeaderboardReward);
    }

    public static void __DebugCreateBronzeTournamentMilestoneReward(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayersWithCreationTypeHelper(apiParams, gameState, "Event1Boosted", ItemRank.Bronze, PlayerCreationType.TournamentMilestoneReward);
    }

    public static void __DebugCreateBronzeTournamentPurchaseReward(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayersWithCreationTypeHelper(apiParams, gameState, "Event1Boosted", ItemRank.Bronze, PlayerCreationType.TournamentPurchase);
    }

    public static void __DebugCreateSilverTournamentLeaderboardReward(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayersWithCreationTypeHelper(apiParams, gameState, "Event1Boosted", ItemRank.Silver, PlayerCreationType.TournamentLeaderboardReward);
    }

    public static void __DebugCreateSilverTournamentMilestoneReward(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayersWithCreationTypeHelper(apiParams, gameState, "Event1Boosted", ItemRank.Silver, PlayerCreationType.TournamentMilestoneReward);
    }

    public static void __DebugCreateSilverTournamentPurchaseReward(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayersWithCreationTypeHelper(apiParams, gameState, "Event1Boosted", ItemRank.Silver, PlayerCreationType.TournamentPurchase);
    }

    public static void __DebugCreateGoldTournamentLeaderboardReward(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayersWithCreationTypeHelper(apiParams, gameState, "Event1Boosted", ItemRank.Gold, PlayerCreationType.TournamentLeaderboardReward);
    }

    public static void __DebugCreateGoldTournamentMilestoneReward(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayersWithCreationTypeHelper(apiParams, gameState, "Event1Boosted", ItemRank.Gold, PlayerCreationType.TournamentMilestoneReward);
    }

    public static void __DebugCreateGoldTournamentPurchaseReward(ApiParams apiParams, GameStateData gameState) {
      __DebugCreatePlayersWithCreationTypeHelper(apiParams, gameState, "Event1Boosted", ItemRank.Gold, PlayerCreationType.TournamentPurchase);
    }

    public static void __DebugCreatePlayersWithCreationTypeHelper(ApiParams apiParams, GameStateData gameState, string poolId, ItemRank rank, PlayerCreationType creationType) {
      try {
        PlayerInfo.CreatePlayerFromDBForInventory(apiParams, gameState, poolId, rank, creationType);
      }
      catch (Exception ex) {
        Console.WriteLine(ex.ToString());
        throw ex;
      }
    }

    public struct __DebugCreateTournamentLeaderboardPlayerParams : IParams {
      public string TemptelateId;
      public string PoolId;
      public PlayerCreationType CreationType;
    }

    public static void __DebugCreateTournamentLeaderboardPlayer(ApiParams apiParams, GameStateData gameState, __DebugCreateTournamentLeaderboardPlayerParams p) {
      try {
        PlayerInfo.GetPlayerFromDBFromPoolForInventory(apiParams, gameState, p.TemptelateId, p.PoolId, p.CreationType);
      }
      catch (Exception ex) {
        Console.WriteLine(ex.ToString());
        throw ex;
      }
    }

    /// <summary>
    /// Builds a player straight from the player database with a given slot and id. Nothing is added
    /// to any game state.
    /// </summary>
    public static PlayerData __DebugCreatePlayerWithTeamSlot(PlayerDBData playerdb, string templateId, TeamSlotType teamSlot, string id = "DUMMY") {
      PlayerData player = PlayerInfo.CreatePlayerFromDB(playerdb, templateId);
      player.teamSlot = teamSlot;
      player._id = id;
      return player;
    }

    /// <summary>
    /// Removes every player not in the lineup. The ids are gathered first so the players dictionary
    /// is not changed while it is being enumerated.
    /// </summary>
    public static void __DebugClearUnusedCards(ApiParams apiParams, GameStateData gameState) {
      gameState.GetDocument<UserData>(apiParams);
      List<string> lineupPlayers = gameState.GetDocument<TeamData>(null).lineup.players;
      List<PlayerData> unusedPlayers = new List<PlayerData>();
      foreach (PlayerData player in gameState.players.Values) {
        if (!lineupPlayers.Contains(player._id)) {
          unusedPlayers.Add(player);
        }
      }
      for (int i = 0, ie = unusedPlayers.Count; i < ie; ++i) {
        gameState.RemoveTransformPlayer(apiParams, unusedPlayers[i]._id, gameState.GetDocument<TeamData>(apiParams));
      }
    }

    /// <summary>
    /// Sets both game and event energy to zero, stamped with the current time.
    /// </summary>
    public static void __DebugClearEnergy(ApiParams apiParams, GameStateData gameState) {
      UserData userData = gameState.GetDocument<UserData>(apiParams);
      foreach (EnergyType energyType in new EnergyType[] { EnergyType.GameEnergy, EnergyType.EventEnergy }) {
        userData.GetEnergyByType(energyType).SetEnergyLevel(gameState._id, apiParams, 0, (long)apiParams.time);
      }
    }

    /// <summary>
    /// Clears the completed list, so one-time offers can be activated again.
    /// </summary>
    public static void __DebugUnClaimOneTimeOffers(ApiParams apiParams, GameStateData gameState) {
      StoreOfferState doc = gameState.GetDocument<StoreOfferState>(apiParams);
      doc.completedOffers = new List<string>();
    }

    /// <summary>
    /// For each active repeating offer, moves lastTimeClaimed back by one Frequency from now, so a
    /// full Frequency appears to have passed since the last claim.
    /// </summary>
    public static void __DebugResetRepeatingOffers(ApiParams apiParams, GameStateData gameState) {
      StoreOfferState doc = gameState.GetDocument<StoreOfferState>(apiParams);
      foreach (var offerPair in doc.activeOffers) {
        StoreOfferTuningData.OfferData offerData = apiParams.tuning.storeoffers.OffersList[offerPair.Key];
        if (offerData.Repeat) {
          StoreOfferState.OfferState offerState = offerPair.Value;
          DateTime now = apiParams.time.DateTime;
          offerState.lastTimeClaimed = new SportsTimeTicks(now.AddTicks(-offerData.Frequency.Ticks));
        }
      }
    }

    public static void __DebugStepForwardDailyRewardDay(ApiParams apiParams, GameStateData gameState, StepForwardDailyRewardDayParams p) {
      DailyRewardState dailyReward = gameState.GetDocument<DailyRewardState>(apiParams);
      // Decrementing ActualStartDay shifts the card's day count by one.
      dailyReward.ActualStartDay--;
    }

    public struct __DebugCurrencyParams : IParams {
      public int StandardAmt;
      public int PremiumAmt;
    }

    /// <summary>
    /// Adds both currency amounts in one AddToBalance call with no analytics source.
    /// </summary>
    public static void __DebugAddToCurrency(ApiParams apiParams, GameStateData gameState, __DebugCurrencyParams p) {
      try {
        UserData userData = gameState.GetDocument<UserData>(apiParams);
        CurrencyDict amount = new CurrencyDict();
        amount.Add(CurrencyType.Standard, p.StandardAmt);
        amount.Add(CurrencyType.Premium, p.PremiumAmt);
        userData.currency.AddToBalance(gameState, apiParams, amount, analytics: null);
      }
      catch (Exception ex) {
        Console.WriteLine(ex.ToString());
        throw ex;
      }
    }

    public struct __DebugEnergyParams : IParams {
      public int GameEnergy;
      public int EventEnergy;
    }

    public static void __DebugAddToEnergy(ApiParams apiParams, GameStateData gameState, __DebugEnergyParams p) {
      try {
        UserData userData = gameState.GetDocument<UserData>(apiParams);
        userData.GetEnergyByType(EnergyType.GameEnergy).IncrementEnergyLevel(gameState._id, apiParams, p.GameEnergy, (long)apiParams.time);
        userData.GetEnergyByType(EnergyType.EventEnergy).IncrementEnergyLevel(gameState._id, apiParams, p.EventEnergy, (long)apiParams.time);
      }
      catch (Exception ex) {
        Console.WriteLine(ex.ToString());
        throw ex;
      }
    }

    public struct __DebugCupParams : IParams {
      public string cupGroupName;
      public string cupName;
    }

    /// <summary>
    /// Rebuilds WonCups to hold every cup key in every group that resolves to cup data, and creates
    /// the document if missing.
    /// </summary>
    public static void __DebugUnlockAllCups(ApiParams apiParams, GameStateData gameState) {
      CupModeState state = gameState.GetDocument<CupModeState>(apiParams);
      CupModeTuningData tunables = apiParams.tuning.cupmode.Tunables;
      if (state == null) {
        state = new CupModeState(apiParams);
        gameState.SetDocument<CupModeState>(apiParams, state);
      }
      state.WonCups.Clear();
      foreach (string groupKey in tunables.Groups.Keys) {
        CupModeTuningData.GroupData group = tunables.Groups[groupKey];
        if (group.CupKeys != null) {
          for (int i = 0; i < group.CupKeys.Length; i++) {
            string cupKey = group.CupKeys[i];
            CupModeTuningData.CupData cup = tunables.Cups[cupKey];
            if (cup != null) {
              state.WonCups.Add(cupKey);
            }
          }
        }
      }
    }

    /// <summary>
    /// Like __DebugUnlockAllCups, but only the named group's cups are added, and cups won in other
    /// groups are cleared.
    /// </summary>
    public static void __DebugUnlockAllCupsInGroup(ApiParams apiParams, GameStateData gameState, __DebugCupParams cupParams) {
      CupModeState state = gameState.GetDocument<CupModeState>(apiParams);
      CupModeTuningData tunables = apiParams.tuning.cupmode.Tunables;
      if (state == null) {
        state = new CupModeState(apiParams);
        gameState.SetDocument<CupModeState>(apiParams, state);
      }
      state.WonCups.Clear();
      foreach (string groupKey in tunables.Groups.Keys) {
        if (groupKey == cupParams.cupGroupName) {
          CupModeTuningData.GroupData group = tunables.Groups[groupKey];
          if (group.CupKeys != null) {
            for (int i = 0; i < group.CupKeys.Length; i++) {
              string cupKey = group.CupKeys[i];
              CupModeTuningData.CupData cup = tunables.Cups[cupKey];
              if (cup != null) {
                state.WonCups.Add(cupKey);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Marks every cup except the last key of each group as won. The loop stops at Length - 1, so a
    /// group with a single cup adds nothing.
    /// </summary>
    public static void __DebugUnlockAllButLastCups(ApiParams apiParams, GameStateData gameState) {
      CupModeState state = gameState.GetDocument<CupModeState>(apiParams);
      CupModeTuningData tunables = apiParams.tuning.cupmode.Tunables;
      if (state == null) {
        state = new CupModeState(apiParams);
        gameState.SetDocument<CupModeState>(apiParams, state);
      }
      state.WonCups.Clear();
      foreach (string groupKey in tunables.Groups.Keys) {
        CupModeTuningData.GroupData group = tunables.Groups[groupKey];
        if (group.CupKeys != null) {
          for (int i = 0; i < group.CupKeys.Length - 1; i++) {
            string cupKey = group.CupKeys[i];
            CupModeTuningData.CupData cup = tunables.Cups[cupKey];
            if (cup != null) {
              state.WonCups.Add(cupKey);
            }
          }
        }
      }
    }

    public struct __DebugCountryParams : IParams {
      public Country country;
      public ItemRank rank;
    }

    public struct __DebugCountryReturn : IParams {
      public PlayerData player;
    }

    /// <summary>
    /// Creates a country card at the requested rank and puts it straight into the lineup.
    /// </summary>
    public static __DebugCountryReturn __DebugCreateCountryCard(ApiParams apiParams, GameStateData gameState, __DebugCountryParams p) {
      PlayerData player = PlayerInfo.CreatePlayerFromDB(apiParams, gameState, p.country, p.rank);
      gameState.AddTransformPlayerDataToLineup(apiParams, player);
      return new __DebugCountryReturn() { player = player };
    }

    /// <summary>
    /// Plays a full match with a chosen outcome. It builds an opponent team in a throwaway game
    /// state, starts the match through CreateMatchInput, assigns lineup players to each moment,
    /// scripts every moment's success, and writes results through WriteMatchResults.
    /// </summary>
    public static __DebugPlayMatchWithResultResult __DebugPlayMatchWithResult(ApiParams apiParams, GameStateData gs, __DebugPlayMatchWithResultParams p) {
      __DebugPlayMatchWithResultResult result = new __DebugPlayMatchWithResultResult();
      dortelor.tech.cyteZo opponentRandom = new dortelor.tech.cyteZo();
      ITuningData tuning = apiParams.tuning;
      GameStateProxy userState = new GameStateProxy(gs, apiParams);

      // Build an opponent team in a throwaway game state
      ApiParams opponentApiParams = new ApiParams();
      // With consumeIds false, building the opponent does not use up ids from the real state.
      opponentApiParams.consumeIds = false;
      opponentApiParams.r = opponentRandom;
      opponentApiParams.tuning = apiParams.tuning;
      GameStateData opponentGameState = GameStateData.CreateEmpty();
      TeamData opponentTeam = TeamInfo.CreateOpponentTeam(opponentApiParams, opponentGameState, userState, tuning.opponentdifficulty.Tunables.Difficulty.get(p.difficulty));
      GameStateProxy opponentState = new GameStateProxy(opponentGameState, opponentApiParams);
      opponentTeam.ValidateTeam(opponentGameState, true);
      Util.Debug.Log("Team Rating {0} {1}", p.difficulty.ToString(), (int)opponentTeam.CalculateTeamRating(opponentGameState));

      CreateMatchInputParams matchInputParams = new CreateMatchInputParams();
      matchInputParams.gameType = p.gameType;
      matchInputParams.matchID = "foobar";
      matchInputParams.difficulty = p.difficulty;
      matchInputParams.tournamentId = p.tournamentId;
      matchInputParams.cupModeId = p.cupModeId;
      matchInputParams.useOverChargeEnergyCost = p.useOverChargeEnergyCost;
      CreateMatchInput(apiParams, gs, matchInputParams);
      result.matchInput = gs.GetDocument<MatchInputData>(apiParams);

      // Every Moment value except Count and Invalid is played once, in enum order.
      MatchFlowData.Moment[] moments = Enum.GetValues(typeof(MatchFlowData.Moment))
        .Cast<MatchFlowData.Moment>()
        .Where(moment => moment != MatchFlowData.Moment.Count && moment != MatchFlowData.Moment.Invalid)
        .ToArray();

      MatchInputUpdateParams updateParams = new MatchInputUpdateParams();
      for (int i = 0; i < moments.Length; i++) {
        // The i-th moment uses the i-th lineup player from each team, so both lineups need at
        // least as many players as there are moments.
        PlayerData userPlayer = userState.players[userState.userTeam.lineup.players[i]];
        PlayerData opponentPlayer = opponentState.players[opponentState.userTeam.lineup.players[i]];
        updateParams.AddMomentData(moments[i], userPlayer, opponentPlayer);
      }
      UpdateMatchInputData(apiParams, gs, updateParams);

      // A win makes every moment succeed and a loss makes every moment fail. A draw makes only
      // non-offensive moments succeed.
      bool momentSucceeded = p.desiredResult == MatchResult.Win;
      foreach (MatchInputData.MomentInputData momentInput in updateParams.MomentData) {
        // Fetched inside the loop because UpdateMatchInputData replaced the result document just
        // before.
        MatchResultData matchResultData = gs.GetDocument<MatchResultData>(apiParams);
        if (p.desiredResult == MatchResult.Draw) {
          momentSucceeded = !MatchFlowData.GetIsOffensiveMoment(momentInput.Moment);
        }
        matchResultData.MomentState.Add(momentSucceeded);
      }

      WriteMatchResultsParams writeParams = new WriteMatchResultsParams();
      writeParams.opponentRecord = opponentState.userTeam.@record;
      result.writeMatchResults = WriteMatchResults(apiParams, gs, writeParams);
      return result;
    }

    #endregion


    public class __DebugUnlockAchievementParams : IParams {
      public string id;
    }

    /// <summary>
    /// Unlocks a tuned achievement by id, and an unknown id throws.
    /// </summary>
    public static void __DebugUnlockAchievement(ApiParams apiParams, GameStateData gs, __DebugUnlockAchievementParams p) {
      AchievementTuningData tunedAchievements = apiParams.tuning.achievements;
      AchievementState achState = gs.GetDocument<AchievementState>(apiParams);
      AchievementReward data = tunedAchievements.Achievements.get(p.id);
      if (data != null) {
        achState.AttemptUnlockAchievement(p.id, data);
      }
      else {
        throw new InvalidTransformationException("__DebugUnlockAchievement:unknown id: " + p.id);
      }
    }

    public class __DebugAddTournamentPointsParams : IParams {
      public string tournamentId;
      public int points;
    }

    /// <summary>
    /// Adds points to an entered tournament, records them as EventPoint stats, and updates its
    /// progression achievements. An unknown id does nothing.
    /// </summary>
    public static void __DebugAddTournamentPoints(ApiParams apiParams, GameStateData gs, __DebugAddTournamentPointsParams p) {
      var tournamentStates = gs.GetDocument<TournamentStates>(apiParams);
      if (tournamentStates.ContainsKey(p.tournamentId)) {
        TournamentState tournamentState = tournamentStates[p.tournamentId];
        tournamentState.Points = tournamentState.Points + p.points;
        tournamentState.StatTracker.IncrementStat(p.points, AchievementStat.Complete, new string[] { "EventPoint" });
        if (tournamentState.TournamentSnapshotData.ProgressionRewards != null) {
          tournamentState.AchievementState.UpdateAchievements(tournamentState.StatTracker, tournamentState.TournamentSnapshotData.ProgressionRewards);
        }
      }
    }

    public class __DebugAddBoostCardParams : IParams {
      public string Id;
    }

    public static void __DebugAddBoostCard(ApiParams apiParams , GameStateData gameState , __DebugAddBoostCardParams p) {
      BoostInfo.CreateBoostFromDBForInventory(apiParams, gameState, p.Id);
    }

    public class FuseParams : IParams {
      public string basePlayerID;
      public List<string> fodderPlayerIDs = new List<string>();
      public List<string> fodderBoostIDs = new List<string>();
    }

    private class FusionAnalyticsEventData {
      public FusionAnalyticsEventData() { }
    }

    /// <summary>
    /// Fuses fodder players and boosts into a base player. It checks that the ids exist and the
    /// base is not also fodder, pays the Standard currency cost, runs Fusion, and returns the
    /// combined result. Missing ids throw, while a shortage of funds returns success false.
    /// </summary>
    public static PlayerProgressionResults Fuse(ApiParams apiParams, GameStateData gameState, FuseParams inParams) {
      // Sends a failure analytics event when cond is true and throws only if throwException is
      // set. The funds check uses it without throwing.
      Action<bool, string, bool> BailOnFail = (bool cond, string FailureType, bool throwException) => {
        if (cond) {
          string eventName = "economy.sink.Fuse";
          Analytics.AddEventDataString("Result", "fail");
          Analytics.AddEventDataString("FailureType", FailureType);
          Analytics.SendEventWithDefaults(eventName);
          if (throwException) {
            throw new InvalidTransformationException("Fuse failed " + FailureType);
          }
        }
      };

      var basePlayer = gameState.GetTransformPlayerData(apiParams, inParams.basePlayerID);
      BailOnFail(basePlayer == null, "baseplayerID not found in gameState", true);
      // The base player cannot also be fodder, since fusion consumes fodder.
      BailOnFail(inParams.fodderPlayerIDs.Contains(inParams.basePlayerID), "basePlayer contained within fodder list!", true);

      List<InventoryItemData> fodderItems = new List<InventoryItemData>();

      var playerDict = gameState.players;
      for (int i = 0, ie = inParams.fodderPlayerIDs.Count; i < ie; ++i) {
        // A missing id throws before indexing. A present but null entry is skipped.
        BailOnFail(!playerDict.ContainsKey(inParams.fodderPlayerIDs[i]), "Fodder players not found in gamestate", true);
        var player = playerDict[inParams.fodderPlayerIDs[i]];
        if (player != null) {
          fodderItems.Add(player);
        }
      }

      var boostDict = gameState.boosts;
      for (int i = 0, ie = inParams.fodderBoostIDs.Count; i < ie; ++i) {
        BailOnFail(!boostDict.ContainsKey(inParams.fodderBoostIDs[i]), "Fodder boosts not found in gamestate", true);
        var boost = boostDict[inParams.fodderBoostIDs[i]];
        if (boost != null) {
          fodderItems.Add(boost);
        }
      }

      // The cost depends only on the fodder items, not on the base player.
      CurrencyDict cost = Fusion.GetCostOfFusion(apiParams.tuning, fodderItems);

      Util.Debug.Log("Cost of Fusion is: {0} Standard" , cost[CurrencyType.Standard]);

      var userData = gameState.GetDocument<UserData>(apiParams);
      var currencyData = userData.currency;
      if (currencyData.balance.SufficientFunds(cost)) {
        Util.Debug.Log("We have sufficient funds for fusion, subtracting {0} Standard" , cost[CurrencyType.Standard]);

        currencyData.SubtractFromBalance(gameState, apiParams, cost, analytics: CurrencyData.AnalyticsEventSink("Fuse", () => {     
          List<Analytics_CardData> cards = new List<Analytics_CardData>(); 
          foreach (var playerId in inParams.fodderPlayerIDs) {
            PlayerData player = gameState.GetTransformPlayerData(apiParams, playerId);
            cards.Add(new Analytics_CardData(player));
          }

          foreach (var boostId in inParams.fodderBoostIDs) {
            BoostData boost = gameState.GetTransformBoostData(apiParams, boostId);
            cards.Add(new Analytics_CardData(boost));
          }

          Analytics_EventInfo eventData = new Analytics_EventInfo();
          eventData.stringDataParams.Add("Result", "success");
          eventData.stringDataParams.Add("FailureType", "none");
          string fodderAsJson = Newtonsoft.Json.JsonConvert.SerializeObject(cards);
          eventData.stringDataParams.Add("FodderCards", fodderAsJson);
          Analytics_CardData target = new Analytics_CardData(basePlayer);
          string targetAsJson = Newtonsoft.Json.JsonConvert.SerializeObject(target);
          eventData.stringDataParams.Add("TargetCard", targetAsJson);
          return eventData;  
        }));
      }
      else {
        BailOnFail(true, "Insufficient funds", false);
        return new PlayerProgressionResults() { success = false };
      }

      Debug.Log("Fusing...");

      // Fusion runs only after payment. The single result is passed through CombineFusionResults
      // to build the returned summary.
      PlayerProgressionResults flavorResults = Fusion.FuseItems( apiParams , gameState , basePlayer , inParams.fodderPlayerIDs , inParams.fodderBoostIDs );

      PlayerProgressionResults results = Fusion.CombineFusionResults( new List<PlayerProgressionResults>() { flavorResults } );

      if (results.success) {
        Debug.Log("Fusion was successful");
        Debug.Log(basePlayer.firstName + " " + basePlayer.lastName + " received " + flavorResults.xpDelta + "xp");
        Debug.Log(basePlayer.firstName + " " + basePlayer.lastName + " requires " +
            basePlayer.GetRequiredXpForNextLevel(apiParams.tuning.playerlevels)
            + "xp to level up at level" + basePlayer.GetLevel(apiParams.tuning.playerlevels));
      }

      return results;
    }

    public struct SwapRequest : IParams {
      public string playerA_Id;
      public string playerB_Id;

      public SwapRequest(string PlayerA_Id, string playerB_Id) {
        playerA_Id = PlayerA_Id;
        this.playerB_Id = playerB_Id;
      }

      public SwapRequest(PlayerData playerA, PlayerData playerB) {
        playerA_Id = playerA._id;
        playerB_Id = playerB._id;
      }
    }

    /// <summary>
    /// Swaps two players' positions in the team's player lists and exchanges their team slots. It
    /// throws when CanSwapPlayers, called with B first and A second, refuses.
    /// </summary>
    public static void SwapPlayers(ApiParams apiParams, GameStateData state, SwapRequest request) {
      TeamData teamData = state.GetDocument<TeamData>(apiParams);
      IList<string> listA = teamData.GetPlayerList(request.playerA_Id);
      IList<string> listB = teamData.GetPlayerList(request.playerB_Id);
      PlayerData playerA = state.GetTransformPlayerData(apiParams, request.playerA_Id);
      PlayerData playerB = state.GetTransformPlayerData(apiParams, request.playerB_Id);
      if (TeamInfo.CanSwapPlayers(teamData, playerB, playerA)) {
        Util.Debug.Log("Swapped {0} {1} {2} for {3} {4} {5}", playerA.lastName, playerA.teamSlot, playerA.role, playerB.lastName, playerB.teamSlot, playerB.role);
        // indexB is read before listA is written. If both players share a list such as [a, b],
        // indexB is 1, the writes give [b, b] and then [b, a]. Reading it afterwards would find b
        // at index 0.
        int indexB = listB.IndexOf(playerB._id);
        listA[listA.IndexOf(playerA._id)] = playerB._id;
        listB[indexB] = playerA._id;
        TeamSlotType slotB = playerB.teamSlot;
        playerB.teamSlot = playerA.teamSlot;
        playerA.teamSlot = slotB;
      }
      else {
        throw new InvalidTransformationException("SwapPlayers: invalid role " + playerB.role + " for " + playerA.role);
      }
    }

    /// <summary>
    /// Holds the first differing key and the client and server values as text.
    /// </summary>
    public class CompareError {
      public static String Key = "CompareError";

      public string BadKey;
      public string client;
      public string server;
    }

    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptOut)]
    public class CompareResult {
      public static String Key = "CompareResult";

      public enum Result { Equal, Error }
      [Newtonsoft.Json.JsonIgnore]
      private CompareError error;
      public Result result;
      public string PrivateTeamCode;


      public string failDescription;

      [Newtonsoft.Json.JsonIgnore]
      public Stack<String> comparePath = new Stack<String>();

      /// <summary>
      /// A Stack enumerates newest first, so Reverse restores push order. Pushing "a" and "b" with
      /// key "c" gives "a.b.c".
      /// </summary>
      private String MakeFullPath(string key) {
        List<string> stack = comparePath.Reverse().ToList();
        stack.Add(key);
        string path = string.Join(".", stack.ToArray());
        return path;
      }

      /// <summary>
      /// Records the mismatch, appends the path to failDescription and sets result to Error. A
      /// later error replaces the stored error but adds to the description.
      /// </summary>
      private void LogError(String key, Newtonsoft.Json.Linq.JToken clientToken, Newtonsoft.Json.Linq.JToken serverToken) {
        error = new CompareError();
        error.BadKey = key;
        error.client = clientToken == null ? "null" : clientToken.ToString();
        error.server = serverToken == null ? "null" : serverToken.ToString();

        string message = String.Format("Compare Failure: {0}", MakeFullPath(key));
        failDescription += message + "\n";
        Console.WriteLine(message);
        result = Result.Error;
      }
      public void LogValueError(String key, Newtonsoft.Json.Linq.JToken clientToken, Newtonsoft.Json.Linq.JToken serverToken) {

        string path = MakeFullPath(key);
        LogError(key, clientToken, serverToken);

        string message = String.Format("\tKey Mismatch:\n\tclient: {0}={1}\n\tserver: {2}={3}", path, clientToken == null ? "null" : clientToken.ToString(), path, serverToken == null ? "null" : serverToken.ToString());
        failDescription += message + "\n";
        Console.WriteLine(message);
      }

      public void LogArrayLengthError(String key, Newtonsoft.Json.Linq.JArray clientToken, Newtonsoft.Json.Linq.JArray serverToken) {
        string path = MakeFullPath(key);
        LogError(key, clientToken, serverToken);

        string message = String.Format("\tKey Mismatch (Key={0}):\n\tclient: Array Length={1}\n\tserver: Array Length={2}", path, clientToken.Count, serverToken.Count);
        failDescription += message + "\n";
        Console.WriteLine(message);
      }

      public void LogTokenTypeError(String key, Newtonsoft.Json.Linq.JToken clientToken, Newtonsoft.Json.Linq.JToken serverToken) {
        string path = MakeFullPath(key);
        LogError(key, clientToken, serverToken);

        string message = String.Format("\tKey Mismatch (Key={0}):\n\tclient: Type={1}\n\tserver: Type=\n{2}", path, clientToken.Type.ToString(), serverToken.Type.ToString());
        failDescription += message + "\n";
        Console.WriteLine(message);
      }


      /// <summary>
      /// The missing server side is recorded as the JSON string "null", and the message shows only
      /// the key, not the full path.
      /// </summary>
      public void LogMissingKeyError(String key, Newtonsoft.Json.Linq.JToken clientToken) {
        LogError(key, clientToken, new Newtonsoft.Json.Linq.JValue("null"));

        string message = String.Format("\tMissing Key: {0}", key.ToString());
        failDescription += message + "\n";

        Console.WriteLine(message);
      }

      /// <summary>
      /// Reports a transform sequence mismatch without using the key path.
      /// </summary>
      internal void LogSequenceError(int client, int server) {
        error = new CompareError();
        error.BadKey = "sequence";
        error.client = client.ToString();
        error.server = server.ToString();

        string message = String.Format("\tSequence Error: client Transform[0].Sequence={0}.  Server expected: sequence={1}", error.client, error.server);
        failDescription += message + "\n";
        Console.WriteLine(message);
        result = Result.Error;
      }


    }

    public struct UpdateTeamNameParams : IParams {
      public String name;

      public UpdateTeamNameParams(String ourName) {
        name = ourName;
      }
    };

    /// <summary>
    /// Sets the team name and sends a customize analytics event with the new name.
    /// </summary>
    public static void UpdateTeamName(ApiParams apiParams, GameStateData gameState, UpdateTeamNameParams inParams) {
      TeamData teamData = gameState.GetDocument<TeamData>(apiParams);
      teamData.name = inParams.name;
      String eventName = "UI.customize.namechanged";
      Analytics.AddEventDataString("NewTeamName", inParams.name);
      Analytics.SendEventWithDefaults(eventName);
    }

    public struct UpdateTeamTextureParams : IParams {
      public String textureId;

      public UpdateTeamTextureParams(String id) {
        textureId = id;
      }
    };

    public static void UpdateTeamTexture(ApiParams apiParams, GameStateData gameState, UpdateTeamTextureParams inParams) {
      TeamData teamData = gameState.GetDocument<TeamData>(apiParams);
      teamData.textureId = inParams.textureId;
      String eventName = "UI.customize.texturechanged";
      Analytics.AddEventDataString("NewTextureId", inParams.textureId);
      Analytics.SendEventWithDefaults(eventName);
    }

    public struct UpdateTeamPaletteParams : IParams {
      public String paletteId;

      public UpdateTeamPaletteParams(String id) {
        paletteId = id;
      }
    };

    public static void UpdateTeamPalette(ApiParams apiParams, GameStateData gameState, UpdateTeamPaletteParams inParams) {
      TeamData teamData = gameState.GetDocument<TeamData>(apiParams);
      teamData.paletteId = inParams.paletteId;
      String eventName = "UI.customize.palettechanged";
      Analytics.AddEventDataString("NewPaletteId", inParams.paletteId);
      Analytics.SendEventWithDefaults(eventName);
    }


    public class PurchaseEnergyStoreItemParams : IParams {
      public string storeItemId;
    }

    public class PurchaseEnergyStoreItemResult : IParams {
      public GeneralReward reward;
    }

    #region CreateNewTeam
    public struct CreateNewTeamParams : IParams {
      public String privateCode;
    };

    /// <summary>
    /// Creates the starting team from the starter pack's player distribution and overrides, with
    /// starting currency and the given private code.
    /// </summary>
    public static void CreateNewTeam(ApiParams apiParams, GameStateData gs, CreateNewTeamParams inParams) {
      var tuning = apiParams.tuning;

      TeamInfo.CreateNewTeamParams p = new TeamInfo.CreateNewTeamParams();
      p.players = new GrabBagItemPool<PlayerType>(tuning.cardpacks.StarterPack.Dists.Players);
      p.overrides = tuning.cardpacks.StarterPack.Dists.PlayerOverrides;
      CreateOverridesFromTeamTemplate(apiParams, tuning, ref p.overrides);
      p.doGiveCurrency = true;
      p.privateCode = inParams.privateCode;
      TeamInfo.CreateNewTeam(apiParams, gs, p);
    }

    /// <summary>
    /// When the starter pack defines fixed player lists, one list is chosen with
    /// apiParams.r.Choice, and overrides is replaced with one override per player by role. Without
    /// defined lists, the tuning overrides are kept.
    /// </summary>
    private static void CreateOverridesFromTeamTemplate(ApiParams apiParams, ITuningData tuning, ref TeamSlotTypesDict<RandomTeamOverride> overrides) {
      if( tuning.cardpacks.StarterPack.Dists.DefinedPlayers != null && tuning.cardpacks.StarterPack.Dists.DefinedPlayers.Count > 0 ) {
        overrides = new TeamSlotTypesDict<RandomTeamOverride>();
        StarterPack.PlayerIdsList randPlayers = apiParams.r.Choice<StarterPack.PlayerIdsList>(tuning.cardpacks.StarterPack.Dists.DefinedPlayers);
        for (int i = 0; i < randPlayers.PlayerIds.Count; i++) {
          // Create the player and add the override.
          PlayerData player = tuning.playerdb.CreatePlayerInstance(randPlayers.PlayerIds[i]);
          RandomTeamOverride ov = new RandomTeamOverride() { templateId = randPlayers.PlayerIds[i] };
          switch (player.role) {
            case PlayerRole.DB:
              overrides.Add(TeamSlotType.DB, ov);
              break;
            case PlayerRole.KCK:
              overrides.Add(TeamSlotType.KCK, ov);
              break;
            case PlayerRole.LB:
              // The first LB fills LB1 and the next one fills LB2.
              overrides.Add(
                overrides.ContainsKey(TeamSlotType.LB1) ? TeamSlotType.LB2 : TeamSlotType.LB1,
                ov);
              break;
            case PlayerRole.QB:
              overrides.Add(TeamSlotType.QB, ov);
              break;
            case PlayerRole.RB:
              overrides.Add(TeamSlotType.RB, ov);
              break;
            case PlayerRole.WR:
              overrides.Add(TeamSlotType.WR, ov);
              break;
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// Draws a player from the pool, gives it a new document id and adds it to the inventory. A
    /// null pool returns an empty result.
    /// </summary>
    private static GetSingleRewardOutParams GiveSinglePLayerCardFromPool(ApiParams apiParams, GameStateData gameState, RewardPool activeRewardPool) {
      GetSingleRewardOutParams result = new GetSingleRewardOutParams();
      if (activeRewardPool != null) {
        result.playerCard = RewardGenerator.AwardPlayerCardFromPool(apiParams.r, activeRewardPool, apiParams.tuning.playerdb);
        result.playerCard._id = apiParams.CreateDocId<PlayerData>(result.playerCard);
        gameState.AddTransformPlayerDataToInventory(apiParams, result.playerCard);
      }
      return result;
    }
    /// <summary>
    /// The pool pick gives a boost template, and a fresh inventory boost is created from that
    /// template id.
    /// </summary>
    private static GetSingleRewardOutParams GiveSingleBoostCardFromPool(ApiParams apiParams, GameStateData gameState, RewardPool activeRewardPool) {
      GetSingleRewardOutParams result = new GetSingleRewardOutParams();
      if (activeRewardPool != null) {
        result.BoostCard = RewardGenerator.AwardBoostCardFromPool(apiParams , apiParams.r, activeRewardPool, apiParams.tuning.boostdb);
        BoostInfo.CreateBoostFromDBForInventory(apiParams, gameState, result.BoostCard.TemplateId);
      }
      return result;
    }

    private static GetSingleRewardOutParams GiveSingleBonusRewardFromPool(ApiParams apiParams, GameStateData gameState, RewardPool activeRewardPool) {
      GetSingleRewardOutParams result = new GetSingleRewardOutParams();
      if (activeRewardPool != null) {
        result.playerCard = RewardGenerator.AwardBonusFromPool(apiParams.r, activeRewardPool, apiParams.tuning.playerdb);
        result.playerCard._id = apiParams.CreateDocId<PlayerData>(result.playerCard);
        gameState.AddTransformPlayerDataToInventory(apiParams, result.playerCard);
      }
      return result;
    }

    /// <summary>
    /// Draws a currency amount for the result, adds it to the balance under the PostMatchResult
    /// source, and returns it.
    /// </summary>
    private static int GiveRandomCurrency(ApiParams apiParams, GameStateData gameState, RewardGeneratorData rewardgenerator, MatchResult matchResult, CurrencyType type) {
      int currencyAwardedAmount = RewardGenerator.AwardRandomCurrency(apiParams.r, rewardgenerator, matchResult, type);
      UserData userData = gameState.GetDocument<UserData>(apiParams);

      CurrencyDict addAmount = new CurrencyDict();
      addAmount[type] = currencyAwardedAmount;
      userData.currency.AddToBalance(gameState, apiParams, addAmount, analytics: CurrencyData.AnalyticsEventSource("PostMatchResult", () => { 
        var evt = new Analytics_EventInfo();
        evt.eventType = Analytics.AnalyticEventType.CustomEvent;
        evt.stringDataParams.Add("contents", matchResult.ToString());
        return evt;
      }));
      return currencyAwardedAmount;
    }

    private static int GiveRandomBonusCurrency(ApiParams apiParams, GameStateData gameState, RewardGeneratorData rewardgenerator, MatchResult matchResult, CurrencyType type) {
      int currencyAwardedAmount = RewardGenerator.AwardRandomBonusCurrency(apiParams.r, rewardgenerator, matchResult, type);
      UserData userData = gameState.GetDocument<UserData>(apiParams);
      CurrencyDict addAmount = new CurrencyDict();
      addAmount[type] = currencyAwardedAmount;
      userData.currency.AddToBalance(gameState, apiParams, addAmount, analytics: CurrencyData.AnalyticsEventSource("PostMatchResultBonus", () => { 
        var evt = new Analytics_EventInfo();
        evt.eventType = Analytics.AnalyticEventType.CustomEvent;
        evt.stringDataParams.Add("contents", matchResult.ToString());
        return evt;
      }));
        return currencyAwardedAmount;
    }

    /// <summary>
    /// Builds and grants the post-match reward. CardsWon[result] draws decide player or boost
    /// cards, bonus player cards are added when the pool has some left, and both currencies are
    /// granted from either the bonus or normal tables. NoReward returns null and grants nothing.
    /// </summary>
    private static GeneralReward GeneratePostMatchGeneralRewards(ApiParams apiParams, GameStateData gameState, MatchResult matchResult, RewardGeneratorTuningData.RewardClass rewardClass) {
      if (rewardClass == RewardGeneratorTuningData.RewardClass.NoReward) {
        return null;
      }
      RewardGeneratorData rewardgenerator = apiParams.tuning.rewardgenerator.GetRewardGeneratorForDifficulty(rewardClass);
      RewardPool activeRewardPool = RewardGenerator.CreatePool(apiParams.r, rewardgenerator, apiParams.tuning.playerdb, matchResult);
      GeneralReward genReward = new GeneralReward();
      genReward.Currency = new Dictionary<CurrencyType, int>();
      genReward.PlayerCards = new List<PlayerData>();
      genReward.BoostCards = new List<BoostData>();
      // Each draw picks a card type from the Win, Draw or Loss table. Types other than Player and
      // Boost add nothing.
      for (int i = 0; i < rewardgenerator.CardsWon[matchResult]; i++) {
        InventoryItemType rewardType = InventoryItemType.Unknown;

        switch (matchResult) {
        case MatchResult.Win: rewardType = rewardgenerator.Win.GetInventoryTypeToReward(apiParams.r); break;
        case MatchResult.Draw: rewardType = rewardgenerator.Draw.GetInventoryTypeToReward(apiParams.r); break;
        case MatchResult.Loss: rewardType = rewardgenerator.Loss.GetInventoryTypeToReward(apiParams.r); break;
        }

        switch (rewardType) {
        case InventoryItemType.Player:
          PlayerData awardedPlayer = GiveSinglePLayerCardFromPool(apiParams, gameState, activeRewardPool).playerCard;
          genReward.PlayerCards.Add(awardedPlayer);
          break;
        case InventoryItemType.Boost:
          BoostData boostData = GiveSingleBoostCardFromPool(apiParams, gameState, activeRewardPool).BoostCard;
          genReward.BoostCards.Add(boostData);
          break;
        }
      }
      if (activeRewardPool.BonusCardsLeft > 0) {
        genReward.BonusPlayerCards = new List<PlayerData>();
        for (int i = 0; i < rewardgenerator.BonusCardsWon[matchResult]; i++) {
          PlayerData awardedPlayer = GiveSingleBonusRewardFromPool(apiParams, gameState, activeRewardPool).playerCard;
          genReward.BonusPlayerCards.Add(awardedPlayer);
        }
      }
      // When the pool carries bonus currency, both currencies use the bonus amounts instead of the
      // normal ones.
      if (activeRewardPool.BonusCurrency > 0) {
        genReward.Currency[CurrencyType.Standard] = GiveRandomBonusCurrency(apiParams, gameState, rewardgenerator, matchResult, CurrencyType.Standard);
        genReward.Currency[CurrencyType.Premium] = GiveRandomBonusCurrency(apiParams, gameState, rewardgenerator, matchResult, CurrencyType.Premium);
      }
      else {
        genReward.Currency[CurrencyType.Standard] = GiveRandomCurrency(apiParams, gameState, rewardgenerator, matchResult, CurrencyType.Standard);
        genReward.Currency[CurrencyType.Premium] = GiveRandomCurrency(apiParams, gameState, rewardgenerator, matchResult, CurrencyType.Premium);
      }
      return genReward;
    }

    public struct SellCardParams : IParams {
      public SortedDictionary<string , InventoryItemType> cardsToSellDict;
    }

    /// <summary>
    /// Sells the listed cards for the resale price computed beforehand. An empty price returns
    /// false before anything is removed. An unhandled card type returns false at that entry, after
    /// earlier entries in sorted key order were removed and before any currency is added.
    /// </summary>
    public static bool SellCards(ApiParams apiParams, GameStateData gameState, SellCardParams inParams) {
      CurrencyDict resaleAmount = Inventory.GetResalePriceOfCards(apiParams, gameState, inParams);
      if (resaleAmount.Count == 0) {
        return false;
      }
      foreach (KeyValuePair<string, InventoryItemType> KVP in inParams.cardsToSellDict) {
        string key = KVP.Key;
        InventoryItemType value = KVP.Value;
        switch (value) {
        case InventoryItemType.Player:
          gameState.RemoveTransformPlayer(apiParams, key, gameState.GetDocument<TeamData>(apiParams));
          break;
        case InventoryItemType.Boost:
          gameState.RemoveTransformBoost(apiParams, key, gameState.GetDocument<TeamData>(apiParams));
          break;
        default:
          Debug.Log("unhandled card sell case");
          return false;
        }
      }
      CurrencyData currency = gameState.GetDocument<UserData>(apiParams).currency;
      currency.AddToBalance(gameState, apiParams, resaleAmount, analytics: CurrencyData.AnalyticsEventSource("SellCards", () => {
        var evt = new Analytics_EventInfo();
        evt.eventType = Analytics.AnalyticEventType.CustomEvent;
        evt.stringDataParams.Add("contents", inParams.cardsToSellDict.Count.ToString());
        return evt;
      }));
      AchievementStatTracker clientStatTracker = gameState.GetDocument<AchievementStatTracker>(apiParams);
      // Counts every sold card toward the Cards/Sell stat.
      clientStatTracker.IncrementStat(inParams.cardsToSellDict.Count, AchievementStat.Complete, new string[]{ "Cards", "Sell" });
      return true;
    }

    /// <summary>
    /// Returns true if any fodder player's rank is Gold or higher, compared by the enum's integer
    /// values.
    /// </summary>
    public static bool ShouldShowFusionWarningForRank(ApiParams apiParams, GameStateData gameState, FuseParams inParams)
    {
        foreach (String playerID in inParams.fodderPlayerIDs)
        {
            PlayerData player = gameState.GetTransformPlayerData(apiParams, playerID);
            if ((int)player.rank >= (int)ItemRank.Gold)
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsBasePlayerMaxed(ApiParams apiParams, GameStateData gameState, FuseParams inParams)
    {
        return false;
    }


    public struct EvoParams : IParams {
      public string basePlayerID;
      public string fodderPlayerID;
    }

    /// <summary>
    /// Evolves the base player with one fodder player. It checks that the base exists and that
    /// Evolution allows the pair, pays the Standard currency cost, and returns Evolution.Evolve's
    /// result. A shortage of funds returns false without throwing.
    /// </summary>
    public static bool Evolve(ApiParams apiParams, GameStateData gameState, EvoParams inParams) {
      Action<bool, string, bool> BailOnFail = (bool cond, string FailureType, bool throwException) => {
        if (cond) {
          string eventName = "economy.sink.fusion.evolve";
          Analytics.AddEventDataString("Result", "fail");
          Analytics.AddEventDataString("FailureType", FailureType);
          Analytics.SendEventWithDefaults(eventName);
          if (throwException) {
            throw new InvalidTransformationException("Evolve failed " + FailureType);
          }
        }
      };
      PlayerData basePlayer = gameState.GetTransformPlayerData(apiParams, inParams.basePlayerID);
      PlayerData fodderPlayer = gameState.GetTransformPlayerData(apiParams, inParams.fodderPlayerID);
      BailOnFail(basePlayer == null, "basePlayer not found", true);
      BailOnFail(!Evolution.CanEvolvePlayer(basePlayer, fodderPlayer, gameState.GetDocument<TeamData>(null).lineup.players), "Evolution.CanEvolePlayer returns false", true);
      bool evoSuccess = false;
      CurrencyDict cost = Evolution.GetCostOfEvolution(apiParams.tuning.prices, basePlayer);
      Util.Debug.Log("Cost of evolution is: {0} Standard" , cost[CurrencyType.Standard]);
      CurrencyData currencyData = gameState.GetDocument<UserData>(apiParams).currency;
      if (currencyData.balance.SufficientFunds(cost)) {
        Util.Debug.Log("We have sufficient funds for evolution, subtracting {0} Standard" , cost[CurrencyType.Standard]);     

        currencyData.SubtractFromBalance(gameState, apiParams, cost, analytics: CurrencyData.AnalyticsEventSink("Evolve", () => {
          Analytics_EventInfo eventData = new Analytics_EventInfo();
          eventData.eventType = Analytics.AnalyticEventType.CustomEvent;
          eventData.stringDataParams.Add("Result", "success");
          eventData.stringDataParams.Add("FailureType", "none");
          Analytics_CardData fodder = new Analytics_CardData(fodderPlayer);
          string fodderAsJson = Newtonsoft.Json.JsonConvert.SerializeObject(fodder);
          eventData.stringDataParams.Add("FodderCard", fodderAsJson);
          Analytics_CardData target = new Analytics_CardData(basePlayer);
          string targetAsJson = Newtonsoft.Json.JsonConvert.SerializeObject(target);
          eventData.stringDataParams.Add("TargetCard", targetAsJson);
          return eventData;      
        }));

      }
      else {
        BailOnFail(true, "Insufficient funds", false);
        return false;
      }
      evoSuccess = Evolution.Evolve(apiParams, gameState, basePlayer, fodderPlayer);
      return evoSuccess;
    }


    #region Purchase/Sell Transforms

    /// <summary>
    /// Grants one RewardData by its RewardType and returns the inventory items it generated. Energy
    /// rewards change energy directly and add no items, and unhandled types return an empty list.
    /// </summary>
    private static InventoryItemList GiveRewardImplementation(ApiParams apiParams, GameStateData gameState, RewardData rewardData) {
      InventoryItemList inventoryList = new InventoryItemList();
      UserData userData = gameState.GetDocument<UserData>(apiParams);
      if (rewardData.RewardType == RewardType.Currency) {
        Debug.Log("Currency Reward");
        CurrencyRewardData currency = (CurrencyRewardData)rewardData;
        CurrencyItemData card = CardGen.GenerateCurrencyCard(apiParams, gameState, currency.Reward);
        inventoryList.Add(card);
      }
      else if (rewardData.RewardType == RewardType.Energy) {
        Debug.Log("Energy Reward");
        EnergyRewardData currency = (EnergyRewardData)rewardData;
        userData.GetEnergyByType(currency.Reward.EnergyType).IncrementEnergyLevel(gameState._id, apiParams, currency.Reward.EnergyIncrement, (long)apiParams.time);
      }
      else if (rewardData.RewardType == RewardType.Cards) {
        Debug.Log("Cards Reward");
        CardsRewardData currency = (CardsRewardData)rewardData;
        foreach (CardRewardData reward in currency.Reward) {
          InventoryItemData card = CardGen.GenerateCard(apiParams, gameState, reward.GenData, reward.CardType, null);
          inventoryList.Add(card);
        }
      }
      else if (rewardData.RewardType == RewardType.CardPack) {
        Debug.Log("Pack Reward");
        CardPackRewardData pack = (CardPackRewardData)rewardData;
        InventoryItemList items = CardGen.GenerateCardPack(apiParams, gameState, pack.PackType);
        items.GetAll<InventoryItemData>().ForEach( card => inventoryList.Add(card));
      }
      else if (rewardData.RewardType == RewardType.Player) {
        Debug.Log("Player Reward");
        PlayerRewardData playerReward = (PlayerRewardData)rewardData;
        var playerData = PlayerInfo.CreatePlayerFromDB(apiParams, playerReward.TemplateId);
        inventoryList.Add(playerData);
        gameState.AddTransformPlayerDataToInventory(apiParams, playerData);
      }

      return inventoryList;
    }

    #endregion
    #region Session Start/End

    /// <summary>
    /// Counts sessions. On the first session, one initial-grant analytics event is sent per
    /// currency in the starting balance.
    /// </summary>
    public static void IncrementSessionNumber(ApiParams apiParams, GameStateData gameState) {
      UserData userData = gameState.GetDocument<UserData>(apiParams);
      userData.sessionNumber++;

      if (userData.sessionNumber == 1) {
        CurrencyDict initialGrants = userData.currency.balance;
        foreach (KeyValuePair<CurrencyType,int> KVP in initialGrants) {
          var analyticsEvent = StaticStringBuilder.Init();
          analyticsEvent.Append("economy/").Append(KVP.Key.ToString()).Append("/source/initialGrant");
          string eventName = analyticsEvent.ToString();
          Analytics.SendEventWithDefaults(eventName,KVP.Value);
        }
      }
    }
    #endregion

    public struct UpdateLastSeenVersionParams : IParams {
      public string version;
    }

    /// <summary>
    /// Records the version. A match left open is dropped and both energy types are refilled to
    /// their maximum, so the player is not charged for the abandoned match.
    /// </summary>
    public static void UpdateLastSeenVersion(ApiParams apiParams, GameStateData gameState, UpdateLastSeenVersionParams inParams) {
      UserData userData = gameState.GetDocument<UserData>(apiParams);
      userData.lastVersionSeen = inParams.version;

      // A match left open from a previous version is dropped and its energy refilled
      MatchInputData matchInputData = gameState.GetDocument<MatchInputData>(apiParams);
      if (matchInputData != null) {
        foreach (EnergyType energyType in new EnergyType[] { EnergyType.GameEnergy, EnergyType.EventEnergy }) {
          EnergyData energy = gameState.GetDocument<UserData>(apiParams).GetEnergyByType(energyType);
          int maxEnergy = energy.GetEnergyMaxValue(apiParams.tuning);
          energy.SetEnergyLevel(gameState._id, apiParams, maxEnergy, (long)apiParams.time);
        }
        gameState.SetDocument<MatchInputData>(apiParams, null);
      }
    }

    public struct UpdateTimeZonenParams : IParams {
      public SportsTimeTicks clientTime;
    }

    /// <summary>
    /// The offset is server time minus client time. For example, a server at 12:00 and a client at
    /// 09:00 give +3 hours, which UpdateDailyChallenge adds to daily start times.
    /// </summary>
    public static void UpdateTimeZone(ApiParams apiParams, GameStateData gameState, UpdateTimeZonenParams inParams) {
      UserData userData = gameState.GetDocument<UserData>(apiParams);
      userData.timeZone = apiParams.time.DateTime - inParams.clientTime.DateTime;
      userData.timeZoneSet = true;
    }

    public struct RatingResponseParams : IParams {
      public RatingPromptState.Response response;
      public long responseTime;
      public int gamesPlayed;
    }

    public static void UpdateRatingResponse(ApiParams apiParams, GameStateData gameState, RatingResponseParams inParams) {
      RatingPromptState ratingPrompt = gameState.GetDocument<RatingPromptState>(apiParams);
      // Hands the response, its time and the games played to RatingPromptState.
      ratingPrompt.UpdateData(inParams);
    }

    public static void IncrementGamesCount(ApiParams apiParams, GameStateData gameState) {
      UserData userData = gameState.GetDocument<UserData>(apiParams);
      // Adds one to gamesStarted.
      userData.gamesStarted++;
    }

    public static void SimulationDialogShown(ApiParams apiParams, GameStateData gameState) {
      UserData userData = gameState.GetDocument<UserData>(apiParams);
      // showSimulateDialog is cleared so the dialog is not offered again.
      userData.showSimulateDialog = false;
    }

    #region Tutorial transforms

    public struct UpdateTutorialStateParams : IParams {
      public Newtonsoft.Json.Linq.JObject state;
    }

    public struct TutorialCheckpointParams : IParams {
      public string checkpointId;
    }

    public struct TutorialRewardParams : IParams {
      public string rewardId;
    }

    public static void UpdateTutorialState(ApiParams apiParams, GameStateData gameState, UpdateTutorialStateParams inParams) {
      TutorialState tutorialState = gameState.GetDocument<TutorialState>(apiParams);
      // The client's tutorial JSON replaces the stored state as a whole.
      tutorialState.state = inParams.state;
    }

    #endregion

    public struct GiveThirdPartyRewardParams : IParams {
      public string _id;
      public RewardData Reward;
      public bool Claimed;
      public string Type;
      public string Vendor;
    }

    /// <summary>
    /// Grants a third-party reward that is not yet claimed, and sends a revenue analytics event
    /// named after Type. Only one specific Type with a currency reward reports a converted value.
    /// For example, 100 currency at a rate of 0.5 reports 50, and everything else reports 0.
    /// </summary>
    public static void GiveThirdPartyReward(ApiParams apiParams, GameStateData gameState, GiveThirdPartyRewardParams inParams) {
      if (!inParams.Claimed) {
        var analyticsEvent = StaticStringBuilder.Init();
        analyticsEvent.Append("revenue/advertising/").Append(inParams.Type);
        string eventName = analyticsEvent.ToString();
        int reportedValue = 0;
        if (inParams.Type == "TapJoyReward" && inParams.Reward.RewardType == RewardType.Currency) {
          CurrencyRewardData rewardCreds = (CurrencyRewardData)inParams.Reward;
          float conversionRate = apiParams.tuning.prices.ThirdPartyRewardConversionRates[inParams.Type][inParams.Vendor];
          // Only the first currency entry of the reward is converted.
          reportedValue = Convert.ToInt32(rewardCreds.Reward.First().Value * conversionRate);
        }
        Analytics.SendEventWithDefaults(eventName, reportedValue);
        inParams.Reward.RewardSource = "thirdparty";
        GiveRewardImplementation(apiParams, gameState, inParams.Reward);
      }
    }

    /// <summary>
    /// Grants the configured login currency once per user, tracked by isFBLoginRewardReceived.
    /// </summary>
    public static void GiveFacebookLoginReward(ApiParams apiParams, GameStateData gameState) {
      UserData userData = gameState.GetDocument<UserData>(apiParams);

      if (!userData.isFBLoginRewardReceived) {
        CurrencyDict reward = apiParams.tuning.clientdisplay.FacebookLoginReward;

        userData.currency.AddToBalance(gameState, apiParams, reward, analytics: CurrencyData.AnalyticsEventSource("FacebookLoginReward", () => {
          Analytics_EventInfo eventData = new Analytics_EventInfo();
          eventData.eventType = Analytics.AnalyticEventType.CustomEvent;
          foreach(var curType in reward.Keys) {
            eventData.stringDataParams.Add("contents", string.Format("{0}:{1}", 
              curType, reward[curType]));
          }
          return eventData;
        }));

        userData.isFBLoginRewardReceived = true;
      }
    }

    public static void noop( ApiParams apiParams , GameStateData gameState) {
      // Only logs the assembly path.
      Console.WriteLine( ExecTransaction.GetAssemblyPath() );
    }

    public static void ApplicationPause( ApiParams apiParams , GameStateData gameState) {

    }

    public static void ApplicationResume( ApiParams apiParams , GameStateData gameState) {

    }


    public struct UpdatePlayerInfoParams : IParams {
      public string playerID;
      public Dictionary<string , object> changes;
    }

    /// <summary>
    /// Edits a player's first name, last name or number. Any other key throws, and the edited
    /// player must pass Validate.
    /// </summary>
    public static void UpdatePlayerInfo(ApiParams apiParams, GameStateData gameState , UpdatePlayerInfoParams inParams){
      PlayerData player = gameState.GetTransformPlayerData( apiParams , inParams.playerID );
      if (player == null) {
        throw new InvalidTransformationException("playerID not found in gameState");
      }
      List<string> legalList = new List<string>() {
        "FirstName",
        "LastName",
        "Number",
      };
      foreach (KeyValuePair<String , object> KVP in inParams.changes) {
        // Make sure the item is in the legal list
        if (legalList.Contains(KVP.Key)) {
          switch(KVP.Key) {
          case "FirstName":
            player.firstName = KVP.Value as String;
            break;
          case "LastName":
            player.lastName = KVP.Value as String;
            break;
          case "Number":
            // This cast unboxes, so the value must be a boxed int. Any other boxed type throws
            // InvalidCastException.
            player.number = (int)KVP.Value;
            break;
          }
        }
        else {
          throw new InvalidTransformationException("Attempt to modify invalid player attribute: " + KVP.Key);
        }
      }
      // Validation runs after all changes, so one bad value rejects the whole edit.
      if (!player.Validate()) {
        throw new InvalidTransformationException("Transformed player was not valid");
      }
    }



    public struct PurchaseCardPackParams : IParams {
      public string cardPackType;
    }

    public struct PurchaseEnergyParams : IParams {
      public string energyChangeType;
      public EnergyType type;
    }




    public struct PurchaseCurrencyParams : IParams {
      public string BillingPlatform;
      public String BundleID;
      public String Receipt;
      public String ReceiptID;
      public String StoreOffer;
      public IAPStoreItemType StoreItemType;

      public CurrencyType CurrencyType;
      public byte Level;

      public int SessionTime;
      public int SessionNumber;
      public int PremiumBalance;
      public int StandardBalance;
      public String KochavaID;

      public string GooglePlayPurchaseData;
      public string GooglePlayDataSignature;
    }

    public struct PurchaseCurrencyParamsOut : IParams {
      public int AmountPurchased;
      public GeneralReward purchasedRewards;
      public BonusReward PurchaseBonusReward;
    }

    /// <summary>
    /// Grants an IAP purchase. The platform, item type and bundle id map to an item, whose currency
    /// and reward are applied. An active offer's cached reward is used when it matches, and the
    /// purchase bonus and receipt are recorded. Nothing is granted when Receipt is null.
    /// </summary>
    public static PurchaseCurrencyParamsOut PurchaseCurrency(ApiParams apiParams, GameStateData gameState, PurchaseCurrencyParams inParams) {
      PurchaseCurrencyParamsOut result = new PurchaseCurrencyParamsOut();
      UserData userData = gameState.GetDocument<UserData>(apiParams);
      CurrencyData currencyData = userData.currency;

      // Each lookup needs an entry: platform, then store item type, then bundle id, then item
      // name.
      string itemName = apiParams.tuning.prices.IAPStores[inParams.BillingPlatform][inParams.StoreItemType].IdToItemNameMap[inParams.BundleID];
      IAPStoreItem itemData = apiParams.tuning.prices.IAPStoreItems[itemName];

      GeneralReward iapReward = null;
      if (itemData.Reward != null) {
        // The reward is built before the receipt check.
        iapReward = GeneralReward.CreateFromLadderReward(apiParams, gameState, itemData.Reward);
      }

      //Apply Purchase Reward only if not validating with a service
      if (inParams.Receipt != null) { //Not validating and Purchasing
        // Built now but invoked by hand below with the balances from before and after the
        // purchase, so one event covers all currency changes.
        Action<string, CurrencyDict, CurrencyDict> analyticsEvent = CurrencyData.AnalyticsEventSource("iap." + itemName, () => {

          double gameTakeRate = 0.7;
          // The analytics cost is the item's listed price times a revenue split rate read from
          // tuning.
          gameTakeRate = apiParams.tuning.prices.RevenueSplit["Google"];
                    
          Analytics_EventInfo eventData = new Analytics_EventInfo();
          eventData.eventType = Analytics.AnalyticEventType.IAPEvent;
          eventData.stringDataParams.Add("purchaseData", inParams.GooglePlayPurchaseData);
          eventData.stringDataParams.Add("dataSignature", inParams.GooglePlayDataSignature);
          eventData.stringDataParams.Add("itemName", itemName);
          eventData.stringDataParams.Add("cost" , ( Convert.ToInt32(itemData.KochavaPrice) * gameTakeRate ).ToString() );
          if (iapReward != null) {
            if (iapReward.Currency != null && iapReward.Currency.ContainsKey(inParams.CurrencyType)) {
              int itemCount = 0;
              foreach(var curType in iapReward.Currency) {
                eventData.stringDataParams.Add("currency" + itemCount, curType.Key.ToString());
                eventData.intDataParams.Add("amount" + itemCount, curType.Value);
                itemCount++;
              }
              eventData.intDataParams.Add("itemCount", itemCount);
            }
            else {
              eventData.stringDataParams.Add("currency0", "none");
              eventData.intDataParams.Add("amount0", 1);
              eventData.intDataParams.Add("itemCount", 1);
            }
          }
          return eventData;
        });

        // A copy of the balance before the grant, for the analytics event.
        CurrencyDict oldBalance = new CurrencyDict(currencyData.balance);
        if (itemData.Currency != null) {
          currencyData.AddToBalance(gameState, apiParams, itemData.Currency, analytics: null);
          // AmountPurchased is the item's amount in the requested currency. The reward branch
          // below can overwrite it.
          result.AmountPurchased = itemData.Currency[inParams.CurrencyType];
        }

        if (itemData.Reward != null && iapReward != null) {
          StoreOfferState doc = null;
          if (!String.IsNullOrEmpty(inParams.StoreOffer)) {
            doc = gameState.GetDocument<StoreOfferState>(apiParams);
          }

          // When the purchase names an active offer, the offer's seeded reward is created, cached
          // for ClaimStoreOffer and applied. apiParams.r's state is restored after Apply, so this
          // Apply runs under the offer's seed.
          if (doc != null && doc.activeOffers.ContainsKey(inParams.StoreOffer)) {
            StoreOfferState.OfferState offerState = doc.activeOffers[inParams.StoreOffer];

            IRandom.State randomState = apiParams.r.GetState();
            apiParams.r.SetState(offerState.generalRewardsSeed);
            GeneralReward rewarded = CreateOfferGeneralReward(apiParams, gameState, inParams.StoreOffer, inParams.BillingPlatform, apiParams.tuning.storeoffers);
            //cache the reward so a new reward isn't generated at claim time
            offerState.cachedReward = rewarded;
            GeneralReward.Apply(apiParams, gameState, rewarded);
            apiParams.r.SetState(randomState);
            result.purchasedRewards = rewarded;
          }
          else {
            // Without an active offer, the item's own ladder reward is applied, and
            // AmountPurchased becomes its amount in the requested currency.
            GeneralReward reward = GeneralReward.CreateAndApplyFromLadderReward(apiParams, gameState, itemData.Reward);
            result.purchasedRewards = reward;
            result.AmountPurchased = reward.Currency[inParams.CurrencyType];
          }
        }

        if (analyticsEvent != null) {
          analyticsEvent(gameState._id, oldBalance, currencyData.balance);
        }

        PurchaseHistoryData purchaseHistoryData = gameState.GetDocument<PurchaseHistoryData>(apiParams);
        PurchaseBonus activeBonus = GetActivePurchaseBonus(apiParams.tuning, purchaseHistoryData);
        // Bonuses apply only to item names listed in the active bonus. Only EnergyCap has an
        // effect, raising max energy by Amount.
        if (activeBonus != null && activeBonus.BonusRewards.ContainsKey(itemName)) {
          BonusReward bonusReward = activeBonus.BonusRewards[itemName];
          result.PurchaseBonusReward = bonusReward;
          int redeemed;
          // TryGetValue leaves redeemed at 0 for a first redemption, so the count starts at 1.
          purchaseHistoryData.purchaseBonusesRedeemed.TryGetValue(activeBonus.Name, out redeemed);
          purchaseHistoryData.purchaseBonusesRedeemed[activeBonus.Name] = redeemed + 1;
          switch (bonusReward.BonusRewardType) {
          case BonusRewardType.EnergyCap:
            gameState.GetDocument<UserData>(apiParams).energy.IncrementMaxEnergy(gameState._id, apiParams, bonusReward.Amount, (long)apiParams.time);
            break;
          }
        }     

        //Record a purchase history
        if (!(purchaseHistoryData.purchaseRecords.ContainsKey(inParams.BundleID))) {
          purchaseHistoryData.purchaseRecords[inParams.BundleID] = new List<string>();
        }
        purchaseHistoryData.purchaseRecords[inParams.BundleID].Add(inParams.ReceiptID);
      }

      return result;
    }

    public struct CheckSufficientFundsParams : IParams {
      public CurrencyDict price;
    }

    public static bool CheckSufficientFunds(ApiParams apiParams, GameStateData gameState, CheckSufficientFundsParams inParams) {
      CurrencyData currencyData = gameState.GetDocument<UserData>(apiParams).currency;

      // Only checks the balance against the price, with no deduction.
      return currencyData.balance.SufficientFunds(inParams.price);
    }

    //Responses
    public static InventoryItemList PurchaseCardPack(ApiParams apiParams, GameStateData gameState, PurchaseCardPackParams inParams) {
      // Buys a card pack. It generates the cards, counts them toward Purchase/Player, reruns
      // achievements, and then deducts the price. Insufficient funds return null with no cards.
      CurrencyDict price;
      InventoryItemList cardList = new InventoryItemList();
      UserData userData = gameState.GetDocument<UserData>(apiParams);
      if (CardPackStoreItem.CanPurchase(userData, apiParams.tuning, inParams.cardPackType, out price)) {
        cardList = CardGen.GenerateCardPack(apiParams, gameState, inParams.cardPackType);


        AchievementStatTracker tracker = gameState.GetDocument<AchievementStatTracker>(apiParams);
        tracker.IncrementStat(cardList.Count(), AchievementStat.Complete, new string[] { "Purchase","Player" });
        UpdateAchievementState(apiParams, gameState);

        CurrencyData currencyData = userData.currency;
        currencyData.SubtractFromBalance(gameState, apiParams, price, analytics: CurrencyData.AnalyticsEventSink("cardpack." + inParams.cardPackType, () => {
          List<InventoryItemData> carddataList = cardList.GetAll<InventoryItemData>();
          List<Analytics_CardData> analyticsCardList = new List<Analytics_CardData>();
          foreach (InventoryItemData item in carddataList) {
            if (item.inventoryItemType == InventoryItemType.Player) {
              PlayerData player = (PlayerData)item;
              analyticsCardList.Add(new Analytics_CardData(player));
            }
            else if (item.inventoryItemType == InventoryItemType.Boost) {
              BoostData boost = (BoostData)item;
              analyticsCardList.Add(new Analytics_CardData(boost));
            }
          }
          Analytics_EventInfo eventData = new Analytics_EventInfo();
          eventData.eventType = Analytics.AnalyticEventType.PurchaseEvent;
          eventData.stringDataParams.Add("contents", Newtonsoft.Json.JsonConvert.SerializeObject(analyticsCardList));
          eventData.ConvertToPurchaseData(price);
          return eventData;
        }));
      }
      else {
        Debug.Log("Insufficient funds!!!");
        cardList = null;
      }
      return cardList;
    }

    /// <summary>
    /// Spends the energy store price and provisions energy of the given type. An unknown item or a
    /// shortage of funds returns false without charging.
    /// </summary>
    public static bool PurchaseEnergy(ApiParams apiParams, GameStateData gameState, PurchaseEnergyParams inParams) {
      if (!apiParams.tuning.prices.EnergyStore.StoreItems.ContainsKey(inParams.energyChangeType)) {
        return false;
      }
      CurrencyData currencyData = gameState.GetDocument<UserData>(apiParams).currency;
      CurrencyDict price = apiParams.tuning.prices.EnergyStore.StoreItems[inParams.energyChangeType].Price;
      
      if (currencyData.balance.SufficientFunds(price)) {

        currencyData.SubtractFromBalance(gameState, apiParams, price, analytics: CurrencyData.AnalyticsEventSink("energyrefill", () => {          
          Analytics_EventInfo eventData = new Analytics_EventInfo();
          eventData.eventType = Analytics.AnalyticEventType.PurchaseEvent;
          eventData.ConvertToPurchaseData(price);
          return eventData;
        }));

        Energy.ProvisionEnergy(apiParams, gameState, inParams.type, inParams.energyChangeType);

        return true;
      }
      Debug.Log("Insufficient funds!!!");
      return false;
    }

    /// <summary>
    /// Buys an item from the newer energy store. A null price makes the item free. The reward is
    /// applied before the price is deducted, unknown ids throw, and a shortage of funds throws
    /// after nothing was changed.
    /// </summary>
    public static PurchaseEnergyStoreItemResult PurchaseEnergyStoreItem(ApiParams apiParams, GameStateData gameState,
      PurchaseEnergyStoreItemParams inParams) {
      if (!apiParams.tuning.prices.EnergyStoreImproved.EnergyStoreItems.ContainsKey(inParams.storeItemId)) {
        throw new InvalidTransformationException("Invalid Energy Store Item Id " + inParams.storeItemId);
      }

      CurrencyData currencyData = gameState.GetDocument<UserData>(apiParams).currency;
      var price = apiParams.tuning.prices.EnergyStoreImproved.EnergyStoreItems[inParams.storeItemId].Price;
      LadderReward reward = apiParams.tuning.prices.EnergyStoreImproved.EnergyStoreItems[inParams.storeItemId].EnergyReward;
      if (price == null || currencyData.balance.SufficientFunds(price)) {

        GeneralReward actualReward = GeneralReward.CreateAndApplyFromLadderReward(apiParams, gameState,
          reward);
        if (price != null) {
          currencyData.SubtractFromBalance(gameState, apiParams, price, analytics: CurrencyData.AnalyticsEventSink("energystorepurchase", () => {
            Analytics_EventInfo eventData = new Analytics_EventInfo();
            eventData.eventType = Analytics.AnalyticEventType.PurchaseEvent;
            eventData.stringDataParams.Add("itemId", inParams.storeItemId);
            eventData.stringDataParams.Add("contents", Newtonsoft.Json.JsonConvert.SerializeObject(actualReward));
            eventData.ConvertToPurchaseData(price);
            return eventData;
          }));
        }

        var result = new PurchaseEnergyStoreItemResult() { reward = actualReward };
        return result;
      }

      throw new InvalidTransformationException("Insuffiecient funds ");
    }

    public static void LevelRefillEnergy(ApiParams apiParams, GameStateData gameState) {
      // Provisions GameEnergy with the "EnergyRefill" store entry, without any cost.
      Energy.ProvisionEnergy(apiParams, gameState, EnergyType.GameEnergy, "EnergyRefill");
    }

    /// <summary>
    /// Returns the first key in ActiveBonuses that exists and is not used up, with its Name set to
    /// that key. A bonus with MaxRedemptions 2 and 2 redemptions is skipped, and a MaxRedemptions
    /// of 0 means no limit. Name is set on the tuning object itself.
    /// </summary>
    public static PurchaseBonus GetActivePurchaseBonus(ITuningData tuning, PurchaseHistoryData purchaseHistoryData) {
      PricesData prices = tuning.prices;
      PurchaseBonus result = null;
      foreach (string bonusKey in prices.PurchaseBonuses.ActiveBonuses) {
        if (prices.PurchaseBonuses.Bonuses.ContainsKey(bonusKey)) {
          result = prices.PurchaseBonuses.Bonuses[bonusKey];
          result.Name = bonusKey;

          if (purchaseHistoryData.purchaseBonusesRedeemed.ContainsKey(bonusKey)) {
            int redemptions = purchaseHistoryData.purchaseBonusesRedeemed[bonusKey];
            if (result.MaxRedemptions > 0 && redemptions >= result.MaxRedemptions) {
              result = null;
              continue;
            }
            else {
              break;
            }
          }
          else {
            break;
          }
        }
      }

      return result;
    }

    #region Match Result
    public class WriteMatchResultsParams : IParams {
      public SeasonRecord opponentRecord = new SeasonRecord();
    }

    /// <summary>
    /// Scores the finished match and applies everything that follows from it. That covers stats,
    /// records, streaks, ladder and post-match rewards, and mode-specific progress for daily
    /// trophy, cup and tournament. It then reruns achievements, clears MatchInputData and sends the
    /// rewards as analytics. A tutorial match only updates cup progress and returns early.
    /// </summary>
    public static WriteMatchResultsOutParams WriteMatchResults(ApiParams apiParams, GameStateData gameState, WriteMatchResultsParams inParams) {

      WriteMatchResultsOutParams out_params = new WriteMatchResultsOutParams();

      MatchResultData matchResultData = gameState.GetDocument<MatchResultData>(apiParams);
      MatchInputData matchInputData = gameState.GetDocument<MatchInputData>(apiParams);
      out_params.ScoreResults = InteractivityUtils.GetScoreResults(apiParams.tuning.matchflow, matchResultData);

      // The tutorial returns before stats, records and the MatchInputData clear, so its input
      // document stays stored.
      if (matchInputData != null && matchInputData.gameType == GameType.INITIAL_TUTORIAL_GAME) {
        out_params.LadderRewards = new List<GeneralReward>();
        CupModeState cupMode = gameState.GetDocument<CupModeState>(apiParams);
        out_params.OpponentRecord = cupMode.UpdateCupModeProgress(apiParams, matchInputData, matchResultData, out out_params.CupMatchRewards);
        if (out_params.CupMatchRewards != null) {
          GeneralReward.Apply(apiParams, gameState, out_params.CupMatchRewards);
        }
        return out_params;
      }       
      AchievementStatTracker clientStatTracker = gameState.GetDocument<AchievementStatTracker>(apiParams);
      if (out_params.ScoreResults.MatchResult == MatchResult.Win) {
        if (out_params.ScoreResults.Overtime) {
          clientStatTracker.IncrementStat(1, AchievementStat.W, new string[] { "Record","ExtraTime" });           
        }
        if (matchInputData.wasSimulated) {
          clientStatTracker.IncrementStat(1, AchievementStat.W, new string[] {"SimulatedGame"});          
        }
        if (out_params.ScoreResults.OpponentGoals == 0) {
          // A perfect game is a shutout where the player scored on half the moments. For example,
          // 10 moments and 5 goals count as PerfectGame, while 4 goals count only as Shutout.
          if (out_params.ScoreResults.PlayerGoals == (out_params.ScoreResults.MomentResults.Count/2)) {
            clientStatTracker.IncrementStat(1, AchievementStat.W, new string[] { "Shutout","PerfectGame" });            
          } else {
            clientStatTracker.IncrementStat(1, AchievementStat.W, new string[] { "Shutout" }); 
          }
        }
      }
      if (matchInputData != null) {
        TeamData teamData = gameState.GetDocument<TeamData>(apiParams);

        // The team record counts the result and the goals. The opponent record counts the reversed
        // result with the goals swapped.
        teamData.@record[out_params.ScoreResults.MatchResult]++;
        teamData.@record.GoalsScored += out_params.ScoreResults.PlayerGoals;
        teamData.@record.GoalsConceded += out_params.ScoreResults.OpponentGoals;

        inParams.opponentRecord[out_params.ScoreResults.MatchResult.Reverse()]++;
        inParams.opponentRecord.GoalsScored += out_params.ScoreResults.OpponentGoals;
        inParams.opponentRecord.GoalsConceded += out_params.ScoreResults.PlayerGoals;

        // Each distinct lineup rank adds one to TeamLineup/Contains. A lineup of a single rank
        // also adds to TeamLineup/Uniform.
        List<ItemRank> uniqueRanks = new List<ItemRank>();
        foreach(var playerId in teamData.lineup.players) {
          var player = gameState.players[playerId];
          if (!uniqueRanks.Contains(player.rank)) {
            uniqueRanks.Add(player.rank);
          }
        }
        foreach(var rank in uniqueRanks) {
          var agg = gameState.GetDocument<AchievementStatTracker>(apiParams);
          if (uniqueRanks.Count == 1) {
            agg.IncrementStat(1, AchievementStat.Complete, new string[] { "TeamLineup", "Uniform" , rank.ToString() });
          }
          agg.IncrementStat(1, AchievementStat.Complete, new string[] { "TeamLineup", "Contains", rank.ToString() });
        }

        // recentRecord holds the current streak. A draw resets Win and Loss, and a win or loss
        // resets Draw and the opposite result. For example, W3 L0 D0 followed by a loss gives W0
        // L1 D0.
        teamData.recentRecord[out_params.ScoreResults.MatchResult]++;
        if (out_params.ScoreResults.MatchResult == out_params.ScoreResults.MatchResult.Reverse()) {
          teamData.recentRecord[MatchResult.Win] = 0;
          teamData.recentRecord[MatchResult.Loss] = 0;
        }
        else {
          teamData.recentRecord[MatchResult.Draw] = 0;
          teamData.recentRecord[out_params.ScoreResults.MatchResult.Reverse()] = 0;
        }

        // Update analytics
        var adpMapping = new Dictionary<string,string>();
        adpMapping.Add("streak_win", teamData.recentRecord[MatchResult.Win].ToString());
        adpMapping.Add("streak_loss", teamData.recentRecord[MatchResult.Loss].ToString());
        Analytics.UpdateUserProperties(adpMapping);

        // Client has access to Win/Loss state
        teamData.matchmakingRecord.Add(out_params.ScoreResults.MatchResult);
        // Keeps only the latest MatchHistoryNumGames results by dropping the oldest first.
        while (teamData.matchmakingRecord.Count > apiParams.tuning.tournament.MatchHistoryNumGames) {
          teamData.matchmakingRecord.RemoveAt(0);
        }

        // Stats are filed under Record, game type and difficulty, so each mode and difficulty
        // keeps its own totals.
        string [] achCategoryPath = { "Record",  matchInputData.gameType.ToString(), matchInputData.Difficulty}; 
        UpdateStats(clientStatTracker, achCategoryPath , out_params.ScoreResults);

        // Ladder Rewards
        out_params.LadderRewards = new List<GeneralReward>();
        // Ladder rewards depend on the total games played, which already includes this match.
        LadderRewardState.RewardsByNumOfPlayedGames(gameState, apiParams, teamData.@record.GamesPlayed, out_params.LadderRewards);

       
        // Post-Match Rewards Based on match results
        out_params.PostMatchRewards = GeneratePostMatchGeneralRewards(apiParams, gameState,
          out_params.ScoreResults.MatchResult,
          matchInputData.rewardClass);

        teamData.numPostMatchRewardsGranted++;

        // Each mode applies its own progress after the shared rewards.
        if (matchInputData.gameType == GameType.DAILY_TROPHY) {
          DailyTrophyState doc = gameState.GetDocument<DailyTrophyState>(apiParams);
          doc.UpdateDailyTrophy(out_params.ScoreResults, apiParams.time, ref out_params, gameState, apiParams);
          clientStatTracker.IncrementStat(1, AchievementStat.Complete, new string[] { "DailyTrophy" , doc.dailyTrophyType.ToString() , "MatchesPlayed" });
        }
        else if (matchInputData.gameType == GameType.CUP_MODE) {

          CupModeState cupMode = gameState.GetDocument<CupModeState>(apiParams);
          out_params.OpponentRecord = cupMode.UpdateCupModeProgress(apiParams, matchInputData, matchResultData, out out_params.CupMatchRewards);
          if (out_params.CupMatchRewards != null) {
            GeneralReward.Apply(apiParams, gameState, out_params.CupMatchRewards);
          }
        }
        else if (matchInputData.gameType == GameType.TOURNAMENT) {
          TournamentStates tournamentStates = gameState.GetDocument<TournamentStates>(apiParams);
          TournamentState tournamentState = tournamentStates[matchInputData.TournamentID];

          clientStatTracker.IncrementStat(1, AchievementStat.Complete, new string[] { "Event","MatchesPlayed" });

          string[] achStatPath = {"Record"};       
          // The streak is read before and after UpdateStats, so a win on a streak of 2 reports 2
          // then 3, and a loss reports the old value then 0.
          out_params.PreviousWinStreak = tournamentState.StatTracker.GetValue(AchievementStat.WS, achStatPath); 
          UpdateStats(tournamentState.StatTracker, achStatPath, out_params.ScoreResults);
          out_params.WinStreak = tournamentState.StatTracker.GetValue(AchievementStat.WS, achStatPath);

          // A fresh tracker holds only this match's stats under Delta, for PostMatchUpdate.
          AchievementStatTracker statDelta = new AchievementStatTracker();
          UpdateStats(statDelta, new string[] { "Delta" }, out_params.ScoreResults);

          List<PlayerData> playersData = gameState.GetTransformPlayerDataList(apiParams, teamData.lineup.players); //expensive!!
          out_params.EventBonus = teamData.CalculateTeamEventBonus(playersData);

          MatchCostData matchCostData = tournamentState.TournamentSnapshotData.MatchCost;
          // Overcharged matches multiply points by the snapshot's multiplier, and others use 1.
          out_params.EnergyOverChargeMultiplier = matchInputData.useOverChargeEnergyCost ? matchCostData.pointMultiplierFromOverCharge : 1f;
          // Points are computed from the filled out_params before PostMatchUpdate and the
          // EventPoint stat use them.
          out_params.TournamentPoints = tournamentState.GetPointsForResult(apiParams, out_params);

          tournamentState.PostMatchUpdate(apiParams,gameState,statDelta, out_params);

          tournamentState.StatTracker.IncrementStat(out_params.TournamentPoints, AchievementStat.Complete, new string[] { "EventPoint" });
          if (tournamentState.TournamentSnapshotData.ProgressionRewards != null) {
            tournamentState.AchievementState.UpdateAchievements(tournamentState.StatTracker, tournamentState.TournamentSnapshotData.ProgressionRewards);
          }


          // Attaches the tournament UID and its point total after this match.
          matchResultData.LeaderboardData = new LeaderboardMatchData() {
            LeaderboardID = tournamentState.UID,
            Points = tournamentState.Points
          };

          // Update opponent record with tournament data
          out_params.OpponentRecord = inParams.opponentRecord;
        }

        // Update achievement state
        UpdateAchievementState(apiParams, gameState);

        // End of Match sim....free up match input
        gameState.SetDocument<MatchInputData>(apiParams, null);

        // Runs after MatchInputData is cleared.
        var optimisticState = gameState.GetDocument<OptimisticRewardState>(apiParams);
        optimisticState.togglePostGameReward(apiParams, gameState);
      }
      else {
        // A game type other than the tutorial with no stored input throws here.
        throw new System.Exception("Missing MatchInput in GameState.  Did you call CreateMatchInput?");

      }

      string match_resultData = String.Empty;
      // The full result is serialized for the economy rewards analytics event.
      match_resultData = Newtonsoft.Json.JsonConvert.SerializeObject(out_params);


      Analytics.AddEventDataString("RewardsData", match_resultData);
      Analytics.SendEventWithDefaults("economy.source.rewards");

      return out_params;
    }

    /// <summary>
    /// Updates the stats at category for one result. A win adds 1 to WS and a loss sets WS to 0, so
    /// a draw leaves the streak as it was. GP and the result's own stat rise by 1, and GF and GA
    /// rise by the goals. For example, a 3-1 win adds 1 to WS, GP and the win stat, 3 to GF and 1
    /// to GA.
    /// </summary>
    private static void UpdateStats(AchievementStatTracker tracker, string [] category, ScoreResults scoreResults) {
      switch(scoreResults.MatchResult) {
        case MatchResult.Win:
          tracker.IncrementStat(1, AchievementStat.WS , category );
          break;
        case MatchResult.Loss:
          tracker.SetStat(0, AchievementStat.WS , category );
          break;
      }
      tracker.IncrementStat(1, AchievementStat.GP , category );
      tracker.IncrementStat(1, scoreResults.MatchResult.ToAchievementStat() , category );
      tracker.IncrementStat(scoreResults.PlayerGoals, AchievementStat.GF , category );
      tracker.IncrementStat(scoreResults.OpponentGoals, AchievementStat.GA , category );
    }


    #endregion

  }
}
