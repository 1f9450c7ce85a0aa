/*
 * Public enum of three action kinds, numbered 0 to 2 by declaration order.
 */
namespace Swrve.Messaging
{
    public enum SwrveActionType
    {
        Install,
        Dismiss,
        Custom
    }
}
