/*
 * Static helpers for a Unity app on Android: screen-size caching, SD/HD choice, device
 * identifiers, proxy settings, OS version parsing and language naming. SetDefaultScreenDim fills
 * the cached default size that GetDisplayQuality reads, so it must run first or quality falls back
 * to SD. The device-ID dictionary is built once, on first read of DeviceIDs, through Java calls,
 * and the same dictionary is handed back afterwards. The proxy, OS version and language helpers
 * query the platform again on each call.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;

using MathUtil;

namespace dortelor.tech {
	public static class PlatformSettings
	{
		/// <summary>
		/// Stays disabled, with an empty host and port 0, unless AndroidGetProxySettings finds both
		/// a host and a non-zero port.
		/// </summary>
		public class ProxySettings
		{
			public bool enabled;
			public string hostname;
			public int port;

			public ProxySettings() {
				enabled = false;
				hostname = string.Empty;
				port = 0;
			}

			public string GetUri()
			{
				return "http://" + hostname + ":" + port;
			}
		}

		public const string DEFAULT_SCREEN_WIDTH_PREF_KEY = "DefaultScreenWidthKey";
		public const string DEFAULT_SCREEN_HEIGHT_PREF_KEY = "DefaultScreenHeightKey";
		public static Dictionary<string, object> DeviceIDs
		{
			get
			{
				if (_deviceIDs == null) _deviceIDs = GetDeviceIDs();
				return _deviceIDs;
			}
		}

		public enum DisplayQuality
		{
			SD,
			HD
		}

		/// <summary>
		/// The regex has no anchors, so IsMatch is true for any token that contains a digit or a
		/// dot anywhere in it.
		/// </summary>
		private const string REGEX_VALID_CHARACTERS = @"[0-9.]";
		private static Dictionary<string, object> _deviceIDs = null;
		private static Regex sRegexValid = new Regex(REGEX_VALID_CHARACTERS);
		/// <summary>
		/// Zero until SetDefaultScreenDim runs; GetDisplayQuality reads only its width.
		/// </summary>
		private static Resolution _cachedDefaultScreenDim;
		private static Resolution _cachedNativeScreenDim;

		//
		// Resolution change has happened, call the system function to delegate finding default resolution to OS
		//
		public static void SetDefaultScreenDim(float scale, Action OnPreResolutionChange)
		{
			Debug.Log(string.Format("Caching Screen Resolution at {0}%", scale ));

			int width = Screen.width;
			int height = Screen.height;

			// Both keys must be present; if only one is saved, the screen size or the scaled size
			// is used instead.
			bool hasPrefs = PlayerPrefs.HasKey(DEFAULT_SCREEN_WIDTH_PREF_KEY) && PlayerPrefs.HasKey(DEFAULT_SCREEN_HEIGHT_PREF_KEY);

			// Saved prefs win over scale. Without prefs, a scale of 0.5 on a 2560x1600 current
			// resolution gives 1280x800, and a scale of about 1 keeps Screen.width and
			// Screen.height.
			if (hasPrefs)
			{
				width = PlayerPrefs.GetInt(DEFAULT_SCREEN_WIDTH_PREF_KEY);
				height = PlayerPrefs.GetInt(DEFAULT_SCREEN_HEIGHT_PREF_KEY);
			}
			else if (!Mathf.Approximately(scale, 1.0f))
			{
				width = Mathf.RoundToInt(Screen.currentResolution.width * scale);
				height = Mathf.RoundToInt(Screen.currentResolution.height * scale);
			}

			_cachedDefaultScreenDim.width = width;
			_cachedDefaultScreenDim.height = height;

			// The callback and the fullscreen SetResolution run only when the target differs from
			// the current screen, so listeners are not told about a no-op resize.
			if (Screen.width != width || Screen.height != height)
			{
				// let other objects prepare themselves for resize
				if (OnPreResolutionChange != null)
					OnPreResolutionChange();

				Screen.SetResolution(width, height, true);
			}
		}

		//
		// We are storing current dimension in res only because we want to run at 50% of native res
		// So we are storing the native dim separately so other object can resize themselves, if
		// needed, just by calling this function. NOTE this does not attempt to set the resolution.
		//
		public static void StoreNativeScreenDim(int width, int height)
		{
			Debug.Log(string.Format("Caching Native Screen Resolution at {0}x{1}", width, height));

			_cachedNativeScreenDim.width = width;
			_cachedNativeScreenDim.height = height;
		}

		/// <summary>
		/// Both return 0 until StoreNativeScreenDim has been called.
		/// </summary>
		public static int GetNativeWidth() { return _cachedNativeScreenDim.width; }
		public static int GetNativeHeight() { return _cachedNativeScreenDim.height; }

		private static Dictionary<string, object> GetDeviceIDs()
		{
			// Always starts with Unity's unique identifier. Each Java-sourced value is added under
			// its own key only when the call returns non-null, so the key set varies by device.
			Dictionary<string, object>  deviceIDs = new Dictionary<string, object>{{"android_uid", UnityEngine.SystemInfo.deviceUniqueIdentifier}};
			using(AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				if(unityPlayer != null)
				{
					AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
					AndroidJavaObject content = currentActivity.Call<AndroidJavaObject>("getContentResolver");
					using(AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure"))
					{
						string android_ID = secure.CallStatic<string>("getString", content, "android_id");
						if(android_ID != null) deviceIDs["android_id"] = android_ID;
					}
					AndroidJavaObject androidWifiManager = currentActivity.Call<AndroidJavaObject>("getSystemService", "wifi");
					if(androidWifiManager != null)
					{
						AndroidJavaObject thisConnection = androidWifiManager.Call<AndroidJavaObject>("getConnectionInfo");
						string ma = thisConnection.Call<string>("getMacAddress");
						if(ma != null)
							deviceIDs["android_wifi_mac"] = ma;
					}
					AndroidJavaObject androidPhoneManager = currentActivity.Call<AndroidJavaObject>("getSystemService", "phone");
					if(androidPhoneManager != null)
					{
						string iMEI = androidPhoneManager.Call<string>("getDeviceId");
						if(iMEI != null)
							deviceIDs["android_imei"] = iMEI;
					}
				}
			}

			// Build fields are read only when the parsed OS version is at least 2.3. A version of
			// "0", returned when no token qualifies, compares below this and skips the block.
			VersionNumber fixOsSerialMin = new VersionNumber("2.3");

			VersionNumber os = PlatformSettings.GetOSVersion();

			if(os >= fixOsSerialMin)
			{
				using(AndroidJavaObject build = new AndroidJavaObject("android.os.Build"))
				{
					if(build != null)
					{
						string serial = build.GetStatic<string>("SERIAL");
						if(serial != null)
							deviceIDs["android_serial"] = serial;

						string model = build.GetStatic<string>("MODEL");
						if(model != null)
							deviceIDs["android_model"] = model;
						
						string version = PlatformSettings.GetOSVersion().ToString();
						if(version != null)
							deviceIDs["android_version"] = version;
					}
				}

				string gpu = UnityEngine.SystemInfo.graphicsDeviceName;
				if(gpu != null)
					deviceIDs["android_gpu"] = gpu;
			}

			return deviceIDs;
		}

		public static ProxySettings AndroidGetProxySettings()
		{
			// Java's getProperty returns the given default when a property is unset: an empty
			// host, or "0" for the port.
			ProxySettings ret_val = new ProxySettings();
			using(var system = new AndroidJavaClass("java/lang/System"))
			{
				ret_val.hostname = system.CallStatic<string>("getProperty", "http.proxyHost", string.Empty);
				string proxyPort = system.CallStatic<string>("getProperty", "http.proxyPort", "0");
				// Convert.ToInt32 throws a FormatException if the port property is not a whole
				// number.
				ret_val.port = System.Convert.ToInt32( proxyPort );
			}

			if (ret_val.port != 0 && ret_val.hostname != string.Empty)
				ret_val.enabled = true;

			return ret_val;
		}

		public static ProxySettings GetProxySettings()
		{
			// Delegates to the Android reader whatever the platform.
			return AndroidGetProxySettings();
		}

		public static VersionNumber GetOSVersion()
		{
			string rawVersion = SystemInfo.operatingSystem;
			char[] separators = { ' ' };
			// For an operating-system string such as "Android OS 8.1.0 / API-27", the split yields
			// "Android", "OS", "8.1.0", …, and the first token with a digit or dot, "8.1.0", is
			// used.
			string[] tokens = rawVersion.Split(separators);
			string osVersion = "0";
			for (int i = 0; i < tokens.Length; i++) {
				if (sRegexValid.IsMatch (tokens [i])) {
					osVersion = tokens [i];
					break;
				}
			}
			return new VersionNumber(osVersion);
		}

		public static void SetQualityBasedOnDevice()
		{
		}

		public static DisplayQuality GetDisplayQuality()
		{
			// If the default size was never cached, the width is 0 and the check below yields SD.
			Debug.Assert(_cachedDefaultScreenDim.width > 0 && _cachedDefaultScreenDim.height > 0, "Cannot determine if game is HD/SD - Defaulting to SD");

			DisplayQuality quality = DisplayQuality.SD;

			// Only width counts: 2048x1536 is HD, while 1280x800 or 1920x1080 is SD.
			if (_cachedDefaultScreenDim.width >= 2048)
			{
				quality = DisplayQuality.HD;
			}

			return quality;
		}

		public static string GetLanguage()
		{
			switch (Application.systemLanguage)
			{
				// Unknown is reported as English.
				case SystemLanguage.Unknown:
					Debug.LogWarning("The system language of this application is Unknown - defaulting to English");
					return SystemLanguage.English.ToString();
				case SystemLanguage.Chinese:
				{
					// is it Traditional or Simplified chinese?
					AndroidJavaClass jc = new AndroidJavaClass("java/util/Locale");
					AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getDefault");
					string name = jo.Call<string>("toString");
					// Only the locale string "zh_TW", in any case, counts as Traditional; every
					// other Chinese locale, for example "zh_HK", returns Chinese_Simplified.
					if (System.String.Equals(name, "zh_TW", System.StringComparison.OrdinalIgnoreCase))
						return SystemLanguage.Chinese.ToString() + "_Traditional";
					else
						return SystemLanguage.Chinese.ToString() + "_Simplified";
				}
				default:
					// Returns the enum name, for example "French".
					return Application.systemLanguage.ToString();
			}
		}
	}
}
