using SportsData;

/// <summary>
/// What the store shows of one offer: the tuned view of the offer (StoreOfferTuningData.OfferView)
/// joined with the offer's own data (title and description terms, tab, priority, price,
/// tournament) and its frame colour.
/// </summary>
public class OfferViewInstance : StoreOfferTuningData.OfferView
{
	public string TitleLoc;
	public string DescLoc;
	public string StoreTab;
	public int Priority;
	public CurrencyDict Price;
	public string TounamentId;
	public ColorData FrameColorData;

	public OfferViewInstance(StoreOfferTuningData.OfferData offer, StoreOfferTuningData.OfferView view)
	{
		if (view != null)
		{
			JoinedPack = view.JoinedPack;
			PoolAnimation = view.PoolAnimation;
			Width = view.Width;
			ButtonWidth = view.ButtonWidth;
			FrameColor = view.FrameColor;
			BuyButtonText = view.BuyButtonText;
			SaleDesc = view.SaleDesc;
			Title = view.Title;
			BackgroundImage = view.BackgroundImage;
			ShowSeal = view.ShowSeal;
			ShowStars = view.ShowStars;
			ShowRays = view.ShowRays;
			ShowSparkle = view.ShowSparkle;
			ExpiredOfferLoc = view.ExpiredOfferLoc;
			Notice = view.Notice;
		}

		TitleLoc = !string.IsNullOrEmpty(offer.OfferTitle) ? offer.OfferTitle : Title;
		DescLoc = offer.OfferDesc;
		StoreTab = offer.StoreTab;
		Priority = offer.Priority;
		Price = offer.Price;
		TounamentId = offer.TounamentId;
		if (FrameColor != null)
		{
			FrameColorData = new ColorData();
			FrameColorData.setFromArray(FrameColor);
		}
	}
}
