namespace SportsData.Util
{
  using UnityRuntimePlatform = UnityEngine.RuntimePlatform;

	/// <summary>
	/// Helper methods regarding the supported platforms.
	/// </summary>
	public static class Platform
	{
		/// <summary>
		/// Converts the Unity RuntimePlatform value to a SportsData.Platform value.
		/// </summary>
		/// <param name="platform">Platform value provided by Unity</param>
		public static SportsData.Platform ConvertRuntimePlatform(UnityRuntimePlatform platform)
		{
			// Any platform other than Android or iPhone, editors included, maps to pc.
			switch (platform)
			{
				case UnityRuntimePlatform.Android:
					return SportsData.Platform.android;
				case UnityRuntimePlatform.IPhonePlayer:
					return SportsData.Platform.ios;
				default:
					return SportsData.Platform.pc;	// pc is the default value, keeping the enum compact and simple.
			}
		}
	}
}
