/*
 * Tuning for daily challenges: challenge definitions by name, challenge names per item rank, and
 * per-day groups of challenge instances with rank distributions. It also holds the active group
 * name, rewards, a daily swap count and a frequency.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using dortelor.tech;

namespace SportsData
{
	/// <summary>
	/// OptIn limits serialization of this class to members marked JsonProperty. The nested classes
	/// are separate types without that attribute, so their public fields follow default member
	/// serialization.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class DailyChallengeTuningData
	{		
		public class DailyChallenge
		{
			public AchievementStat StatKey;
			public string StatPath;
			public int StatDelta;
			public string DescriptionLocKey;
			public string YReplace;
			public string RewardKey;
			public bool IsSpecial;
		}

		public class ChallengeInstance
		{
			public string	ChallengeName;
			public ItemRanksDict<int> RankDistribution;
		}

		[JsonProperty]
		public SortedDictionary<string, DailyChallenge> Challenges;

		[JsonProperty]
		public SortedDictionary<ItemRank, List<string> > RankedChallenges;

		[JsonProperty]
		public SortedDictionary<string, List<ChallengeInstance>> DayChallengesGroup;

		[JsonProperty]
		public string ActiveDayChallengeGroup;

		[JsonProperty]
		public hhDictionary<string, LadderReward> RewardsDict;

		[JsonProperty]
		public int		SwapsPerDay;
		[JsonProperty]
		public TimeSpan	Frequency;
	}
}
