using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using dortelor.tech;

#if UNITY_5_4_OR_NEWER
using UnityEngine;
using SportsData.Util;
#endif

namespace SportsData
{

    [JsonObject(MemberSerialization.OptIn)]
    public class StoreOfferTuningData
    {
        [JsonProperty]
        public hhDictionary<string, OfferTree> OffersTree;
        [JsonProperty]
        public SortedDictionary<string, OfferData> OffersList;
        [JsonProperty]
        public hhDictionary<string, OfferView> OfferViewsList;
        [JsonProperty]
        public hhDictionary<string, LadderReward> RewardsList;

        [JsonObject(MemberSerialization.OptIn)]
        public class OfferData
        {
            [JsonProperty]
            public bool Repeat;
            [JsonProperty]
            public DateTime StartTime;
            [JsonProperty]
            public DateTime EndTime;
            [JsonProperty]
            public TimeSpan Frequency;
            [JsonProperty]
            public TimeSpan OfferLimit;
            [JsonProperty]
            public string Reward;
            [JsonProperty]
            public string IAPStoreItem;
            [JsonProperty]
            public string StoreTab;
            [JsonProperty]
            public string OfferTitle;
            [JsonProperty]
            public string OfferDesc;
            [JsonProperty]
            public string NotifMsg;
            [JsonProperty]
            public string PackView;
            [JsonProperty]
            public int Priority;
            [JsonProperty]
            public CurrencyDict Price;
            [JsonProperty]
            public string TounamentId;
            [JsonProperty]
            public bool IsHidden;
        }

        public class AtlasImage
        {
            public string AtlasName;
            public string ImageName;

            public AtlasImage(string atlasName, string imageName)
            {
                AtlasName = atlasName;
                ImageName = imageName;
            }
        }

        public class PoolDisplayOptions
        {
            public bool ShowEvolved = true;
            public string AnimationName;
            public float CardSpawnDelay;
            public int VisibleCardCount;
            public bool AnimationHandlesPosition;
            public bool Crossfade;
            public ItemRanksDict<int> RankDistribution;
            public float AnimationStartOffset;
            public List<string> AnimationInOut;
            public float BoostLevel = 1.0f;
        }

        public class OfferView
        {
            [JsonProperty]
            public bool JoinedPack;
            [JsonProperty]
            public PoolDisplayOptions PoolAnimation;
            [JsonProperty]
            public float Width;
            [JsonProperty]
            public float ButtonWidth;
            [JsonProperty]
            public List<byte> FrameColor;
            [JsonProperty]
            public string BuyButtonText;
            [JsonProperty]
            public string SaleDesc;
            [JsonProperty]
            public string Title;
            [JsonProperty]
            public AtlasImage BackgroundImage;
            [JsonProperty]
            public bool ShowSeal;
            [JsonProperty]
            public bool ShowStars;
            [JsonProperty]
            public bool ShowRays;
            [JsonProperty]
            public bool ShowSparkle;
            [JsonProperty]
            public string ExpiredOfferLoc;
            [JsonProperty]
            public string Notice;
        }

        public class OfferTree
        {
            [JsonProperty]
            public string OfferName;
            [JsonProperty]
            public string PurchasedOfferName;
            [JsonProperty]
            public TimeSpan PurchasedDelay;
            [JsonProperty]
            public string NotPurchasedOfferName;
            [JsonProperty]
            public TimeSpan NotPurchasedDelay;
        }
    }
}
