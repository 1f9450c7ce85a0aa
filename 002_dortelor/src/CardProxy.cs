using System;
using dalnevex.soccer;
using UnityEngine;

/// <summary>
/// A card proxy that can be tapped: Setup sets the calls that get the docked view on a tap
/// (OnClick) and on a long press (OnLongPress), which the proxy's button sends. As a scroller
/// entry it is shown only while active.
/// </summary>
public class CardProxy : CardProxyBase
{
	private Action<BaseCardViewProxy> _onClick;
	private Action<BaseCardViewProxy> _onLongPress;

	public void Setup<T>(Action<T> onClick, Action<T> onLongPress = null) where T : BaseCardViewProxy
	{
		_onClick = onClick == null ? (Action<BaseCardViewProxy>)null : view => onClick(view as T);
		_onLongPress = onLongPress == null ? (Action<BaseCardViewProxy>)null : view => onLongPress(view as T);
	}

	public void ClearCallback()
	{
		_onClick = null;
		_onLongPress = null;
	}

	public void OnClick()
	{
		if (_onClick != null && dockedCard != null)
		{
			_onClick(dockedCard);
		}
	}

	public void OnLongPress()
	{
		if (_onLongPress != null && dockedCard != null)
		{
			_onLongPress(dockedCard);
		}
	}

	protected override void OnActiveStateChanged()
	{
		gameObject.SetActive(itemActive);
	}
}
