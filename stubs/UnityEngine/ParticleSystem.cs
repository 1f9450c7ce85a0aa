// Stand-in for the Unity engine: ParticleSystem. It keeps whether it is playing; no particle is
// simulated.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
        public void Clear() { }
    }
}
