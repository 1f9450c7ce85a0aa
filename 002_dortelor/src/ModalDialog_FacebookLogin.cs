/*
 * Drives a Facebook login dialog that shows an optional login incentive and reacts to the login
 * outcome. OnClickLogin raises DisableSyncOnPauseEvent, subscribes to the HHFacebook login events
 * and starts the login. OnLoggedIn or OnFailedToLogin then raises EnableSyncOnPauseEvent and
 * unsubscribes both handlers. A successful login grants the login reward if it was not already
 * given, then opens the splash screen, while a failed one shows a localized information dialog.
 * SetIncentiveReward fills in the reward display separately.
 */
using UnityEngine;
using SportsData;
using System.Collections.Generic;
using dalnevex.soccer;

public class ModalDialog_FacebookLogin : UI_Custom_Modal_Dialog {

    [SerializeField] TMPro.TextMeshProUGUI IncentiveAmount;
    [SerializeField] GameObject IncentiveAmountContainer;

    [SerializeField] GameObject PremiumCurrencyImage;
    [SerializeField] GameObject StandardCurrencyImage;

    /// <summary>
    /// Paired with DetachEventHandlers, which both outcome handlers call early in their bodies.
    /// </summary>
    private void AttackEventHandlers()
    {
        HHFacebook.Instance().LoggedIn += OnLoggedIn;
        HHFacebook.Instance().FailedToLogin += OnFailedToLogin;
    }

    private void DetachEventHandlers()
    {
        HHFacebook.Instance().LoggedIn -= OnLoggedIn;
        HHFacebook.Instance().FailedToLogin -= OnFailedToLogin;
    }

    private void OnLoggedIn()
    {
        EventManager.Raise(new EnableSyncOnPauseEvent());

        DetachEventHandlers();
        
        // give login reward if needed
        if (!HHFacebook.Instance().IsRewardedForLogin())
        {
            HHFacebook.Instance().GiveLoginReward();
            
            GeneralReward reward = HHFacebook.Instance().GetLoginReward();
            List<GeneralReward> rewards = new List<GeneralReward>();
            rewards.Add(reward);

            System.Action<UIScreen> postAction = (screen) =>
            {
                ScreenManager.Instance.ShowScreen<UIScreen_Splash>("Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.Add);
            };

            ScreenManager.Instance.PresentGeneralRewards(rewards, false, postAction);
        }
        else
        {
            ScreenManager.Instance.ShowScreen<UIScreen_Splash>("Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.Add);
        }
    }

    private void OnFailedToLogin(string message)
    {
        EventManager.Raise(new EnableSyncOnPauseEvent());

        DetachEventHandlers();

        ModalDialogManager.Instance.ShowInformationDialog(
            LocalizationHelper.Localize("CONNECTION_FAILURE_FACEBOOK_TITLE", "Message Boxes"),
            LocalizationHelper.Localize("CONNECTION_FAILURE_FACEBOOK_TEXT", "Message Boxes"),
            null
            );
    }

    public void SetIncentiveReward(GeneralReward reward)
    {
        // check if login reward was already given
        if (!HHFacebook.Instance().IsRewardedForLogin())
        {
            // Premium is checked before Standard, so a reward of {Premium: 50, Standard: 200}
            // shows 50 with the premium image. With neither key, amount stays 0, both images keep
            // their state, and "0" is shown.
            int amount = 0;

            if (reward.Currency != null && reward.Currency.ContainsKey(CurrencyType.Premium))
            {
                amount = reward.Currency[CurrencyType.Premium];

                ChangeGOState(PremiumCurrencyImage, true);
                ChangeGOState(StandardCurrencyImage, false);
            }
            else if (reward.Currency != null && reward.Currency.ContainsKey(CurrencyType.Standard))
            {
                amount = reward.Currency[CurrencyType.Standard];

                ChangeGOState(PremiumCurrencyImage, false);
                ChangeGOState(StandardCurrencyImage, true);
            }

            if (IncentiveAmount != null)
            {
                IncentiveAmount.text = amount.ToString();
            }
                    
            // Passing null when the text field is unassigned lets ChangeGOState skip it.
            ChangeGOState(IncentiveAmount != null ? IncentiveAmount.gameObject : null, true);
            ChangeGOState(IncentiveAmountContainer, true);
        }
        else
        {
            // If the reward was already given, the whole incentive display is hidden.
            ChangeGOState(IncentiveAmountContainer, false);
        }
    }

    /// <summary>
    /// Skips unassigned serialized references instead of calling SetActive on null.
    /// </summary>
    void ChangeGOState(GameObject go, bool state)
    {
        if(go != null)
        {
            go.SetActive(state);
        }
    }

    public void OnClickLogin()
    {
        // The matching EnableSyncOnPauseEvent is raised by whichever outcome handler runs.
        EventManager.Raise(new DisableSyncOnPauseEvent());

        AttackEventHandlers();
        HHFacebook.Instance().Login();
    }

}
