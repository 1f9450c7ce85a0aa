/*
 * Listener interface whose single callback takes an app store URL string and returns a bool.
 */
namespace Swrve.Messaging
{
    public interface ISwrveInstallButtonListener
    {
        bool OnAction(string gameAppStoreUrl);
    }
}
