/*
 * Stores the audio and alert settings in PlayerPrefs as 0 or 1 ints, and applies each setting to
 * the audio system or to notifications when it is set. Init reapplies the stored music and sound
 * choices. The URLs are read from the game state manager's tuning data.
 */
using UnityEngine;
using System;
using dalnevex.soccer;

public static class Options
{
    private const string MUSIC_STATE_KEY = "MusicState";
    private const string SFX_STATE_KEY = "SFXState";
    private const string ALERTS_STATE_KEY = "AlertsState";
	private const string MAIN_THEME_NAME = "Boot";
    
    private static void SetPlayerPrefBoolFromInt(string key, bool value)
    {
        PlayerPrefs.SetInt(key, Convert.ToInt32(value));
    }

    /// <summary>
    /// Any nonzero stored int reads as true, and a missing key falls back to defaultValue.
    /// </summary>
    private static bool GetPlayerPrefBoolFromInt(string key, bool defaultValue)
    {
        return Convert.ToBoolean(PlayerPrefs.GetInt(key, defaultValue ? 1 : 0));
    }

    public static void Init()
    {
        // Assigning each property to itself reruns its setter, which pushes the stored value into
        // AudioController. On first run that value is true.
        Music = Music;
        Sound = Sound;
    }
    
    public static bool Alerts
    {
        get
        {
			bool isEnabled = GetPlayerPrefBoolFromInt(ALERTS_STATE_KEY, true);
			// Reports off when the system has notifications disabled, even if the player left
			// alerts on.
			return isEnabled && NotificationSystem.Instance().SystemNotificationsEnabled();
        }
        set
        {
            SetPlayerPrefBoolFromInt(ALERTS_STATE_KEY, value);
            // Turning alerts off also cancels notifications already scheduled through
            // NotificationSystem.
            if (!value)
            {
                NotificationSystem.Instance().StopAll();
            }
        }
    }
    
    public static bool Music
    {
        get
        {
            return GetPlayerPrefBoolFromInt(MUSIC_STATE_KEY, true);
        }
        set
        {
            SetPlayerPrefBoolFromInt(MUSIC_STATE_KEY, value);
            AudioController.EnableMusic(value);

            if (value)
            {
				AudioController.GetCategory("Music").Volume = 1f;
				// The main theme starts only if it is not already playing, so turning music back
				// on does not restart it.
				if (!AudioController.IsPlaying(MAIN_THEME_NAME))
				{
					AudioController.PlayMusic(MAIN_THEME_NAME);
				}
            }
            else
            {
                AudioController.GetCategory("Music").Volume = 0;
            }
        }
    }
    
    public static bool Sound
    {
        get
        {
            return GetPlayerPrefBoolFromInt(SFX_STATE_KEY, true);
        }
        set
        {
            SetPlayerPrefBoolFromInt(SFX_STATE_KEY, value);
            AudioController.MuteSound(!value);
        }
    }

    public static string DortelorUrl { get{ return Manager<GameStateManager>.Instance.tuning.clientdisplay.DortelorUrl; } }

    public static string PrivacyPolicyUrl { get{ return Manager<GameStateManager>.Instance.tuning.clientdisplay.PrivacyPolicyUrl; } }

    public static string TermsOfUseUrl { get{ return Manager<GameStateManager>.Instance.tuning.clientdisplay.TermsOfUseUrl; } }
}
