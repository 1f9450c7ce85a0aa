/*
 * Public enum of orientations where Both is its own value 2, not Portrait combined with Landscape
 * (0 | 1 = 1).
 */
namespace Swrve.Messaging
{
    public enum SwrveOrientation
    {
        Portrait,
        Landscape,
        Both
    }
}
