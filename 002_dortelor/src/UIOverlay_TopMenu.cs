using System;
using System.Collections.Generic;
using dalnevex.soccer;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The overlay across the top of most screens: back button, screen title, currency and energy
/// counters. The counters show the player's balances; an energy fly-in that arrives while
/// ToggleEnergyAnimations(false) holds them is left off the energy counter until they are let go.
/// Screens in the hide list do not show the overlay.
/// </summary>
public class UIOverlay_TopMenu : UIScreen, ICommonOverlayVisibility
{
	[Flags]
	public enum ButtonType
	{
		None = 0,
		Back = 1,
		Currency = 2,
		Energy = 4,
	}

	public enum ButtonState
	{
		Hidden,
		Visible,
		Interactive,
		NonInteractive,
		Disabled,
	}

	[SerializeField] private Button backButton;
	[SerializeField] private GameObject currencyGroup;
	[SerializeField] private GameObject energyGroup;
	[SerializeField] private TextMeshProUGUI titleLabel;
	[SerializeField] private TextMeshProUGUI premiumLabel;
	[SerializeField] private TextMeshProUGUI standardLabel;
	[SerializeField] private TextMeshProUGUI energyLabel;
	[SerializeField] private List<Scenes> hideList = new List<Scenes>();
	[SerializeField] private StoreOfferTopMenuViewModel offerButton;

	private readonly Dictionary<EnergyType, int> _pendingEnergy = new Dictionary<EnergyType, int>();
	private bool _energyAnimationsEnabled = true;
	private bool _visible = true;

	public static ButtonType GetAllButtons()
	{
		return ButtonType.Back | ButtonType.Currency | ButtonType.Energy;
	}

	public void SetTitleName(string title)
	{
		if (titleLabel != null)
		{
			titleLabel.text = title;
		}
	}

	public void SetButtonsState(ButtonType buttonType, ButtonState buttonState)
	{
		if ((buttonType & ButtonType.Back) != 0 && backButton != null)
		{
			SetState(backButton.gameObject, backButton, buttonState);
		}
		if ((buttonType & ButtonType.Currency) != 0 && currencyGroup != null)
		{
			SetState(currencyGroup, currencyGroup.GetComponent<Button>(), buttonState);
		}
		if ((buttonType & ButtonType.Energy) != 0 && energyGroup != null)
		{
			SetState(energyGroup, energyGroup.GetComponent<Button>(), buttonState);
		}
	}

	private static void SetState(GameObject buttonObject, Button button, ButtonState buttonState)
	{
		buttonObject.SetActive(buttonState != ButtonState.Hidden);
		if (button != null && buttonState != ButtonState.Hidden && buttonState != ButtonState.Visible)
		{
			button.interactable = buttonState == ButtonState.Interactive;
		}
	}

	/// <summary>
	/// While off, energy fly-ins wait and the counter keeps showing the old amount.
	/// </summary>
	public void ToggleEnergyAnimations(bool enabled)
	{
		_energyAnimationsEnabled = enabled;
		if (enabled)
		{
			_pendingEnergy.Clear();
		}
		RefreshCounters();
	}

	public void AddEnergyAnimation(EnergyType type, Vector3 origin, int amount)
	{
		if (!_energyAnimationsEnabled)
		{
			int pending;
			_pendingEnergy.TryGetValue(type, out pending);
			_pendingEnergy[type] = pending + amount;
		}
		RefreshCounters();
	}

	/// <summary>
	/// The amount flies from origin to its counter; the counter shows it once the animation has
	/// played, which is at once here.
	/// </summary>
	public void AddCurrencyAnimation(CurrencyType type, Vector3 origin, int amount, bool playAudio)
	{
		if (playAudio)
		{
			PlayAudio("CurrencyCollect");
		}
		RefreshCounters();
	}

	/// <summary>
	/// Shows the balances as the game state has them now.
	/// </summary>
	public void SyncCurrencyDisplay()
	{
		RefreshCounters();
	}

	public override void OnTransitionInComplete()
	{
		base.OnTransitionInComplete();
		RefreshCounters();
	}

	void Update()
	{
		RefreshCounters();
	}

	private void RefreshCounters()
	{
		if (!Manager<GameStateManager>.Initialized)
		{
			return;
		}

		GameStateProxy user = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
		if (user == null)
		{
			return;
		}

		UserData userData = user.GetDocument<UserData>();
		SetCounter(premiumLabel, Balance(userData, CurrencyType.Premium));
		SetCounter(standardLabel, Balance(userData, CurrencyType.Standard));

		if (energyLabel != null)
		{
			EnergyData energy = userData.GetEnergyByType(EnergyType.GameEnergy);
			if (energy != null)
			{
				int pending;
				_pendingEnergy.TryGetValue(EnergyType.GameEnergy, out pending);
				CurrentEnergyData current = energy.GetCurrentEnergyData(user.tuning, ServerTime.UtcNow.Ticks);
				energyLabel.text = (current.energyLevel - pending).ToString();
			}
		}
	}

	private int Balance(UserData userData, CurrencyType type)
	{
		int amount;
		userData.currency.balance.TryGetValue(type, out amount);
		return amount;
	}

	private static void SetCounter(TextMeshProUGUI label, int amount)
	{
		if (label != null)
		{
			label.text = amount.ToString();
		}
	}

	#region ICommonOverlayVisibility
	/// <summary>
	/// Shown over a screen, the offer button takes the first one-time offer running now.
	/// </summary>
	public void SetVisible(Scenes scene)
	{
		_visible = !GetIsHidden(scene);
		gameObject.SetActive(_visible);
		if (_visible && offerButton != null)
		{
			offerButton.Setup(InterfaceInjector.GetInterface<ClientInterfaces.IStoreOfferModel>().GetActiveOffers(false).Find(offer => !offer.IsOfferRepeating()));
		}
	}

	public bool GetVisible()
	{
		return _visible;
	}

	public bool GetIsHidden(Scenes scene)
	{
		return hideList.Contains(scene);
	}

	public void UpdateHideList(Scenes scene, bool addScene)
	{
		if (addScene)
		{
			if (!hideList.Contains(scene))
			{
				hideList.Add(scene);
			}
		}
		else
		{
			hideList.Remove(scene);
		}
	}
	#endregion

	/// <summary>
	/// The back button hands the press to the current screen.
	/// </summary>
	public void OnBackButtonClicked()
	{
		ScreenManager.Instance.BackButtonSelected();
	}
}
