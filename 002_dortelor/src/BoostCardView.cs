/*
 * Renders a boost item card, recoloring its rank text, name labels, gradient layers and optional
 * bottom image to match the item's rank. Full updates, minimal updates and forced refreshes all go
 * through one shared routine, so every path applies the same styling. Colors come from the game
 * state manager's tuning, looked up by the boost item type and then by rank, so that manager must
 * be initialized before any update.
 */
using dalnevex.soccer;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class BoostCardView : BaseCardView<SportsData.BoostData>
{
	[SerializeField] TextMeshProUGUI		_firstName = null;
	[SerializeField] TextMeshProUGUI		_lastName = null;
	[SerializeField] TextMeshProUGUI		_rankText = null;
	[SerializeField] GradientImageVertexEffect[] BGImageGradients;
	[SerializeField] GradientImageVertexEffect[] FGImageGradients;
	[SerializeField] GradientImageVertexEffect[] FGTopImageGradients;
	[SerializeField] CustomImage			_bottomImage = null;

	void Awake()
	{
		OnAwake();
	}

	public override void UpdateView()
	{
		// Passes no init params; the boost update path never reads them.
		base.UpdateView(GetItemData(), null);
	}

	protected override void OnUpdateView( SportsData.BoostData data, CardTypes.CardInitParams initParams )
	{
		CommonUpate(data);
	}

	protected override void OnMinimalUpdate( SportsData.BoostData data )
	{
		CommonUpate( data );
	}

	protected override void OnForceRefresh()
	{
		// A refresh has no new data, so it restyles from the stored item.
		CommonUpate((SportsData.BoostData)GetItemData());
	}

	void CommonUpate( SportsData.BoostData data )
	{
		Debug.Assert(Manager<GameStateManager>.Initialized);
		GameStateManager GSM = Manager<GameStateManager>.Instance;
		
		SetLabel		(_rankText,	data.ItemRank.ToLocString());

		// Name labels share one color, while the rank text gets its own.
		SportsData.ClientDisplay.CardColors colors = GSM.tuning.clientdisplay.CardsDict[SportsData.InventoryItemType.Boost].Colors[data.ItemRank];

		SetLabelColor(_firstName, colors.NameColor);
		SetLabelColor(_lastName, colors.NameColor);
		SetLabelColor(_rankText, colors.RankColor);

		SetBGImageGradients(BGImageGradients, data.ItemRank);
		SetFGImageGradients(FGImageGradients, data.ItemRank);
		SetFGTopImageGradients(FGTopImageGradients, data.ItemRank);

		// The bottom image is optional; without it, only labels and gradients are recolored.
		if ( _bottomImage != null )
		{
			_bottomImage.color = CreateColor(colors.BoostBottom);
		}
	}

	protected override void OnDisableView()
	{

	}

	protected override void OnReset()
	{
		
	}

	public override void SetEnabled( bool val )
	{
		
	}

	protected override void OnSetSelected( bool val )
	{
	}

	protected override void OnBlockEvents( bool val )
	{
	}

	protected override void OnSetSize( CardTypes.CardSize size )
	{
		
	}
}
