using System;
using dalnevex.soccer;

/// <summary>
/// How a card view is made and shown: the prefab it comes from, its size, and whether it takes
/// touches (with the calls made on a tap or a long press).
/// </summary>
public class CardTypes
{
	public enum CardPrefabType
	{
		Large,
	}

	public enum CardSize
	{
		Small,
		Medium,
		Large,
		Mini,
		Upgrade,
	}

	public class CardInitParams
	{
		public CardPrefabType PrefabType;
		public CardSize Size;
		public bool Interactable;
		public Action<BaseCardViewProxy> OnClick;
		public Action<BaseCardViewProxy> OnLongPress;

		public CardInitParams(CardPrefabType prefabType, CardSize size, bool interactable = true, Action<BaseCardViewProxy> onClick = null, Action<BaseCardViewProxy> onLongPress = null)
		{
			PrefabType = prefabType;
			Size = size;
			Interactable = interactable;
			OnClick = onClick;
			OnLongPress = onLongPress;
		}

		/// <summary>
		/// Back to a large, touchable card with no calls.
		/// </summary>
		public void Reset()
		{
			PrefabType = CardPrefabType.Large;
			Size = CardSize.Large;
			Interactable = true;
			OnClick = null;
			OnLongPress = null;
		}
	}
}
