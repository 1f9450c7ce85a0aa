using dalnevex.soccer;

namespace dortelor.game
{
	/// <summary>
	/// Values the third-party services are started with.
	/// </summary>
	public static class ThirdPartyConfig
	{
		/// <summary>
		/// The player's team id, used as the user id of the third-party services.
		/// </summary>
		public static string GetTeamId()
		{
			return Manager<GameStateManager>.Instance.GetLocalTeamId();
		}
	}
}
