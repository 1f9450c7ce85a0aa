// Plain stand-in of the Unibill billing SDK: the stores a build can bill through.
namespace Unibill.Impl
{
    public enum BillingPlatform
    {
        GooglePlay,
        UnityEditor,
        FakeStore,
    }
}
