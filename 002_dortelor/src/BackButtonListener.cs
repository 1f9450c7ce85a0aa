using System;
using UnityEngine;

/// <summary>
/// One receiver of the device back button. While registered with BackButtonManager it is offered
/// each press; OnPressCallback answers whether it used the press.
/// </summary>
public class BackButtonListener : MonoBehaviour
{
	public Func<bool> OnPressCallback;

	/// <summary>
	/// Does nothing when the scene holds no BackButtonManager.
	/// </summary>
	public void Register()
	{
		if (BackButtonManager.Instance != null)
		{
			BackButtonManager.Instance.RegisterListener(this);
		}
	}

	public void Unregister()
	{
		if (BackButtonManager.Instance != null)
		{
			BackButtonManager.Instance.UnregisterListener(this);
		}
	}

	/// <summary>
	/// True when the callback took the press.
	/// </summary>
	public bool OnBackButtonPressed()
	{
		return OnPressCallback != null && OnPressCallback();
	}

	void OnDestroy()
	{
		Unregister();
	}
}
