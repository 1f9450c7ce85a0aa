/*
 * Creates a Kochava component on a new GameObject with debug mode off; Terminate destroys that
 * object, and the pause hooks do nothing.
 */
using UnityEngine;

namespace dortelor.tech
{
	public static class ThirdPartyKochava {

		private static Kochava kochava;
		private static GameObject goKochava = null;
		
		public static void Initialize()
		{
			// The static app id is set before the component is created.
			Kochava.kochavaAppId = "YOUR_KOCHAVA_APP_ID";
			
			goKochava = new GameObject("Kochava");
			kochava = goKochava.AddComponent<Kochava>();
			
			kochava.debugMode = false;
		}
		
		public static void Terminate()
		{
			UnityEngine.Object.Destroy(goKochava);
		}
		
		public static void OnApplicationPause()
		{}
		
		public static void OnApplicationResume()
		{}
	}
}
