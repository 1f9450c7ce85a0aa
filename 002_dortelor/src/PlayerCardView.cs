using System;
using dalnevex.soccer;
using SportsData;
using TMPro;
using UnityEngine;

/// <summary>
/// The card of a player: name, rank and skill, coloured for the player's rank from the client
/// display tuning, with an optional stat comparison badge (the skill difference to another
/// card) and the card's ambient and explosive effects. The card's own taps go to the calls of
/// the parameters it was last shown with.
/// </summary>
public class PlayerCardView : BaseCardView<PlayerData>
{
	[SerializeField] TextMeshProUGUI _firstName = null;
	[SerializeField] TextMeshProUGUI _lastName = null;
	[SerializeField] TextMeshProUGUI _rankText = null;
	[SerializeField] TextMeshProUGUI _skillText = null;
	[SerializeField] GameObject _statComparison = null;
	[SerializeField] TextMeshProUGUI _statComparisonText = null;
	[SerializeField] GameObject _ambientEffect = null;
	[SerializeField] GameObject _explosiveEffect = null;
	[SerializeField] GameObject _upgradeStat = null;
	[SerializeField] CanvasGroup _mask = null;
	[SerializeField] GradientImageVertexEffect[] StatGradients;
	[SerializeField] GradientImageVertexEffect[] BGImageGradients;
	[SerializeField] GradientImageVertexEffect[] FGImageGradients;
	[SerializeField] GradientImageVertexEffect[] FGTopImageGradients;

	private CardTypes.CardInitParams _initParams;
	private bool _enabled = true;

	void Awake()
	{
		OnAwake();
	}

	public PlayerData GetPlayerData()
	{
		return GetItemData() as PlayerData;
	}

	/// <summary>
	/// The player as the given team's game state holds it now; the card's own data when that team
	/// has no such player.
	/// </summary>
	public PlayerData GetPlayerData(TeamType teamType)
	{
		PlayerData shown = GetPlayerData();
		if (shown == null || string.IsNullOrEmpty(shown._id) || !Manager<GameStateManager>.Initialized)
		{
			return shown;
		}
		GameStateProxy team = GameStateManager.Instance.GetGameStateProxy(teamType);
		PlayerData current = team != null ? team.players[shown._id] : null;
		return current ?? shown;
	}

	public override void UpdateView()
	{
		base.UpdateView(GetItemData(), _initParams);
	}

	/// <summary>
	/// Shows another item with the parameters the card was last shown with.
	/// </summary>
	public void UpdateView(InventoryItemData itemData)
	{
		base.UpdateView(itemData, _initParams);
	}

	protected override void OnUpdateView(PlayerData data, CardTypes.CardInitParams initParams)
	{
		_initParams = initParams;
		if (initParams != null)
		{
			BlockEvents(!initParams.Interactable);
		}
		CommonUpdate(data);
	}

	protected override void OnMinimalUpdate(PlayerData data)
	{
		CommonUpdate(data);
	}

	protected override void OnForceRefresh()
	{
		CommonUpdate(GetPlayerData());
	}

	private void CommonUpdate(PlayerData data)
	{
		if (data == null)
		{
			return;
		}

		SetLabel(_firstName, data.firstName);
		SetLabel(_lastName, data.lastName);
		SetLabel(_rankText, data.rank.ToLocString());
		SetLabel(_skillText, Mathf.RoundToInt((float)data.GetSkillValue()).ToString());

		if (IsDummyCard() || !Manager<GameStateManager>.Initialized)
		{
			return;
		}

		SportsData.ClientDisplay.CardColors colors = GameStateManager.Instance.tuning.clientdisplay.CardsDict[InventoryItemType.PlayerCards].Colors[data.rank];
		SetLabelColor(_firstName, colors.NameColor);
		SetLabelColor(_lastName, colors.NameColor);
		SetLabelColor(_rankText, colors.RankColor);

		SetBGImageGradients(BGImageGradients, data.rank);
		SetFGImageGradients(FGImageGradients, data.rank);
		SetFGTopImageGradients(FGTopImageGradients, data.rank);
	}

	protected override void OnDisableView()
	{
		ReleaseCardEffect();
	}

	protected override void OnReset()
	{
		_initParams = null;
		_enabled = true;
		ShowStatComparison(false);
		if (_explosiveEffect != null)
		{
			_explosiveEffect.SetActive(false);
		}
		if (_ambientEffect != null)
		{
			_ambientEffect.SetActive(true);
		}
	}

	/// <summary>
	/// A disabled card takes no taps.
	/// </summary>
	public override void SetEnabled(bool val)
	{
		_enabled = val;
		BlockEvents(!val);
	}

	public void ShowStatComparison(bool show)
	{
		if (_statComparison != null)
		{
			_statComparison.SetActive(show);
		}
	}

	/// <summary>
	/// The skill difference shown on the comparison badge, signed ("+3", "-2", "0").
	/// </summary>
	public void SetStatComparisonValue(int delta)
	{
		SetLabel(_statComparisonText, delta > 0 ? "+" + delta : delta.ToString());
	}

	/// <summary>
	/// Tints the skill stat (text and gradients) with one colour.
	/// </summary>
	public void SetStatColorGradient(Color color)
	{
		if (_skillText != null)
		{
			_skillText.color = color;
		}
		if (StatGradients != null)
		{
			foreach (GradientImageVertexEffect gradient in StatGradients)
			{
				if (gradient != null)
				{
					gradient.SetColours(color, color);
				}
			}
		}
	}

	/// <summary>
	/// Shows or hides the badge of a stat raised by an upgrade.
	/// </summary>
	public void SetUpgradeStatActive(bool active)
	{
		if (_upgradeStat != null)
		{
			_upgradeStat.SetActive(active);
		}
	}

	/// <summary>
	/// Fades the dark mask over the card in over duration seconds.
	/// </summary>
	public void FadeMaskIn(float duration)
	{
		if (_mask != null)
		{
			_mask.TweenAlpha(this, 1f, duration);
		}
	}

	/// <summary>
	/// Fades the dark mask away over duration seconds.
	/// </summary>
	public void FadeMaskOut(float duration)
	{
		if (_mask != null)
		{
			_mask.TweenAlpha(this, 0f, duration);
		}
	}

	/// <summary>
	/// Starts the card's ambient effect.
	/// </summary>
	public void ApplyAmbientEffect()
	{
		if (_ambientEffect != null)
		{
			_ambientEffect.SetActive(true);
			foreach (ParticleSystem particles in _ambientEffect.GetComponentsInChildren<ParticleSystem>(true))
			{
				particles.Play();
			}
		}
	}

	/// <summary>
	/// Shows or hides the card's ambient effect.
	/// </summary>
	public void SetEffectActive(bool active)
	{
		if (_ambientEffect != null)
		{
			_ambientEffect.SetActive(active);
		}
	}

	public void PlayExplosiveEffect()
	{
		if (_explosiveEffect != null)
		{
			_explosiveEffect.SetActive(true);
			foreach (ParticleSystem particles in _explosiveEffect.GetComponentsInChildren<ParticleSystem>(true))
			{
				particles.Play();
			}
		}
	}

	/// <summary>
	/// Stops the card's ambient effect.
	/// </summary>
	public void ReleaseCardEffect()
	{
		if (_ambientEffect != null)
		{
			foreach (ParticleSystem particles in _ambientEffect.GetComponentsInChildren<ParticleSystem>(true))
			{
				particles.Stop();
			}
			_ambientEffect.SetActive(false);
		}
	}

	public void OnClick()
	{
		if (_enabled && _initParams != null && _initParams.OnClick != null)
		{
			_initParams.OnClick(this);
		}
	}

	public void OnLongPress()
	{
		if (_enabled && _initParams != null && _initParams.OnLongPress != null)
		{
			_initParams.OnLongPress(this);
		}
	}

	/// <summary>
	/// Renders the player's character model into the card texture named by key before any card
	/// shows it; loaded gets the CardRenderManagerBehaviour.RenderTextureLoadData.
	/// </summary>
	public static void PreCachePlayerTextureForCard(CardRenderManagerBehaviour.RenderTextureUniqueKey key, PlayerData player, CharacterModel characterModel, Action<object> loaded)
	{
		CardRenderManagerBehaviour.instance.RenderPlayerTexture(key, player, characterModel, loaded);
	}
}
