// Stand-in for the Unity engine: a light component (written by the vendors helper because the
// Sunshine stand-in keeps one). It lights nothing.
namespace UnityEngine
{
    public class Light : Behaviour
    {
    }
}
