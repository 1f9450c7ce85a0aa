using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using dalnevex.soccer;
using SportsData;
using UnityEngine;

/// <summary>
/// Base of every screen ScreenManager shows. The manager binds the screen to its scene, runs
/// Initialize once, sets it up with a model (kept, and read back through GetCachedModel), and
/// drives its transitions: OnSceneBecameVisible, OnPreTransitionIn, the "in" clip,
/// OnTransitionInComplete; later OnPreTransitionOut, the "out" clip, OnTransitionOutComplete,
/// OnSceneBecameInvisible. Components below the screen marked [ScreenListener] get the events
/// they name as calls of their public method of the same name.
/// </summary>
public class UIScreen : MonoBehaviour
{
	/// <summary>
	/// Set on a screen whose scene is opened on its own (prototyping): the screen then sets itself
	/// up instead of waiting for ScreenManager.
	/// </summary>
	public bool standAlone;

	protected const string DEFAULT_TRANSITION_IN = "Default_In";
	protected const string DEFAULT_TRANSITION_OUT = "Default_Out";

	/// <summary>
	/// The screen's Animation, which plays its transitions and other clips.
	/// </summary>
	protected Animation _animationComp;

	private IModel _cachedModel;
	private bool _initialized;
	private List<KeyValuePair<Component, ScreenListenerEvent>> _listeners;

	/// <summary>
	/// The scene ScreenManager bound this screen to.
	/// </summary>
	public Scenes Scene { get; set; }

	public bool IsInitialized
	{
		get { return _initialized; }
	}

	public IModel CachedModel
	{
		get { return _cachedModel; }
	}

	protected virtual void Awake()
	{
		_animationComp = GetComponent<Animation>();
	}

	/// <summary>
	/// Sets the screen up with a new model.
	/// </summary>
	public void Setup(IModel model)
	{
		Setup(model, false);
	}

	/// <summary>
	/// cachedModel is true when the screen is set up again with the model it kept, as when the
	/// player comes back to it.
	/// </summary>
	public void Setup(IModel model, bool cachedModel)
	{
		_cachedModel = model;
		OnSetup(model, cachedModel);
	}

	protected virtual void OnSetup(IModel model, bool cachedModel)
	{
	}

	/// <summary>
	/// The model of the last setup as T, or null when there is none or it is another type.
	/// </summary>
	public T GetCachedModel<T>() where T : class, IModel
	{
		return _cachedModel as T;
	}

	/// <summary>
	/// Runs OnFirstTimeInitialize the first time only.
	/// </summary>
	public virtual IEnumerator Initialize()
	{
		if (!_initialized)
		{
			_initialized = true;
			OnFirstTimeInitialize();
		}
		yield break;
	}

	public virtual void OnFirstTimeInitialize()
	{
		NotifyListeners(ScreenListenerEvent.OnFirstTimeInitialize);
	}

	/// <summary>
	/// Shows the screen: it becomes visible, then plays its "in" clip.
	/// </summary>
	public IEnumerator TransitionIn(string animTransitionIn)
	{
		OnSceneBecameVisible();
		OnPreTransitionIn();
		yield return StartCoroutine(PlayTransition(animTransitionIn));
		OnTransitionInComplete();
	}

	/// <summary>
	/// Hides the screen: it plays its "out" clip, then becomes invisible.
	/// </summary>
	public IEnumerator TransitionOut(string animTransitionOut)
	{
		OnPreTransitionOut();
		yield return StartCoroutine(PlayTransition(animTransitionOut));
		OnTransitionOutComplete();
		OnSceneBecameInvisible();
	}

	private IEnumerator PlayTransition(string clipName)
	{
		if (_animationComp == null || string.IsNullOrEmpty(clipName))
		{
			yield break;
		}

		_animationComp.Play(clipName);
		while (_animationComp.IsPlaying(clipName))
		{
			yield return null;
		}
	}

	/// <summary>
	/// Plays a clip of the screen's Animation.
	/// </summary>
	protected void PlayAnimation(string clipName)
	{
		if (_animationComp != null)
		{
			_animationComp.Play(clipName);
		}
	}

	/// <summary>
	/// The card view itself while it still exists and shows the item; else a new view of the
	/// team's item with that id from the CardManager (as when the screen is set up again from a
	/// kept model whose view has gone back to the pool).
	/// </summary>
	protected BaseCardViewProxy TryCreateCard(BaseCardViewProxy card, string itemId)
	{
		if ((card != null && card.GetId() == itemId) || string.IsNullOrEmpty(itemId))
		{
			return card;
		}

		GameStateProxy user = GameStateManager.Instance.GetGameStateProxy(TeamType.User);
		InventoryItemData item = user.players[itemId];
		if (item == null)
		{
			item = user.boosts[itemId];
		}
		return item != null ? CardManager.Instance.GetCard(item, new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Medium)) : card;
	}

	/// <summary>
	/// A colour of the tuning (r, g, b and optionally a, 0..255).
	/// </summary>
	protected static Color32 GetColor(List<byte> color)
	{
		ColorData colorData = new ColorData();
		colorData.setFromArray(color);
		return new Color32(colorData.R, colorData.G, colorData.B, colorData.A);
	}

	/// <summary>
	/// The colour as rich text writes it: "RRGGBBAA".
	/// </summary>
	protected static string GetHexFromColor32(Color32 color)
	{
		return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", color.r, color.g, color.b, color.a);
	}

	protected virtual void OnPreTransitionIn()
	{
		NotifyListeners(ScreenListenerEvent.OnPreTransitionIn);
	}

	public virtual void OnTransitionInComplete()
	{
		NotifyListeners(ScreenListenerEvent.OnTransitionInComplete);
	}

	public virtual void OnPreTransitionOut()
	{
		NotifyListeners(ScreenListenerEvent.OnPreTransitionOut);
	}

	public virtual void OnTransitionOutComplete()
	{
		NotifyListeners(ScreenListenerEvent.OnTransitionOutComplete);
	}

	public virtual void OnSceneBecameVisible()
	{
		NotifyListeners(ScreenListenerEvent.OnSceneBecameVisible);
	}

	public virtual void OnSceneBecameInvisible()
	{
		NotifyListeners(ScreenListenerEvent.OnSceneBecameInvisible);
	}

	/// <summary>
	/// Called on the screen coming in once the screen shown before it has gone, before its "in"
	/// transition.
	/// </summary>
	public virtual void OnPreviousScreenTransitionedOut()
	{
		NotifyListeners(ScreenListenerEvent.OnPreviousScreenTransitionedOut);
	}

	/// <summary>
	/// The device back button: goes to the previous screen, or, with no history, to
	/// OnBackButtonUndefined.
	/// </summary>
	public virtual void BackButtonSelected()
	{
		if (!ScreenManager.Instance.TransitionToPreviousScreen())
		{
			OnBackButtonUndefined();
		}
	}

	protected virtual void OnBackButtonUndefined()
	{
	}

	/// <summary>
	/// The key of the help picture shown for this screen.
	/// </summary>
	public virtual string GetScreenInfographicKey()
	{
		return GetSceneId();
	}

	public virtual string GetDisplayName()
	{
		return Scene.ToString();
	}

	public virtual string GetSceneId()
	{
		return Scene.ToString();
	}

	public void PlayAudio(string audioId)
	{
		AudioController.Play(audioId);
	}

	public void StopAudio(string audioId)
	{
		AudioController.Stop(audioId, 0f);
	}

	/// <summary>
	/// Calls the method named after the event on every listener below the screen that asked for
	/// it. OnFirstTimeInitialize (0) reaches every listener.
	/// </summary>
	private void NotifyListeners(ScreenListenerEvent screenEvent)
	{
		if (_listeners == null)
		{
			_listeners = new List<KeyValuePair<Component, ScreenListenerEvent>>();
			foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(true))
			{
				ScreenListenerAttribute attribute = (ScreenListenerAttribute)Attribute.GetCustomAttribute(behaviour.GetType(), typeof(ScreenListenerAttribute), true);
				if (attribute != null && behaviour != this)
				{
					_listeners.Add(new KeyValuePair<Component, ScreenListenerEvent>(behaviour, attribute.Events));
				}
			}
		}

		string methodName = screenEvent.ToString();
		foreach (KeyValuePair<Component, ScreenListenerEvent> listener in _listeners)
		{
			if (listener.Key == null || (listener.Value & screenEvent) != screenEvent)
			{
				continue;
			}

			MethodInfo method = listener.Key.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
			if (method != null)
			{
				method.Invoke(listener.Key, null);
			}
		}
	}
}
