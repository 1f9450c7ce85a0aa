/*
 * Drives a Facebook login/logout button from the state of the HHFacebook singleton.
 * RefreshButtonState sets the label to logout or login. It shows the login-reward container only
 * while logged out and not yet rewarded, filling it through SetIncentiveReward. OnClickButton logs
 * out or opens the login dialog. It updates only the label after logout and nothing after the
 * dialog, and RefreshButtonState recomputes both.
 */
using UnityEngine;

public class FacebookButtonWidget : MonoBehaviour
{
    [SerializeField]
    private TMPro.TextMeshProUGUI Text;
    [SerializeField]
    private GameObject IncentiveAmountContainer;
    [SerializeField]
    private TMPro.TextMeshProUGUI IncentiveAmount;
    [SerializeField]
    private GameObject PremiumCurrencyImage, StandardCurrencyImage;

    public void RefreshButtonState()
    {
        // When logged in, no incentive is offered, so the container is hidden and the label offers
        // logout.
        if (HHFacebook.Instance().IsLoggedIn())
        {
            ChangeGOState(this.IncentiveAmountContainer, false);
            if (Text != null)
                this.Text.text = SportsData.LocalizationHelper.Localize("Facebook_Logout", "Buttons");
        }
        else
        {
            if (Text != null)
                this.Text.text = SportsData.LocalizationHelper.Localize("Facebook_Login", "Buttons");
            // When logged out, the reward container appears only if the login reward has not yet
            // been granted.
            if (HHFacebook.Instance().IsRewardedForLogin())
                ChangeGOState(this.IncentiveAmountContainer, false);
            else
            {
                SetIncentiveReward(HHFacebook.Instance().GetLoginReward());
                ChangeGOState(this.IncentiveAmountContainer, true);
            }
        }
    }

    /// <summary>
    /// SetActive is called only on objects that are set, so unassigned serialized objects are
    /// skipped.
    /// </summary>
    void ChangeGOState(GameObject go, bool state)
    {
        if (go != null)
            go.SetActive(state);
    }

    public void SetText(string text)
    {
        if (Text != null)
            Text.text = text;
    }

    /// <summary>
    /// Gold is checked before Cash, so a reward holding both shows the gold amount and the premium
    /// icon. With neither, the amount is 0 and both icons keep their previous state. The reward
    /// itself is not null-checked.
    /// </summary>
    public void SetIncentiveReward(SportsData.GeneralReward reward)
    {
        if (!HHFacebook.Instance().IsRewardedForLogin())
        {
            int rewardAmount = 0;
            if (reward.Currency != null && reward.Currency.ContainsKey(SportsData.CurrencyType.Gold))
            {
                rewardAmount = reward.Currency[SportsData.CurrencyType.Gold];
                ChangeGOState(this.PremiumCurrencyImage, true);
                ChangeGOState(this.StandardCurrencyImage, false);
            }
            else if (reward.Currency != null && reward.Currency.ContainsKey(SportsData.CurrencyType.Cash))
            {
                rewardAmount = reward.Currency[SportsData.CurrencyType.Cash];
                ChangeGOState(this.PremiumCurrencyImage, false);
                ChangeGOState(this.StandardCurrencyImage, true);
            }
            if (IncentiveAmount != null)
            {
                IncentiveAmount.text = rewardAmount.ToString();
                ChangeGOState(this.IncentiveAmount.gameObject, true);
            }
            // The container is shown even when no amount text is assigned.
            ChangeGOState(this.IncentiveAmountContainer, true);
        }
        else
        {
            ChangeGOState(this.IncentiveAmountContainer, false);
        }
    }

    public void OnClickButton()
    {
        if (HHFacebook.Instance().IsLoggedIn())
        {
            // Only the label is reset here. The incentive container keeps its state until
            // RefreshButtonState runs.
            HHFacebook.Instance().Logout();
            if (Text != null)
                this.Text.text = SportsData.LocalizationHelper.Localize("Facebook_Login", "Buttons");
        }
        else
        {
            HHFacebook.Instance().ShowLoginDialog();
        }
    }
}
