/*
 * Walks through the Facebook like dialog, button and login dialog on a freshly booted game. It
 * checks that the login incentive of 10 premium currency is paid exactly once, even after a second
 * login and a game restart. FB.LoginAvailable is a static switch: the first login fails while it
 * is off, and the try/finally turns it off again and logs out so later tests start logged out.
 */
using System.Linq;
using dalnevex.soccer;
using SportsData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The Facebook button and login dialog against the Facebook stand-in.
    /// </summary>
    public class StoreFacebookTests
    {
        [Fact]
        public void LoginIsNotAvailableUnlessTheTestAllowsItThenItsRewardIsGivenOnce()
        {
            using (StoreKit.Boot())
            {
                // Clears the saved Facebook flags, so like, login and reward states from earlier
                // runs don't carry over.
                HHFacebook.Instance().ClearPlayerPrefs();
                HHFacebook.Instance().ShowLikeDialog();
                Assert.Equal("ModalDialog_FacebookLike", StoreKit.Dialog);
                Assert.True(HHFacebook.Instance().IsLikeDialogShown());
                // Closed so that the login dialog opened next becomes Dialogs[0].
                ModalDialogManager.Instance.Dialogs[0].shown.Close();
                FacebookButtonWidget button = (FacebookButtonWidget)Object.Instantiate(FacebookButtonPrefab.Build());
                button.gameObject.SetActive(true);
                button.RefreshButtonState();
                Assert.Equal("10", StoreKit.Find<TMPro.TextMeshProUGUI>(button, "Amount").text);

                button.GetComponent<Button>().onClick.Invoke();
                Assert.Equal("ModalDialog_FacebookLogin", StoreKit.Dialog);
                Assert.True(HHFacebook.Instance().IsLoginDialogShown());
                ModalDialog_FacebookLogin dialog = (ModalDialog_FacebookLogin)ModalDialogManager.Instance.Dialogs[0].shown;
                Assert.Equal("10", StoreKit.Find<TMPro.TextMeshProUGUI>(dialog, "Amount").text);

                // With login unavailable, the attempt ends in an information dialog and premium
                // currency stays at its starting 50.
                StoreKit.Find<Button>(dialog, "Login").onClick.Invoke();
                StoreKit.Settle();
                Assert.Contains(ModalDialogManager.Instance.Dialogs, d => d.name.StartsWith("DialogInformation-"));
                Assert.Equal(50, StoreKit.Balance(CurrencyType.Premium));

                FB.LoginAvailable = true;
                try
                {
                    StoreKit.Find<Button>(dialog, "Login").onClick.Invoke();
                    StoreKit.Settle();
                    // 50 plus the incentive of 10 gives 60.
                    Assert.Equal(60, StoreKit.Balance(CurrencyType.Premium));
                    Assert.True(HHFacebook.Instance().IsRewardedForLogin());
                    Assert.Equal(Scenes.GeneralRewards, StoreKit.Current);

                    // Logged in, the button logs out; a new login gives no second reward.
                    button.RefreshButtonState();
                    // Once rewarded, the button hides its incentive, and clicking it now logs out.
                    Assert.False(StoreKit.Find<Transform>(button, "Incentive").gameObject.activeSelf);
                    button.GetComponent<Button>().onClick.Invoke();
                    Assert.False(HHFacebook.Instance().IsLoggedIn());
                    // Logging in again through the same dialog succeeds but pays nothing, so the
                    // balance stays at 60.
                    StoreKit.Find<Button>(dialog, "Login").onClick.Invoke();
                    StoreKit.Settle();
                    Assert.Equal(60, StoreKit.Balance(CurrencyType.Premium));

                    // The splash restarts the game, which loads the state from the server again.
                    Assert.True(GameBoot.StepUntil(() => !GameHost.BootComplete, 10));
                    Assert.True(GameBoot.StepUntil(() => GameHost.BootComplete, 20));
                    Assert.True(HHFacebook.Instance().IsRewardedForLogin());
                    Assert.Equal(60, StoreKit.Balance(CurrencyType.Premium));
                }
                finally
                {
                    FB.LoginAvailable = false;
                    FB.Logout();
                }
            }
        }
    }
}
