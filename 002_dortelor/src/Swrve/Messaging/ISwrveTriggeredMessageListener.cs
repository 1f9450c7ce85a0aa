/*
 * Listener interface that receives a triggered SwrveMessage and has a separate call to dismiss the
 * current message.
 */
namespace Swrve.Messaging
{
    public interface ISwrveTriggeredMessageListener
    {
        void OnMessageTriggered(SwrveMessage message);
        void DismissCurrentMessage();
    }
}
