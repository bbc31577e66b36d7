// Stand-in for UnityEngine.ParticleSystem, headless: Play and Stop do nothing, no particles are simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
