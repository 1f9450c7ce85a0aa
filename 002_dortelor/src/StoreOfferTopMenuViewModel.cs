/*
 * Top-menu button for one store offer. OnSetup shows it only for a claimable offer outside a
 * tutorial sequence. Refresh runs on enable and about once a second from Update, hiding the button
 * when the offer is missing, no longer claimable or repeating, and otherwise writing the remaining
 * time. OnClick logs analytics and opens the offer dialog.
 */
using System;
using UnityEngine;
using TMPro;

using SportsData;
using ClientInterfaces;

public class StoreOfferTopMenuViewModel : ViewModelBase<IStoreOffer> 
{
	#region Serialized Fields
	[SerializeField]
	private TextMeshProUGUI RemainingTime;
	#endregion

    public bool Initialized { get { return Model != null; } }

    protected override void OnSetup(IStoreOffer model)
    {
        gameObject.SetActive(model != null && model.CanClaimOffer() == StoreOfferClaimResult.eOk && !TutorialManagerBehaviour.IsTutorialSequenceFlowActive());
    }

	void OnEnable()
	{
		Refresh ();
	}

	/// <summary>
	/// Refresh the label.
	/// </summary>
	void Refresh()
	{
        if (Model == null) { gameObject.SetActive(false); return; }

        var claimResult = Model.CanClaimOffer();
        if (claimResult != StoreOfferClaimResult.eOk)
        {
            // Dropping the model makes Initialized false and keeps later refreshes hidden until a
            // new Setup.
            Model = null;
            gameObject.SetActive(false);
			return;
        }

		if (Model.IsOfferRepeating ())
			gameObject.SetActive (false);
		else if (RemainingTime != null)
		{
			RemainingTime.text = TimeSpanFormatHelper.Format (Model.GetOfferExpireTime () - ServerTime.UtcNow);
		}
	}

	#region Update Section
	/// <summary>
	/// Update this instance watching for refresh tick.
	/// </summary>
	float refreshDelay = 0;
	/// <summary>
	/// Seconds between refreshes; refreshDelay gathers frame time and resets to zero on each
	/// refresh.
	/// </summary>
	float refreshDelayLength = 1;

    void Update() 
    {
		refreshDelay += Time.deltaTime;
		if (refreshDelay >= refreshDelayLength) 
		{
			refreshDelay = 0;
            Refresh();
        }
    }
    #endregion

	public void OnClick()
	{
        // Clicks are ignored during deterministic tutorial flow or once the offer can no longer be
        // claimed.
        if (Model != null && !TutorialManagerBehaviour.IsDeterministicFlow() && Model.CanClaimOffer() == StoreOfferClaimResult.eOk)
        {
            Debug.Assert(Model != null, "No offer exists to be shown!!!");
            String analyticEvent = "screen.topmenu.special_offer_pressed";
			Analytics.AddEventDataString ("OfferKey", Model.GetOfferKey ());
            Analytics.SendEventWithDefaults(analyticEvent);
            ModalDialogManager.Instance.ShowOfferPackDialog(Model);
        }
	}
}
