/*
 * Holds per-user store offer state: completed and declined offer keys, active offers and offer
 * tree nodes. CreateOfferState registers an active offer with a back-dated last claim.
 * CanClaimOffer first checks the completed list, then the declined list, then an active offer's
 * timing through OfferState.CanClaim followed by a funds check. An offer that is not yet active is
 * judged only by its tuning time window.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UE = UnityEngine;
using System.Linq;
using JsonO = Newtonsoft.Json.JsonObjectAttribute;
using JsonP = Newtonsoft.Json.JsonPropertyAttribute;
using dortelor.tech;


namespace SportsData {
  public class StoreOfferState : Document {

    [JsonP] public List<string> completedOffers = new List<string>();
    [JsonP] public List<string> declinedOffers = new List<string>();
    [JsonP] public hhDictionary<string, OfferTreeState> activeTrees = new hhDictionary<string, OfferTreeState>();
    [JsonP] public hhDictionary<string, OfferState> activeOffers = new hhDictionary<string, OfferState>();

    // NOTE: Delay after a Tuning file increment to ensure claimablility due to (server - client) time offsets
    int EnsureClaimableSafety = 1;

    public void CreateOfferState(string offerKey, StoreOfferTuningData tuning, IRandom.State state, SportsTimeTicks startTime ) {

      var offerState = new OfferState();

      StoreOfferTuningData.OfferData offerData = tuning.OffersList[offerKey];

      offerState.timeOfferStarted = startTime;
      offerState.ClaimedCount = 0;
      // Back-dates the last claim so that lastTimeClaimed + Frequency = startTime -
      // EnsureClaimableSafety. This lets CanClaim's currentTime <= nextClaimTime test pass for a
      // repeating offer right at startTime.
      offerState.lastTimeClaimed = new SportsTimeTicks(startTime - new SportsTimeTicks(offerData.Frequency.Ticks) - EnsureClaimableSafety);
      // Stored as a JObject and read back as a WHState through generalRewardsSeed.
      offerState.randomSeed = JObject.FromObject(state);

      activeOffers.Add(offerKey, offerState);
    }

    public StoreOfferClaimResult CanClaimOffer(string offerKey, long currentTicks, StoreOfferTuningData tunningData, GameStateProxy gameState) {

      SportsTimeTicks currentTime = new SportsTimeTicks(currentTicks);
      
      // Order decides the result: completed beats declined, and declined beats an active offer.
      if (completedOffers.Contains(offerKey)) {
        return StoreOfferClaimResult.OfferClaimed;
      } else if ( declinedOffers.Contains(offerKey) ) {
        return StoreOfferClaimResult.OfferExpired;
      } else if (activeOffers.ContainsKey(offerKey)) {
        var offerData = activeOffers[offerKey];
        var tdata = tunningData.OffersList[offerKey];

        var claim = offerData.CanClaim(currentTime, tdata);

        // Funds are checked only when the timing already allows a claim. A null Price skips the
        // check.
        if (claim == StoreOfferClaimResult.OK) {
          var currency = gameState.GetDocument<UserData>().currency;
          if (tdata.Price != null && !currency.balance.SufficientFunds(tdata.Price)) {
            return StoreOfferClaimResult.InsufficientFunds;
          }
        }

        return claim;
      } else {
        // Indexes the tuning directly, so an offer key missing from OffersList throws here.
        StoreOfferTuningData.OfferData data = tunningData.OffersList[offerKey];

        if (data.IsHidden) {
          return StoreOfferClaimResult.OfferHidden;
        }

        // DateTime.MinValue leaves that side of the window open. OK_Unstarted means the offer is
        // claimable but no OfferState exists yet, so CreateOfferState comes before the claim.
        if ( ( data.EndTime == DateTime.MinValue || currentTime < data.EndTime ) &&
             ( data.StartTime == DateTime.MinValue || currentTime >= data.StartTime ) ) {
          return StoreOfferClaimResult.OK_Unstarted;
        }

        return StoreOfferClaimResult.InvalidTime;
      }
    }

    public bool HasOfferData(string offerKey) {
      return activeOffers.ContainsKey(offerKey);
    }

    /// <summary>
    /// Throws instead of returning null, so callers check HasOfferData first.
    /// </summary>
    public OfferState GetOfferData(string offerKey) {
      if (activeOffers.ContainsKey(offerKey)) {
        return activeOffers[offerKey];
      } else {
        throw new ArgumentException("Offer string Does not Exist: " + offerKey, "offerKey");
      }
    }

    [JsonO(MemberSerialization.OptIn)]
    public class OfferState {
      [JsonP]
      public SportsTimeTicks lastTimeClaimed;
      [JsonP]
      public SportsTimeTicks timeOfferStarted;
      [JsonP]
      public int ClaimedCount;
      [JsonP]
      public JObject randomSeed;

      [JsonP]
      public GeneralReward cachedReward;

      public IRandom.State generalRewardsSeed {
        get {
          // Null when no seed was stored.
          return randomSeed?.ToObject<hhRandom.WHState>();
        }
      }
      
      public StoreOfferClaimResult CanClaim(SportsTimeTicks currentTime, StoreOfferTuningData.OfferData data) {

        SportsTimeTicks endTime = new SportsTimeTicks(data.EndTime);
        SportsTimeTicks startTime = new SportsTimeTicks(data.StartTime);

        // Same open-ended window test as in CanClaimOffer, except that EndTime and StartTime are
        // first converted to SportsTimeTicks.
        if ((endTime.DateTime == DateTime.MinValue || currentTime < endTime) &&
          (startTime.DateTime == DateTime.MinValue || currentTime >= startTime)) {
          // Repeating offers cool down for Frequency after the last claim, and reaching exactly
          // nextClaimTime still counts as cooldown. Non-repeating offers expire OfferLimit after
          // timeOfferStarted: with a 1-day limit, an offer started on day 0 is expired from day 1
          // onward.
          if (data.Repeat) {
            SportsTimeTicks nextClaimTime = new SportsTimeTicks(lastTimeClaimed + new SportsTimeTicks(data.Frequency.Ticks));
            if (currentTime <= nextClaimTime) {
              return StoreOfferClaimResult.OfferOnCoolDown;
            }
          }
          else {
            var coolDown = new SportsTimeTicks(timeOfferStarted + new SportsTimeTicks(data.OfferLimit.Ticks));
            if (currentTime >= coolDown) {
              return StoreOfferClaimResult.OfferExpired;
            }
          }
          return StoreOfferClaimResult.OK;
        } else {
          return StoreOfferClaimResult.InvalidTime;
        }
      }
    }

    [JsonO(MemberSerialization.OptIn)]
    public class OfferTreeState {
      [JsonP]
      public SportsTimeTicks NodeStarted;
      [JsonP]
      public bool Purchased;
    };

  }
}
