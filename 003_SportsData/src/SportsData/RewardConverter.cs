/*
 * Picks the concrete reward class from the JSON object's RewardType string and returns a new,
 * empty instance to the JsonCreationConverter base.
 */
using System;
using SportsData;
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SportsData
{
public class RewardConverter : JsonCreationConverter<RewardData>
{
	protected override RewardData Create(Type objectType, JObject jObject )
	{
		string rewardType = (string)jObject.Property("RewardType");
		switch (rewardType)
		{
			case "Currency":
				return new CurrencyRewardData();
                case "Cards":
                    return new CardsRewardData();
                case "CardPack":
                    return new CardPackRewardData();
                case "Energy":
                    return new EnergyRewardData();
                case "Player":
                    return new PlayerRewardData();
                case "NoReward":
                    return new NoRewardData();
			// Matching is exact and case-sensitive, so a differently cased or unlisted type
			// throws; a new reward subclass needs a case here.
			default:
				throw new ApplicationException(string.Format( ">>>> The given {0} type {1} is not supported!", "RewardType", rewardType ) );
		}
	}
	/// <summary>
	/// Serializing a RewardData through this converter always fails; it supports reading only.
	/// </summary>
	public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer ) { throw new NotSupportedException(); }
}
}
