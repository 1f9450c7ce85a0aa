// Stand-in for the Unity engine: Light. It lights nothing.
namespace UnityEngine
{
    public class Light : Behaviour
    {
    }
}
