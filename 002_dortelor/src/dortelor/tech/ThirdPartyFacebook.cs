/*
 * Static Facebook hooks. Initialize logs, then starts HHFacebook's instance; terminate, pause and
 * resume do nothing.
 */
using UnityEngine;

namespace dortelor.tech {
	public static class ThirdPartyFacebook
	{
		public static void Initialize()
		{
			Debug.Log("Facebook init called");
			HHFacebook.Instance().Init();
		}

		public static void Terminate()
		{
		}

		public static void OnApplicationPause()
		{
		}

		public static void OnApplicationResume()
		{
		}
	}
}
