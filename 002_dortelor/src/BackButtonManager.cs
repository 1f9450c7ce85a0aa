using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands each press of the device back button (Escape) to the registered listeners, the one
/// registered last first, until one uses it; a press no listener uses goes to the screen manager.
/// </summary>
public class BackButtonManager : MonoBehaviour
{
	public static BackButtonManager Instance { get; private set; }

	List<BackButtonListener> mListeners = new List<BackButtonListener>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// A listener registered again moves to the top.
	/// </summary>
	public void RegisterListener(BackButtonListener listener)
	{
		mListeners.Remove(listener);
		mListeners.Add(listener);
	}

	public void UnregisterListener(BackButtonListener listener)
	{
		mListeners.Remove(listener);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackButtonPressed();
		}
	}

	/// <summary>
	/// Listeners on inactive objects are passed over.
	/// </summary>
	public void OnBackButtonPressed()
	{
		for (int i = mListeners.Count - 1; i >= 0; --i)
		{
			BackButtonListener listener = mListeners[i];
			if (listener != null && listener.isActiveAndEnabled && listener.OnBackButtonPressed())
			{
				return;
			}
		}

		if (ScreenManager.Instance != null)
		{
			ScreenManager.Instance.BackButtonSelected();
		}
	}
}
