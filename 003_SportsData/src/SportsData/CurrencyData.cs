/*
 * Keeps a team's currency balance as a map from currency type to an integer amount, and applies
 * additions, subtractions and whole replacements to it. Each change first builds `prev` from the
 * current balance and then updates the balance. Add and subtract also record Earn or Spend stats
 * on the AchievementStatTracker document. Every change can raise the static change event and an
 * optional per-call callback, each given the team id, the previous balance and the current
 * balance. AnalyticsEventSink and AnalyticsEventSource build such callbacks, which report
 * per-currency deltas and balances to Analytics. For purchase or IAP event info, the callback also
 * sends a second typed event once the required parameters are present.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using dortelor.tech;

namespace SportsData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CurrencyData
    {
        /// <summary>
        /// Static, so it is shared by every CurrencyData instance. CurrencyBalanceChanged raises it
        /// with the team id, the previous-balance dictionary and the live balance object.
        /// </summary>
        public static event Action<string, CurrencyDict, CurrencyDict> onCurrencyBalaceChanged;
		
        public CurrencyData ()
        {
            // Starts with an empty dictionary, so the balance is not null even when the JSON never
            // supplies a "balance" property.
            balance = new CurrencyDict();
        }

        [JsonProperty]
        public CurrencyDict balance { get; private set; }


        /// <summary>
        /// Reads tokens until it meets an EndObject at this level and assigns the balance when a
        /// "balance" property name appears. The result starts from the constructor's empty balance,
        /// so a missing property yields an empty dictionary.
        /// </summary>
        public static CurrencyData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            CurrencyData resultValue = new CurrencyData();

            while (reader.Read()) {
                if (reader.TokenType == JsonToken.PropertyName) {
                    switch ((string)reader.Value) {
                        case "balance":
                            resultValue.balance = CurrencyDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                    }
                } else if (reader.TokenType == JsonToken.EndObject) {
                    break;
                } 
            }
            
            return resultValue;
        }

        /// <summary>
        /// The returned closure captures sinkOrSource, reason and eventInfoFunc. The event name is
        /// "economy.&lt;sinkOrSource&gt;.&lt;reason&gt;", so a sink with reason "shop" sends
        /// "economy.sink.shop".
        /// </summary>
        static System.Action<string, CurrencyDict, CurrencyDict> AnalyticsEvent(string sinkOrSource, string reason, Func<Analytics_EventInfo> eventInfoFunc)
        {
            return (string teamid, CurrencyDict prev, CurrencyDict curr) => {
                // Walks every currency index below CurrencyType.Count and treats absent entries as
                // 0. For example, prev Standard 100 and curr Standard 70 add "StandardDelta" =
                // -30, while unchanged currencies add no data.
                for (var i=0; i<(int)CurrencyType.Count; ++i) {
                    var delta = curr.get((CurrencyType)i, 0) - prev.get((CurrencyType)i, 0);
                    if (delta != 0) {
                        Analytics.AddEventDataInt(((CurrencyType)i) + "Delta", delta);
                    }
                }
                Analytics_EventInfo eventInfo = null;
                if ( eventInfoFunc != null ) {
                    // eventInfoFunc runs once per callback, and its result feeds both the default
                    // event and the typed event below.
                    eventInfo = eventInfoFunc.Invoke();                    
                    AddAnalyticsEventData( eventInfo );
                }
                Analytics.SendEventWithDefaults ("economy." + sinkOrSource + "." + reason);
                
                // Runs after the default event and sets user properties to the current Premium and
                // Standard amounts as strings, using 0 when a currency is absent.
                Dictionary<string, string> analyticsUserProperties = new Dictionary<string, string>();
                analyticsUserProperties.Add("premiumbalance",  curr.get(CurrencyType.Premium, 0).ToString() );
                analyticsUserProperties.Add("standardbalance",  curr.get(CurrencyType.Standard, 0).ToString() );
                Analytics.UpdateUserProperties(analyticsUserProperties);
                
                // Only PurchaseEvent and IAPEvent info send a second event under the same name
                // with the info's event type, and only when ValidateEventInfoParams passes.
                // CustomEvent sends nothing more.
                if ( eventInfo != null ) {
                    switch( eventInfo.eventType ) {
                        case Analytics.AnalyticEventType.PurchaseEvent: {
                            if ( ValidateEventInfoParams( eventInfo.stringDataParams, eventInfo.intDataParams, eventInfo.eventType ) ) {
                                AddAnalyticsEventData( eventInfo );
                                var analyticsEventType = eventInfo.eventType;
                                Analytics.SendEvent( "economy." + sinkOrSource + "." + reason, 0, 0, analyticsEventType );
                            }
                            else {
                                Debug.Assert( false, "Attempting to send Purchase event without missing params" );
                            }
                            break;
                        }
                        case Analytics.AnalyticEventType.IAPEvent: {
                            if ( ValidateEventInfoParams( eventInfo.stringDataParams, eventInfo.intDataParams, eventInfo.eventType ) ) {
                                AddAnalyticsEventData( eventInfo );
                                var analyticsEventType = eventInfo.eventType;
                                Analytics.SendEvent( "economy." + sinkOrSource + "." + reason, 0, 0, analyticsEventType );
                            }
                            else {
                                Debug.Assert( false, "Attempting to send IAP event without missing params" );
                            }
                            break;
                        }
                        case Analytics.AnalyticEventType.CustomEvent:
                            break;
                    }
                }
            };
		}
		
		
		/// <summary>
		/// Checks only that keys exist, not their values. A purchase needs the strings "currency"
		/// and "cost" plus the int "quantity". An IAP needs the strings "currency0", "itemName" and
		/// "cost" plus the ints "amount0" and "itemCount". Any other event type asserts and returns
		/// false.
		/// </summary>
		static bool ValidateEventInfoParams(hhDictionary<string, string>	stringParams, hhDictionary<string, int> intParams, Analytics.AnalyticEventType eventType )
		{
			bool isValid = false;
			switch( eventType )
			{
				case Analytics.AnalyticEventType.PurchaseEvent: {
					if ( 	stringParams.ContainsKey( "currency" )
						&&	stringParams.ContainsKey( "cost" )
						&&	intParams.ContainsKey( "quantity" ) )
					{
						isValid = true;
					}		
					break;
				}
				case Analytics.AnalyticEventType.IAPEvent: {
								if ( 	stringParams.ContainsKey( "currency0" )
						&&	stringParams.ContainsKey( "itemName" )
						&&	stringParams.ContainsKey( "cost" )
						&&	intParams.ContainsKey( "amount0" )
						&&	intParams.ContainsKey( "itemCount" ) )
					{
						isValid = true;
					}
					break;
				}
				default: {
					Debug.Assert( false, "Invalid event type for ValidateEventInfoStringParam. eventType: " + eventType );
					isValid = false;
					break;
				}
			}
			return isValid;
		}
		
		
		/// <summary>
		/// Queues every string parameter, then every int parameter, as data for the next Analytics
		/// send.
		/// </summary>
		static void AddAnalyticsEventData( Analytics_EventInfo eventInfo )
		{
			foreach( var kvpair in eventInfo.stringDataParams ) {
				Analytics.AddEventDataString(kvpair.Key, kvpair.Value);
			}
			foreach( var kvpair in eventInfo.intDataParams ) {
				Analytics.AddEventDataInt(kvpair.Key, kvpair.Value);
			}
		}

        /// <summary>
        /// Builds a callback that reports currency leaving the balance, under the "sink" event
        /// prefix.
        /// </summary>
        public static Action<string, CurrencyDict, CurrencyDict> AnalyticsEventSink(string reason, Func<Analytics_EventInfo> eventInfoFunc = null)
        {
            return AnalyticsEvent("sink", reason, eventInfoFunc);
        }

        /// <summary>
        /// Builds a callback that reports currency entering the balance, under the "source" event
        /// prefix.
        /// </summary>
        public static Action<string, CurrencyDict, CurrencyDict> AnalyticsEventSource(string reason, Func<Analytics_EventInfo> eventInfoFunc = null)
        {
            return AnalyticsEvent("source", reason, eventInfoFunc);
        }

        // intended to be used by test harness; this is not generally a good idea
        // as it will bypass many of our checks for sane currency transactions
        internal void SetBalance(string teamid, CurrencyDict balance, bool fireChangedEvent, Action<string, CurrencyDict, CurrencyDict> onCurrencyBalaceChangedOneShot)
        {
            // prev is built before the replacement, so both notifications receive the old amounts
            // alongside the new balance.
            CurrencyDict prev = new CurrencyDict(this.balance);
            this.balance = new CurrencyDict(balance);
            if (fireChangedEvent) {
                // The static event fires before the one-shot callback, and both receive the same
                // prev and new balance.
                CurrencyBalanceChanged(teamid, prev, this.balance);
            }
            if (onCurrencyBalaceChangedOneShot != null) {
                onCurrencyBalaceChangedOneShot(teamid, prev, this.balance);
            }
        }
        
        /// <summary>
        /// Adds the change, then raises the Currency/Earn/&lt;type&gt; stat by each entry's amount,
        /// fetching the tracker per entry. Because prev is built before the in-place AddCurrency,
        /// it is what listeners and the analytics callback receive as the old amounts.
        /// </summary>
        internal void AddToBalance(GameStateData state, ApiParams apiParams, CurrencyDict currencyChange, bool fireChangedEvent = true, Action<string, CurrencyDict, CurrencyDict> analytics = null)
        {
            CurrencyDict prev = new CurrencyDict(balance);
            balance.AddCurrency(currencyChange);
            foreach (var change in currencyChange) {
              var tracker = state.GetDocument<AchievementStatTracker>(apiParams);
              tracker.IncrementStat(change.Value, AchievementStat.Complete, "Currency", "Earn", change.Key.ToString());
            }
            if (fireChangedEvent) {
                CurrencyBalanceChanged(state._id, prev, balance);
            }
            if (analytics != null) {
                analytics(state._id, prev, balance);
            }
        }
        
        /// <summary>
        /// No funds check happens here, so callers that must not drive a currency below zero need
        /// to call SufficientFunds first. Each entry raises the Currency/Spend/&lt;type&gt; stat by
        /// its amount.
        /// </summary>
        internal void SubtractFromBalance(GameStateData state, ApiParams apiParams, CurrencyDict currencyChange, bool fireChangedEvent = true, Action<string, CurrencyDict, CurrencyDict> analytics = null)
        {
            CurrencyDict prev = new CurrencyDict(balance);
            balance.SubtractCurrency(currencyChange);
            foreach (var change in currencyChange) {
              var tracker = state.GetDocument<AchievementStatTracker>(apiParams);
              tracker.IncrementStat(change.Value, AchievementStat.Complete, "Currency", "Spend", change.Key.ToString());
            }
            if (fireChangedEvent) {
                CurrencyBalanceChanged(state._id, prev, balance);
            }
            if (analytics != null) {
                analytics(state._id, prev, balance);
            }
        }
        
        /// <summary>
        /// The event is raised only when it has subscribers.
        /// </summary>
        void CurrencyBalanceChanged(string teamid, CurrencyDict previousBalance, CurrencyDict newBalance)
        {
            if (onCurrencyBalaceChanged != null) {
                onCurrencyBalaceChanged(teamid, previousBalance, newBalance);
            }
        }
    }
    
	/// <summary>
	/// A dictionary sorted by currency type; code throughout reads missing types as 0 via get(type,
	/// 0).
	/// </summary>
	public class CurrencyDict : hhSortedDictionary<CurrencyType, int>
	{
		public CurrencyDict()
			: base()
		{
		}


        public CurrencyDict(CurrencyDict source)
            : base(source)
        {
		}
		
        public static CurrencyDict ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Delegates to the shared dictionary deserializer, with currency types as keys and
            // ints as values.
            return JsonDeserializer.DeserializeDictionaryType<CurrencyDict, CurrencyType, int>(reader, objectType, existingValue, serializer, null);
        }



        /// <summary>
        /// Cost entries of 0 are skipped, and a negative amount can never fail the comparison. For
        /// example, balance {Standard:50} against cost {Standard:60, Premium:0} returns false
        /// because 50 &lt; 60.
        /// </summary>
        public bool SufficientFunds(CurrencyDict cost)
        {
            foreach (var kv in cost.Keys) {
                var amount = cost[kv];
                if (amount != 0) {
                    if (this.get(kv, 0) < amount) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A missing key is inserted as 0 before adding, so the dictionary gains every key in the
        /// change, even one whose amount is 0.
        /// </summary>
        public void AddCurrency(CurrencyDict currencyChange)
        {
            foreach (var kv in currencyChange.Keys) {
                if (!this.ContainsKey(kv)) {
                    this.Add(kv, 0);
                }
                this[kv] += currencyChange[kv];
            }
        }
        
        /// <summary>
        /// Same key handling as AddCurrency, but subtracts, so an amount larger than the held value
        /// leaves a negative entry.
        /// </summary>
        public void SubtractCurrency(CurrencyDict currencyChange)
        {
            foreach (var kv in currencyChange.Keys) {
                if (!this.ContainsKey(kv)) {
                    this.Add(kv, 0);
                }
                this[kv] -= currencyChange[kv];
            }
        }
        
        /// <summary>
        /// Removes every zero entry among the types below Count, and returns true when nothing
        /// remains. For example, {Standard:0} becomes empty and returns true, while {Standard:0,
        /// Premium:5} keeps Premium and returns false.
        /// </summary>
        public bool Compact()
        {
            var keys = this.Keys;
            for (int i=0; i<(int)CurrencyType.Count; ++i) {
            	int val = 0;
            	var ct = (CurrencyType)i;
            	if (this.TryGetValue(ct, out val)) {
            		if (val == 0) {
            			Remove(ct);
            		}
            	}
            }
            return Count == 0;
        }
	}
	
	[JsonObject(MemberSerialization.OptIn)]
	public class CurrencyItemData: InventoryItemData
	{
		/// <summary>
		/// Registers the item as InventoryItemType.Currency through the base constructor and stores
		/// which currency it is and how much.
		/// </summary>
		public CurrencyItemData(CurrencyType ctype, int amount) : base(InventoryItemType.Currency)
		{
			_ctype = ctype;
			_amount = amount;
		}
		
        [JsonProperty]
        public int _amount { get; internal set; }
        
        [JsonProperty]
        public CurrencyType _ctype { get; internal set; }
	}
}
