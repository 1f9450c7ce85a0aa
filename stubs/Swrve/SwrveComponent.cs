// Stand-in for the Swrve SDK's Unity component (analytics and in-app messaging service): keeps the
// configuration and hands out the SDK object; nothing is sent anywhere.
using UnityEngine;

namespace Swrve
{
	public class SwrveComponent : MonoBehaviour
	{
		private static SwrveComponent _instance;

		/// <summary>
		/// The component of the scene, created on a hidden object when there is none.
		/// </summary>
		public static SwrveComponent Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = (SwrveComponent)FindObjectOfType(typeof(SwrveComponent));
					if (_instance == null)
					{
						var go = new GameObject("SwrveComponent");
						DontDestroyOnLoad(go);
						_instance = go.AddComponent<SwrveComponent>();
					}
				}
				return _instance;
			}
		}

		public SwrveConfig Config = new SwrveConfig();
		public SwrveSDK SDK = new SwrveSDK();

		/// <summary>
		/// Starts the SDK for the app with the configuration set beforehand.
		/// </summary>
		public void Init(int appId, string apiKey)
		{
			SDK.Init(appId, apiKey, Config);
		}

		void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}
	}
}
