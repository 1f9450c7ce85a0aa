namespace dortelor.game
{
	/// <summary>
	/// Facts about this build that requests carry to the server.
	/// </summary>
	public static class BuildConfig
	{
		/// <summary>
		/// Version of the SportsData assembly the client runs, so type names written into requests
		/// resolve against the same library on the server.
		/// </summary>
		public static readonly string SportsDataAssemblyVersion = typeof(SportsData.ApiParams).Assembly.GetName().Version.ToString();
	}
}
