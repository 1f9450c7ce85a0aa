// Stand-in for the Unity engine: Canvas, the root of a UI hierarchy. Draws nothing.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}
