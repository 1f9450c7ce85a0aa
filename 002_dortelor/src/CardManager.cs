using System.Collections.Generic;
using dalnevex.soccer;
using dortelor.tech.ObjectPool;
using SportsData;
using UnityEngine;

/// <summary>
/// Hands out card views from pools, one pool per card prefab (player cards, boost cards), and
/// takes them back. Card proxies dock the views they get here; the scene's card manager is
/// created when first asked for.
/// </summary>
public class CardManager : MonoBehaviour
{
	private const int POOL_SIZE = 8;
	private const int POOL_MAX_SIZE = 64;

	private static CardManager _instance;

	public static CardManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (CardManager)FindObjectOfType(typeof(CardManager));
				if (_instance == null)
					_instance = new GameObject("CardManager").AddComponent<CardManager>();
			}
			return _instance;
		}
	}

	[SerializeField] private PlayerCardView playerCardPrefab;
	[SerializeField] private BoostCardView boostCardPrefab;

	/// <summary>
	/// Prefabs whose pools this manager created.
	/// </summary>
	private List<Component> _cardPoolPrefabs = new List<Component>();

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	/// <summary>
	/// A view of the card from its type's pool, showing the item at the size the parameters ask
	/// for; null when there is no prefab for the item's type.
	/// </summary>
	public BaseCardViewProxy GetCard(InventoryItemData item, CardTypes.CardInitParams initParams)
	{
		BaseCardViewProxy prefab = GetPrefab(item.inventoryItemType);
		if (prefab == null)
		{
			Debug.LogError("CardManager: no card prefab for " + item.inventoryItemType, "CardManager");
			return null;
		}

		if (!_cardPoolPrefabs.Contains(prefab))
		{
			ObjectPool.CreatePool(prefab, new ObjectPool.LifetimeRules
			{
				requestedPoolSize = POOL_SIZE,
				maxSize = POOL_MAX_SIZE,
				spawnAsActive = true,
				parent = transform
			});
			_cardPoolPrefabs.Add(prefab);
		}

		BaseCardViewProxy view = ObjectPool.Spawn(prefab);
		view.Reset();
		view.UpdateView(item, initParams);
		if (initParams != null)
		{
			view.SetSize(initParams.Size);
		}
		return view;
	}

	/// <summary>
	/// Takes a view back into its pool, under the manager.
	/// </summary>
	public void ReturnCard(BaseCardViewProxy view)
	{
		if (view != null)
		{
			view.Reset();
			ObjectPool.Recycle(view);
		}
	}

	private BaseCardViewProxy GetPrefab(InventoryItemType type)
	{
		switch (type)
		{
			case InventoryItemType.PlayerCards:
				return playerCardPrefab;
			case InventoryItemType.Boost:
				return boostCardPrefab;
			default:
				return null;
		}
	}

	/// <summary>
	/// Destroys the pools of every card prefab, with their pooled views.
	/// </summary>
	public void DestroyCardPools()
	{
		foreach (Component prefab in _cardPoolPrefabs)
			ObjectPool.DestroyPool(prefab);

		_cardPoolPrefabs.Clear();
	}
}
