/// <summary>
/// Where and as whom the Sky client talks to the game server. There is no built-in address: the
/// host that starts the game sets skyHost (and skyEventsHost when events are served elsewhere) to
/// the server's base URL, ending in '/'.
/// </summary>
public static class SkyConfig
{
	/// <summary>
	/// Base URL of the server for API calls, e.g. the URL the server stand-in reports.
	/// </summary>
	public static string skyHost = string.Empty;

	/// <summary>
	/// Base URL for the long-lived events poll; empty means the API host.
	/// </summary>
	public static string skyEventsHost
	{
		get { return string.IsNullOrEmpty(_skyEventsHost) ? skyHost : _skyEventsHost; }
		set { _skyEventsHost = value; }
	}
	private static string _skyEventsHost = string.Empty;

	/// <summary>
	/// Path of the game's API module on the host; calls are appended to it.
	/// </summary>
	public static string apiPath = "api/Sports_v1/";

	public static string gameID = "bbfootball";
	public static string version = "1.0.0";
	public static string vendor = "GooglePlay";

	/// <summary>
	/// Picks the development keys of the third-party services.
	/// </summary>
	public static bool isDevServer = true;
}
