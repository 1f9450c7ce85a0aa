using dalnevex.soccer;
using dortelor.tech.ui;

/// <summary>
/// The offer wall (Tapjoy's): shown when Tapjoy is connected, else the player is told it is not
/// available now. Rewards earned there come back from the server like video rewards.
/// </summary>
public class OfferWallManager
{
	private static OfferWallManager _instance;

	public static OfferWallManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new OfferWallManager();
			return _instance;
		}
	}

	private OfferWallManager()
	{
		// Pairs with the DisableSyncOnPauseEvent raised when the offer wall is shown.
		TapjoyPlugin.offersClosed += () => EventManager.Raise(new EnableSyncOnPauseEvent() { Reason = "TapjoyOfferWall" });
	}

	public void ShowOfferWall()
	{
		if (TapjoyPlugin.IsConnected)
		{
			EventManager.Raise(new DisableSyncOnPauseEvent() { Reason = "TapjoyOfferWall" });
			TapjoyPlugin.ShowOffers();
			return;
		}

		EventManager.Raise(new ShowMessageBoxEvent(new MessageBoxConfig(
			"Message Boxes/OFFERWALL_NOT_AVAILABLE_TITLE", "Message Boxes/OFFERWALL_NOT_AVAILABLE_TEXT",
			MessageBoxConfig.ButtonConfig.Accept, messageName: "DialogOfferWallNotAvailable").LocalizeText()));
	}
}
