/*
 * Two event payloads extending LongLivedEventData that share source, team, id, claimed flag,
 * reward, creation value, type and revision fields; the video variant differs only by an added
 * VideoHash string.
 */
namespace Sky {
    public class ThirdPartyRewardEventData : LongLivedEventData
    {
        public string ThirdPartySource;
        public string TeamID;
        
        public string _id;
        public bool Claimed;
        public SportsData.RewardData Reward;
        public double Creation;
        public string Type;
        public string _rev;        
    }

    public class ThirdPartyVideoValidationData : LongLivedEventData
    {
        public string ThirdPartySource;
        public string TeamID;
        
        public string _id;
        /// <summary>
        /// Only field this class has beyond those it shares with ThirdPartyRewardEventData.
        /// </summary>
        public string VideoHash;
        public bool Claimed;
        public SportsData.RewardData Reward;
        public double Creation;
        public string Type;
        public string _rev;
    }
}
