/*
 * Opt-in serialized welcome-flow settings: a tutorial-skip flag, a sequence tutorial key, an
 * ordered list of moments, the interactive tutorials and the rewards.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData {
	[JsonObject( MemberSerialization.OptIn )]
	public class WelcomeFlow {
		[JsonProperty] public bool ShowTutorialSkip;
		[JsonProperty] public String SequenceTutorialKey;
		[JsonProperty] public List<MatchFlowData.Moment> interactiveTutorialsMomentOrder;
		
		[JsonProperty]
		public InteractiveTutorials interactiveTutorials
		{
			get;
			set;
		}
		
		[JsonProperty]
		public RewardDataDict rewards
		{
			get;
			set;
		}
	}
}
