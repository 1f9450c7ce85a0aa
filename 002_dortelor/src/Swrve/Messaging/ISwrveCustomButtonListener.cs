/*
 * Listener interface with one callback that receives a custom action string.
 */
namespace Swrve.Messaging
{
    public interface ISwrveCustomButtonListener
    {
        void OnAction(string customAction);
    }
}
