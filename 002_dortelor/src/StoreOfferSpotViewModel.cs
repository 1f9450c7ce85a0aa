/*
 * Lays out one GeneralReward across a fixed array of reward spots. A bundle reward shows only a
 * card pack in the first spot and stops. Otherwise spots are filled in order: gold, cash, template
 * cards, player cards, then boost cards, with one index shared across all of them. Each child
 * object it turns on is added to _RecycleActives, and each docked card proxy is added to
 * _CardProxies, so Clear can hide them and return the docked cards. Clear hides those children and
 * each spot's CardPackView but leaves the spot objects themselves active.
 */
using ClientInterfaces;
using SportsData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreOfferSpotViewModel : ViewModelBase<GeneralReward>
{
    #region Serialized Fields
    [SerializeField]
    StoreRewardSpot[] Spots;
    [SerializeField]
    CardTypes.CardSize cardSize;
    #endregion

    /// <summary>
    /// Created lazily by GenerateRewards; holds proxies whose docked cards Clear hands back.
    /// </summary>
    private List<CardProxy> _CardProxies;

    protected override void OnSetup(GeneralReward model)
    {
        GenerateRewards();
    }

	/// <summary>
	/// Child objects turned on by GenerateRewards, hidden again by Clear.
	/// </summary>
	List<GameObject> _RecycleActives = new List<GameObject>();
    public override void Clear()
    {
        base.Clear();

        // Docked cards are returned before the list is emptied, so no proxy keeps a card after
        // Clear.
        if (_CardProxies != null)
        {
            foreach (var proxy in _CardProxies)
                proxy.ReturnDockedCardToManager();

            _CardProxies.Clear();
        }

		foreach (var item in _RecycleActives) {
			item.SetActive (false);
		}

        if (Spots != null)
        {
            foreach (var spot in Spots)
            {
                if (spot != null && spot.CardPackView != null)
                {
                    spot.CardPackView.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// NumberOfRewards only feeds the assert; if there are fewer spots than rewards, indexing Spots
    /// past its end throws. Example: 100 gold, 0 cash and 2 template cards fill spot 0 with gold
    /// and spots 1 and 2 with cards.
    /// </summary>
    private void GenerateRewards()
    {
        int NumberOfRewards = Model.GetNumberOfRewards();

        if (Spots != null)
        {
            Debug.Assert(Spots.Length >= NumberOfRewards, "Not enough spots to show all the rewards in this offer");
            int Index = 0;
            StoreRewardSpot desiredSpot;

            // Bundle rewards use only spot 0: its CardPackView if assigned, otherwise the child
            // named "GO_CardPack". Both paths return.
            if (Model.BundleType != null) // if it's a pack type then just show a card back and that's it
            {
                desiredSpot = Spots[Index];
                Spots[Index].gameObject.SetActive(true);

                if (desiredSpot.CardPackView != null)
                {
                    desiredSpot.CardPackView.gameObject.SetActive(true);
                    desiredSpot.CardPackView.SetPackType(Model.BundleType);
                    return;
                }
                else
                {
					var CardPackRewardView = Spots[Index].transform.FindChild("GO_CardPack").gameObject;
					var cardPackViewComponent = CardPackRewardView.GetComponent<CardPackRewardView> ();
                    if(cardPackViewComponent != null)
                    {
						cardPackViewComponent.SetPackType (Model.BundleType);
                        CardPackRewardView.SetActive(true);
						_RecycleActives.Add (CardPackRewardView);
                    }

                    return;
                }
            }

            // Every card is docked with the large prefab at the serialized cardSize.
            var cardParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, cardSize);

            //show the gold or coin always to the player top middle as the offer description says
            if (Model.Currency != null)
            {
                // A currency takes a spot only if its key is present and its amount is above zero.
                if (Model.Currency.ContainsKey(CurrencyType.Gold) && Model.Currency[CurrencyType.Gold] > 0)
                {
                    Spots[Index].gameObject.SetActive(true);
                    // Post-increment picks the current spot and moves the shared index on to the
                    // next one.
                    desiredSpot = Spots[Index++];

                    var goldCoins = desiredSpot.PremiumCurrencyReward.GetComponent<CurrencyRewardView>();
                    if (goldCoins != null)
                    {
                        goldCoins.gameObject.SetActive(true);
						_RecycleActives.Add (goldCoins.gameObject);
                        goldCoins.SetAmount(Model.Currency[CurrencyType.Gold]);
                    }
                }
                if (Model.Currency.ContainsKey(CurrencyType.Cash) && Model.Currency[CurrencyType.Cash] > 0)
                {
                    Spots[Index].gameObject.SetActive(true);
                    desiredSpot = Spots[Index++];

                    var cashCoins = desiredSpot.StandardCurrencyReward.GetComponent<CurrencyRewardView>();
                    if (cashCoins != null)
                    {
                        cashCoins.gameObject.SetActive(true);
						_RecycleActives.Add (cashCoins.gameObject);
                        cashCoins.SetAmount(Model.Currency[CurrencyType.Cash]);
                    }
                }
            }

            if(Model.TemplateCardIDs != null)
            {
                foreach (var templateCardID in Model.TemplateCardIDs)
                {
                    if (_CardProxies == null)
                        _CardProxies = new List<CardProxy>();

                    Spots[Index].gameObject.SetActive(true);
                    // The spot is consumed even when it has no card proxy.
                    desiredSpot = Spots[Index++];

                    var proxy = desiredSpot.Card;

                    if (proxy != null)
                    {
                        proxy.DockTemplateCard(templateCardID, cardParams);
                        proxy.gameObject.SetActive(true);
						_RecycleActives.Add (proxy.gameObject);
                        _CardProxies.Add(proxy);
                    }
                }
            }

            if (Model.PlayerCards != null)
            {
                if (_CardProxies == null)
                    _CardProxies = new List<CardProxy>();

                for (int i = 0, count = Model.PlayerCards.Count; i < count; i++)
                {
                    Spots[Index].gameObject.SetActive(true);
                    desiredSpot = Spots[Index++];

                    // Player and boost cards are docked, shown, then refreshed, and recorded for
                    // Clear.
                    desiredSpot.Card.DockCard(Model.PlayerCards[i], cardParams);
                    desiredSpot.Card.gameObject.SetActive(true);
                    desiredSpot.Card.RefreshCardView();
					_RecycleActives.Add (desiredSpot.Card.gameObject);
                    _CardProxies.Add(desiredSpot.Card);
                }
            }

            if (Model.BoostCards != null)
            {
                if (_CardProxies == null)
                    _CardProxies = new List<CardProxy>();

                for (int i = 0, count = Model.BoostCards.Count; i < count; i++)
                {
                    Spots[Index].gameObject.SetActive(true);
                    desiredSpot = Spots[Index++];

                    desiredSpot.Card.DockCard(Model.BoostCards[i], cardParams);
                    desiredSpot.Card.gameObject.SetActive(true);
                    desiredSpot.Card.RefreshCardView();
					_RecycleActives.Add (desiredSpot.Card.gameObject);
                    _CardProxies.Add(desiredSpot.Card);
                }
            }
        }
    }

    /// <summary>
    /// Editor gizmo: a green box at each spot, scaled by the length of its local scale; scale
    /// (1,1,1) has length about 1.732, times (6,16,1) gives about 10.4 by 27.7 by 1.7.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;

        if (Spots != null)
        {
            for (int i = 0; i < Spots.Length; i++)
            {
                if (Spots[i] != null)
                {
                    Gizmos.DrawCube(Spots[i].transform.position, 
                        Spots[i].transform.localScale.magnitude * (Vector3.one + Vector3.up * 15 + Vector3.right * 5));
                }
            }
        }
    }
}
