// Stand-in for the Unibill billing library: the store of this Android build.
using Unibill.Impl;

public static class Unibiller
{
	public static BillingPlatform BillingPlatform
	{
		get { return BillingPlatform.GooglePlay; }
	}
}
