/*
 * Wraps the Facebook SDK for the game behind one lazily created instance. Init starts or
 * reactivates the SDK, and Login requests permissions and routes the SDK callback to the LoggedIn
 * or FailedToLogin subscribers. PlayerPrefs flags record whether the like and login dialogs have
 * been shown, and the login reward is built from tuning data and granted through a game state
 * transform only while the user state says it was not received. While the SDK hides the game, time
 * scale drops to 0.
 */
using dalnevex.soccer;
using Analytics = dalnevex.soccer.Analytics;
using dortelor.tech;
using SportsData;
using System;
using System.Text;
using UnityEngine;


public class HHFacebook
{
    #region PRIVATE_MEMBERS

    /// <summary>
    /// PlayerPrefs keys whose int values are read back as shown or not shown by
    /// GetBoolFromPlayerPrefs.
    /// </summary>
    private const string FACEBOOK_LIKE_DIALOG_STATE_KEY = "FACEBOOK_LIKE_DIALOG_IS_SHOWN";
    private const string FACEBOOK_LOGIN_DIALOG_STATE_KEY = "FACEBOOK_LOGIN_DIALOG_IS_SHOWN";

    private const int DIALOG_IS_SHOWN_DEFAULT_VALUE = 1;
    private const int DIALOG_IS_NOT_SHOWN_DEFAULT_VALUE = 0;

    // Permissions
    private const string FACEBOOK_PERMISSION_EMAIL = "email";
    private const string FACEBOOK_PERMISSION_FRIEND_LIST = "user_friends";
    private const string FACEBOOK_PERMISSION_LIKES = "user_likes";

    /// <summary>
    /// Created on the first Instance() call and reused afterwards.
    /// </summary>
    private static HHFacebook _Instance = null;

    #endregion
    #region PUBLIC_MEMBERS

    /// <summary>
    /// Raised from OnLoggedIn only when the SDK reports a logged-in user; either handler may be
    /// null.
    /// </summary>
    public Action LoggedIn;
    public Action<string> FailedToLogin;

    #endregion
    #region CONSTRUCTOR

    private HHFacebook() { }

    #endregion
    #region PRIVATE_METHODS

    private void OnInit()
    {
        // Callback of FB.Init; the app activation event is sent only once the SDK reports itself
        // initialized.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    #endregion
    #region PUBLIC_METHODS

    // A static method that implements the singleton pattern.
    public static HHFacebook Instance()
    {
        if(_Instance == null)
        {
            _Instance = new HHFacebook();
        }

        return _Instance;
    }

    public void Init()
    {
        // FB.Init runs only on the first call; later calls just log a new activation.
        if (!FB.IsInitialized)
        {
            FB.Init(OnInit, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event.
            // This is necessary when the game details view will be closed and the game will perform a new session
            FB.ActivateApp();
        }
    }

    public void Login()
    {
        // It is best practice to use scopes based on the features used by the game. These scopes get user email, friends list and likes.
        string[] permissionsArray = {
            FACEBOOK_PERMISSION_EMAIL,
            FACEBOOK_PERMISSION_FRIEND_LIST,
            FACEBOOK_PERMISSION_LIKES,
        };
        // Joins the scopes with a trailing comma, giving "email,user_friends,user_likes,".
        var stringBuilder = new StringBuilder();

        foreach(string permission in permissionsArray)
        {
            stringBuilder.Append(permission);
            stringBuilder.Append(",");
        }

        FB.Login(stringBuilder.ToString(), OnLoggedIn);
    }

    public void Logout()
    {
        FB.Logout();
        Analytics.SendEventWithDefaults("facebook/logout");
    }

    /// <summary>
    /// A missing key reads as false; a stored value reads as true unless it equals 0, so 1 gives
    /// true.
    /// </summary>
    private bool GetBoolFromPlayerPrefs(string key)
    {
        if(PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetInt(key) != DIALOG_IS_NOT_SHOWN_DEFAULT_VALUE;
        }

        return false;
    }

    public bool IsLikeDialogShown()
    {
        return this.GetBoolFromPlayerPrefs(FACEBOOK_LIKE_DIALOG_STATE_KEY);
    }

    public bool IsLoginDialogShown()
    {
        return this.GetBoolFromPlayerPrefs(FACEBOOK_LOGIN_DIALOG_STATE_KEY);
    }

    public bool IsRewardedForLogin()
    {
        GameStateProxy state = Manager<GameStateManager>.Instance.GetGameStateProxy();
        return state.user.isFBLoginRewardReceived;
    }

    public void ShowLikeDialog()
    {
        // The flag is written before the dialog is requested, so IsLikeDialogShown returns true
        // from here on.
        PlayerPrefs.SetInt(FACEBOOK_LIKE_DIALOG_STATE_KEY, DIALOG_IS_SHOWN_DEFAULT_VALUE);
        ModalDialogManager.Instance.ShowFacebookLikeDialog(ScreenManager.Instance.CurrentScreen);
    }

    public void ShowLoginDialog()
    {
        PlayerPrefs.SetInt(FACEBOOK_LOGIN_DIALOG_STATE_KEY, DIALOG_IS_SHOWN_DEFAULT_VALUE);
        // The reward from GetLoginReward is handed to the dialog along with the current screen.
        ModalDialogManager.Instance.ShowFacebookLoginDialog(ScreenManager.Instance.CurrentScreen, this.GetLoginReward());
    }

    /// <summary>
    /// After this both IsLikeDialogShown and IsLoginDialogShown return false, since the keys no
    /// longer exist.
    /// </summary>
    public void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteKey(FACEBOOK_LIKE_DIALOG_STATE_KEY);
        PlayerPrefs.DeleteKey(FACEBOOK_LOGIN_DIALOG_STATE_KEY);
    }

    public bool IsLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    public SportsData.GeneralReward GetLoginReward()
    {
        CurrencyDict loginReward = Manager<GameStateManager>.Instance.tuning.clientdisplay.FacebookLoginReward;

        // Copies each currency amount into a new dictionary, so the returned reward does not share
        // the tuning dictionary; tuning {Coins: 50} yields Currency[Coins] = 50.
        SportsData.GeneralReward generalReward = new SportsData.GeneralReward();
        generalReward.Currency = new System.Collections.Generic.Dictionary<CurrencyType, int>();

        foreach (CurrencyType currency in loginReward.Keys)
        {
            generalReward.Currency[currency] = loginReward[currency];
        }

        return generalReward;
    }

    private void OnLoggedIn(FBResult result)
    {
        // Success is judged by FB.IsLoggedIn after the callback, not by the result; otherwise
        // result.Error goes to FailedToLogin.
        if (HHFacebook.Instance().IsLoggedIn())
        {
            if (this.LoggedIn != null)
            {
                this.LoggedIn();
            }

            Analytics.SendEventWithDefaults("facebook/login");
        }
        else
        {
            this.OnFailedToLogin(result.Error);
        }
    }

    private void OnFailedToLogin(string message)
    {
        if (this.FailedToLogin != null)
        {
            this.FailedToLogin(message);
        }
    }

    public void GiveLoginReward()
    {
        // Skips the transform when isFBLoginRewardReceived is already true in the game state.
        if (!this.IsRewardedForLogin())
        {
            Manager<GameStateManager>.Instance.DoTransform(TransformApi.GiveFacebookLoginReward);
        }
    }

    public void GoToAppPage()
    {
        // The page address comes from tuning data; the analytics event is sent after the URL is
        // opened.
        Application.OpenURL(Manager<GameStateManager>.Instance.tuning.clientdisplay.FacebookPageUrl);
        Analytics.SendEventWithDefaults("facebook/appUrl");
    }

    #endregion
}
