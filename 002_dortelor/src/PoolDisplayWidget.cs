using System.Collections;
using System.Collections.Generic;
using dalnevex.soccer;
using SportsData;
using UnityEngine;

/// <summary>
/// Shows the cards an offer's reward can give: the reward (a StoreOfferTuningData reward, or the
/// reward of an app store item) names its cards by template; they are docked into the widget's
/// card slots one after another (CardSpawnDelay apart), at most VisibleCardCount of them, and the
/// options' animation is played. The offer's tournament only changes where the cards are shown,
/// not the cards.
/// </summary>
public class PoolDisplayWidget : MonoBehaviour
{
	[SerializeField] private CardProxy[] cardSlots = new CardProxy[0];
	[SerializeField] private CardTypes.CardSize cardSize = CardTypes.CardSize.Small;
	[SerializeField] private Animation poolAnimation;

	private Coroutine _display;

	public void DisplayItems(string poolId, StoreOfferTuningData.PoolDisplayOptions options, string tournamentId)
	{
		ResetAnimation();

		List<string> templateIds = GetTemplateIds(poolId);
		int count = Mathf.Min(templateIds.Count, cardSlots.Length);
		if (options != null && options.VisibleCardCount > 0)
		{
			count = Mathf.Min(count, options.VisibleCardCount);
		}

		if (isActiveAndEnabled)
		{
			_display = StartCoroutine(Display(templateIds, count, options));
		}
	}

	private IEnumerator Display(List<string> templateIds, int count, StoreOfferTuningData.PoolDisplayOptions options)
	{
		if (poolAnimation != null && options != null && !string.IsNullOrEmpty(options.AnimationName))
		{
			poolAnimation.Play(options.AnimationName);
		}

		CardTypes.CardInitParams initParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, cardSize, false);
		for (int i = 0; i < count; i++)
		{
			if (i > 0 && options != null && options.CardSpawnDelay > 0f)
			{
				yield return new WaitForSeconds(options.CardSpawnDelay);
			}
			cardSlots[i].gameObject.SetActive(true);
			cardSlots[i].DockTemplateCard(templateIds[i], initParams);
		}
		_display = null;
	}

	/// <summary>
	/// Stops the display and gives the shown cards back.
	/// </summary>
	public void ResetAnimation()
	{
		if (_display != null)
		{
			StopCoroutine(_display);
			_display = null;
		}
		foreach (CardProxy slot in cardSlots)
		{
			if (slot != null)
			{
				slot.ReturnDockedCardToManager();
				slot.gameObject.SetActive(false);
			}
		}
	}

	private static List<string> GetTemplateIds(string poolId)
	{
		List<string> ids = new List<string>();
		ITuningData tuning = Manager<GameStateManager>.Instance.tuning;
		LadderReward reward = null;
		IAPStoreItem iapItem;
		if (tuning.storeoffers.RewardsList == null || !tuning.storeoffers.RewardsList.TryGetValue(poolId, out reward))
		{
			if (tuning.prices.IAPStoreItems.TryGetValue(poolId, out iapItem))
			{
				reward = iapItem.Reward;
			}
		}

		if (reward != null && reward.Cards != null)
		{
			foreach (LadderRewardCard card in reward.Cards)
			{
				if (card.ById != null && !string.IsNullOrEmpty(card.ById.Id))
				{
					ids.Add(card.ById.Id);
				}
				else if (card.ByPool != null && !string.IsNullOrEmpty(card.ByPool.TemplateId))
				{
					ids.Add(card.ByPool.TemplateId);
				}
			}
		}
		return ids;
	}
}
