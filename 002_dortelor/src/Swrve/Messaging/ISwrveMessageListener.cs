/*
 * Listener interface with three callbacks, and each one receives the SwrveMessageFormat involved.
 */
namespace Swrve.Messaging
{
    public interface ISwrveMessageListener
    {
        void OnShow(SwrveMessageFormat format);
        void OnShowing(SwrveMessageFormat format);
        void OnDismiss(SwrveMessageFormat format);
    }
}
