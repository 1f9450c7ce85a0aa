using dalnevex.soccer;
using SportsData;
using UnityEngine;

/// <summary>
/// A place a card view docks in: docking a card data gets a view from the CardManager and puts it
/// under the proxy; a view can also be moved in from another proxy. The docked view is given
/// back to the manager with ReturnDockedCardToManager, or let go (left where it is) with
/// ReleaseDockedCard.
/// </summary>
public class CardProxyBase : ScrollItemBehavior, ICardProxy
{
	/// <summary>
	/// Where docked views sit; the proxy itself when unset.
	/// </summary>
	[SerializeField] protected Transform dockParent;

	protected BaseCardViewProxy dockedCard;

	protected Transform DockParent
	{
		get { return dockParent != null ? dockParent : transform; }
	}

	public PlayerCardView DockCard(PlayerData p, CardTypes.CardInitParams initParams)
	{
		return DockCard((InventoryItemData)p, initParams) as PlayerCardView;
	}

	/// <summary>
	/// Gives back the view docked so far and docks a new view of the item.
	/// </summary>
	public BaseCardViewProxy DockCard(InventoryItemData item, CardTypes.CardInitParams initParams)
	{
		ReturnDockedCardToManager();
		if (item == null)
		{
			return null;
		}

		BaseCardViewProxy view = CardManager.Instance.GetCard(item, initParams);
		if (view != null)
		{
			Attach(view);
		}
		return view;
	}

	/// <summary>
	/// Moves an existing view in and sizes it.
	/// </summary>
	public void DockCard(BaseCardViewProxy card, CardTypes.CardSize size)
	{
		DockCard(card);
		card.SetSize(size);
	}

	/// <summary>
	/// Moves an existing view in, keeping its size.
	/// </summary>
	public void DockCard(BaseCardViewProxy card)
	{
		if (dockedCard != null && dockedCard != card)
		{
			ReturnDockedCardToManager();
		}
		Attach(card);
	}

	/// <summary>
	/// Docks a new card made from the player template with this id.
	/// </summary>
	public PlayerCardView DockTemplateCard(string templateCardId, CardTypes.CardInitParams initParams)
	{
		PlayerData player = GameStateManager.Instance.tuning.playerdb.CreatePlayerInstance(templateCardId);
		return DockCard(player, initParams);
	}

	protected virtual void Attach(BaseCardViewProxy card)
	{
		dockedCard = card;
		card.transform.SetParent(DockParent, false);
		RectTransform rect = card.RectTransform();
		if (rect != null)
		{
			rect.anchoredPosition3D = Vector3.zero;
		}
		card.gameObject.SetActive(true);
	}

	public void ReturnDockedCardToManager()
	{
		if (dockedCard != null)
		{
			CardManager.Instance.ReturnCard(dockedCard);
			dockedCard = null;
		}
	}

	/// <summary>
	/// The proxy forgets its view; the view stays where it is, for another proxy to take.
	/// </summary>
	public void ReleaseDockedCard()
	{
		dockedCard = null;
	}

	public BaseCardViewProxy GetDockedCard()
	{
		return dockedCard;
	}

	GameObject ICardProxy.GetDockedCard()
	{
		return dockedCard != null ? dockedCard.gameObject : null;
	}

	public PlayerCardView GetDockedPlayerCardView()
	{
		return dockedCard as PlayerCardView;
	}

	/// <summary>
	/// Draws the docked view again from its data.
	/// </summary>
	public void RefreshCardView()
	{
		if (dockedCard != null)
		{
			dockedCard.ForceRefresh();
		}
	}
}
