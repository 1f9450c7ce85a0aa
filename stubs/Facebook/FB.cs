// Stand-in for the Facebook SDK: it initializes, and a login is cancelled (no account on this
// machine) unless LoginAvailable was set by the caller's own code.
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);
public delegate void FacebookDelegate(FBResult result);

public static class FB
{
	/// <summary>
	/// When true, the next logins succeed.
	/// </summary>
	public static bool LoginAvailable = false;

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }
	public static int AppActivations { get; private set; }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
	{
		IsInitialized = true;
		if (onInitComplete != null)
			onInitComplete();
	}

	/// <summary>
	/// Logs an app activation (a new session) to the service.
	/// </summary>
	public static void ActivateApp()
	{
		AppActivations++;
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		IsLoggedIn = LoginAvailable;
		if (callback != null)
			callback(LoginAvailable ? new FBResult("{\"is_logged_in\":true}", null) : new FBResult("{\"cancelled\":true}", "Login cancelled"));
	}

	public static void Logout()
	{
		IsLoggedIn = false;
	}
}
