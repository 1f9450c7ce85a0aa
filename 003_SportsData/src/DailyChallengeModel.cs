using System.Collections.Generic;
using System;
using SportsData;
using ClientInterfaces;

//DailyChallengeModel arranges the transforms' stateful method calls in a stateless interface.
//The commands cannot be reversed and are considered permanent client side as well as server side.
public class DailyChallengeModel : IDailyChallenge 
{
    TransformManager tm;
    GameStateProxy gs;
    DailyChallengeTuningData challengeData;
    public DailyChallengeModel(TransformManager tm, GameStateProxy gs, DailyChallengeTuningData challengeData)
    {
        this.tm = tm;
        this.gs = gs;
        this.challengeData = challengeData;
    }
	
    //Returns a list of the active challenges.
    public List<IDailyChallengeInstance> GetTodaysChallenges()
    {
        // Runs the update transform first so the active list reflects the current day before
        // instances are built from it.
        TransformApi.UpdateDailyChallengeResult active = tm.DoTransformWithResult(TransformApi.UpdateDailyChallenge);
        List<IDailyChallengeInstance> ret = new List<IDailyChallengeInstance>();

        // Builds one instance per active entry. An empty active list gives an empty list.
        for (int i = 0, len = active.activeList.Count; i < len; ++i)
        {
            ret.Add(new DailyChallenge(tm, active.activeList[i].challengeName, active.activeList[i], gs.tuning.dailychallenge.Challenges[active.activeList[i].challengeName], gs));
        }

        return ret;
    }

	public bool ShowFirstTimeViewed()
	{
		DailyChallengeState dailyChallengeState = gs.GetDocument<DailyChallengeState>();
		return !dailyChallengeState.firstTimeViewed;
	}

    //Retrieves the number of completed offers that have not been claimed.
    public int GetClaimableChallengesCount()
    {
        // The result is discarded. The call only refreshes the state document that is read next.
        tm.DoTransformWithResult(TransformApi.UpdateDailyChallenge);

        DailyChallengeState dailyChallengeState = gs.GetDocument<DailyChallengeState>();
        AchievementStatTracker stattracker = gs.GetDocument<AchievementStatTracker>();

        int count = 0;
        for (int i = 0, len = dailyChallengeState.activeList.Count; i < len; ++i)
        {
            // State is derived from the stat tracker on every call, so the count can change
            // without any claim or swap.
            if (dailyChallengeState.activeList[i].GetState(gs.tuning.dailychallenge, stattracker) == DailyChallengeState.DailyChallengeStateEnum.Claimable)
                ++count;
        }

        return count;
    }

    //Returns a string of the time left in the day formatted like 00:00:00
    public string GetTimeLeftInTheDay()
    {
        DailyChallengeState state = gs.GetDocument<DailyChallengeState>();
        // Figure out when the player started looking at these challenges, and add the frequency time to that.
        DateTime endDateTime = state.startedTime.DateTime.Add(gs.tuning.dailychallenge.Frequency);
        // For example, if startedTime is 10:00 UTC, Frequency is 24 hours and the server time is
        // 22:30 the same day, the result is "11:30:00".
        TimeSpan value = endDateTime - ServerTime.UtcNow;

        return System.String.Format("{0:D2}:{1:D2}:{2:D2}", value.Hours, value.Minutes, value.Seconds);
    }

    public TimeSpan GetTimeRemaining()
    {
        DailyChallengeState state = gs.GetDocument<DailyChallengeState>();
        // Figure out when the player started looking at these challenges, and add the frequency time to that.
        DateTime endDateTime = state.startedTime.DateTime.Add(gs.tuning.dailychallenge.Frequency);
        TimeSpan value = endDateTime - ServerTime.UtcNow;
        return value;
    }

	//Only returns number of swaps left because challenges are only considered swappable when this is 
	//not zero and the challenges are in the offered state.
	public int GetSwapsLeft()
	{
		DailyChallengeState state = gs.GetDocument<DailyChallengeState>();
		// For example, with SwapsPerDay 3 and swapsUsed 1, this returns 2.
		int swapsLeft = gs.tuning.dailychallenge.SwapsPerDay - state.swapsUsed;
		return swapsLeft;
	}

	//Completes the first time viewed state locally and server side.
	public void CompleteFirstTimeViewed()
	{
		//Explicit declaration required for Api call.
        TransformApi.UpdateChallengeStateParams pm = new TransformApi.UpdateChallengeStateParams();
        pm.firstView = true;
        pm.state = false;
        tm.DoTransform(TransformApi.UpdateChallengeState, pm);
	}

    //Nested implementation of IDailyChallengeInstance to make implementation more like the other Stateless models.
    public class DailyChallenge : IDailyChallengeInstance
    {
        TransformManager tm;
        string challengeName;
        DailyChallengeState.ChallengeState challengeState;
        DailyChallengeTuningData.DailyChallenge challengeData;
        GameStateProxy gs;
        public DailyChallenge(TransformManager tm, string challengeName, DailyChallengeState.ChallengeState challengeState, DailyChallengeTuningData.DailyChallenge challengeData, GameStateProxy gs)
        {
            this.tm = tm;
            this.gs = gs;
            this.challengeName = challengeName;
            this.challengeData = challengeData;
            this.challengeState = challengeState;
        }

        //If the challenge is not special it is swappable for a different challenge as long as that challenge is in the 
        // "offered" state (not completable or claimable.)
        public bool IsSwappable()
        {
            // Special challenges are never swappable, whatever swaps are left.
            if (challengeData.IsSpecial) return false;

            DailyChallengeState cState = gs.GetDocument<DailyChallengeState>();
            return cState.IsSwappable(challengeState.challengeSlot, gs.tuning.dailychallenge);
        }

        //Receiving the reward is only possible at the "claimable" state.
        public bool IsClaimable()
        {
            var state = GetState();
            return state == DailyChallengeState.DailyChallengeStateEnum.Claimable;
        }

        //The state can change between the "offered" state and the "completable" state as it derives its state from 
        // the stat tracker.
        public DailyChallengeState.DailyChallengeStateEnum GetState()
        {
            AchievementStatTracker stattracker = gs.GetDocument<AchievementStatTracker>();
            DailyChallengeState.DailyChallengeStateEnum state = challengeState.GetState(gs.tuning.dailychallenge, stattracker);
            return state;
        }

        //Claims the general reward for the daily challenge.
        public GeneralReward ClaimChallengeReward()
        {
            //Explicit declaration required for Api call.
            TransformApi.ClaimDailyChallengeParams pm = new TransformApi.ClaimDailyChallengeParams { challengeName = challengeName };
            // The granted reward comes from the transform result, not from the GetReward preview.
            TransformApi.ClaimDailyChallengeResult ret = tm.DoTransformWithResult(TransformApi.ClaimDailyChallenge, pm);

            return ret.reward;
        }

        //Returns the reward for the IDailyChallengeInstance without claiming;
        public GeneralReward GetReward()
        {
            var rewards = gs.tuning.dailychallenge.RewardsDict[challengeData.RewardKey];
            var ap = new ApiParams();
            // The generator is seeded from the challenge's own seed, so repeated previews of the
            // same challenge build the reward from the same random state.
            ap.r = new dortelor.tech.hhRandom();
            // The preview leaves ids unconsumed, so viewing the reward does not use up what a real
            // claim would use.
            ap.consumeIds = false;
            ap.r.SetState(challengeState.GeneralRewardsSeed);
            ap.tuning = gs.tuning;
            return GeneralReward.CreateFromLadderReward(ap, null, rewards);
        }

        //Swaps the IDailyChallengeInstance for a different one.
        public IDailyChallengeInstance SwapChallenge()
        {
            // Dis/allow swapping challenges based on tuning.
            if (IsSwappable())
            {
                //Explicit declaration required for Api call.
                TransformApi.SkipChallengeParams pm = new TransformApi.SkipChallengeParams { challengeName = challengeName };
                // This instance still holds the swapped-out challenge; callers must use the
                // returned instance from here on.
                TransformApi.SkipChallengeResult ret = tm.DoTransformWithResult(TransformApi.SkipChallenge, pm);
                return new DailyChallenge(tm, ret.newChallenge.challengeName, ret.newChallenge, gs.tuning.dailychallenge.Challenges[ret.newChallenge.challengeName], gs);
            }
            else
                throw new System.Exception("Not Skippable");
        }

        //Returns the data necessary to view an IDailyChallengeInstance according to the tuning and game state based values.
        public DailyChallengeViewInstance GetVisualData()
        {
            // Uses the state captured when this instance was built, so Claimed does not refresh
            // until a new instance is created.
            var dailyChallengeState = challengeState;
            int delta = dailyChallengeState.GetDelta(challengeData, gs.GetDocument<AchievementStatTracker>());

            return new DailyChallengeViewInstance { IsSpecial = challengeData.IsSpecial,
                                                    Description = challengeData.DescriptionLocKey, 
                                                    YReplacementString = challengeData.YReplace, 
                                                    StatDelta = challengeData.StatDelta, 
                                                    CompleteFraction = System.Math.Min(delta, challengeData.StatDelta) + "/" + challengeData.StatDelta,
                                                    Claimed = dailyChallengeState.state == DailyChallengeState.DailyChallengeStateEnum.Claimed};
        }
    }
}
