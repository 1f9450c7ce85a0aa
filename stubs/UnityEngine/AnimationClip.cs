// Stand-in for the Unity engine: AnimationClip, a named clip with a length; nothing is played.
namespace UnityEngine
{
    public class Motion : Object
    {
    }

    public sealed class AnimationClip : Motion
    {
        public float length { get; set; }
        public bool legacy { get; set; }
    }
}
