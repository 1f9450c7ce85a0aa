/*
 * Starts and stops the Tapjoy plugin. Initialize creates a GameObject holding the plugin, attaches
 * the current thread to JNI on Android, and runs the caller's registration delegate. It then
 * connects with dev or production credentials, passing flags that turn logging off and use the
 * team id as the user id. Pause and resume are forwarded to the plugin only while its GameObject
 * exists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using dortelor.game;

namespace dortelor.tech
{
	public static class ThirdPartyTapjoy
	{
		public delegate void RegisterEventHandlers();
		public delegate void UnregisterEventHandlers();

		static private GameObject goTapjoyPlugin = null;
		
		public static void Initialize(RegisterEventHandlers registerEventHandlers)
		{	
			goTapjoyPlugin = new GameObject();
	        goTapjoyPlugin.AddComponent<TapjoyPlugin>();
			
			if (Application.platform == RuntimePlatform.Android)
			{
				AndroidJNI.AttachCurrentThread();
			}
			
			// Register the event handlers
			registerEventHandlers();
			
			string appID = SkyConfig.isDevServer ? "YOUR_TAPJOY_DEV_APP_ID" : "YOUR_TAPJOY_PRODUCTION_APP_ID";
			string appSecret = SkyConfig.isDevServer ? "YOUR_TAPJOY_DEV_SECRET_KEY" : "YOUR_TAPJOY_PRODUCTION_SECRET_KEY";
			
			Dictionary<string,object> connectionFlags = new Dictionary<string,object>();
			{
				string key = string.Empty;
				key = "enable_logging";
				connectionFlags.Add(key, false);
				connectionFlags.Add("user_id", ThirdPartyConfig.GetTeamId());
			}
			TapjoyPlugin.RequestTapjoyConnect(appID, appSecret, connectionFlags);
		}
		
		/// <summary>
		/// The unregister delegate is invoked without a null check, so callers must pass one.
		/// </summary>
		public static void Terminate(UnregisterEventHandlers unregisterEventHandlers)
		{
			UnityEngine.Object.Destroy(goTapjoyPlugin);
			// Unregister the event handlers
			unregisterEventHandlers();
		}
		
		public static void OnApplicationPause()
		{
			// Unity's overloaded null comparison also treats the object as missing once
			// Terminate's Destroy has taken effect.
			if( goTapjoyPlugin == null )
				return;
			
			TapjoyPlugin.AppPause();
		}
		
		public static void OnApplicationResume()
		{
			if( goTapjoyPlugin == null )
				return;
			
			TapjoyPlugin.AppResume();
		}
	}
}
