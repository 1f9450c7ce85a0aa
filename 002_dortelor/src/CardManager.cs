using System.Collections.Generic;
using UnityEngine;
using dortelor.tech.ObjectPool;

/// <summary>
/// Owns the object pools of the card views; the scene's card manager, created when first asked
/// for.
/// </summary>
public class CardManager : MonoBehaviour
{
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
	/// Destroys the pools of every card prefab, with their pooled views.
	/// </summary>
	public void DestroyCardPools()
	{
		foreach (Component prefab in _cardPoolPrefabs)
			ObjectPool.DestroyPool(prefab);

		_cardPoolPrefabs.Clear();
	}
}
