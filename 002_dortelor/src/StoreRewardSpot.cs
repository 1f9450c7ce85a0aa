using UnityEngine;

/// <summary>
/// One place of an offer's reward layout, with a view for each kind of reward it can show: a card
/// pack, premium or standard currency, or a card.
/// </summary>
public class StoreRewardSpot : MonoBehaviour
{
	public CardPackRewardView CardPackView;
	public GameObject PremiumCurrencyReward;
	public GameObject StandardCurrencyReward;
	public CardProxy Card;
}
