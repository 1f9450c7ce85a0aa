// Stand-in for the Unibill billing library: the stores it can bill through.
namespace Unibill.Impl
{
	public enum BillingPlatform
	{
		GooglePlay,
		AmazonAppstore,
		AppleAppStore,
	}
}
