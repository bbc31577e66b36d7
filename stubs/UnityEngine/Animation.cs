// Stand-in for UnityEngine.Animation (legacy animation), headless: no clip is sampled.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        // Plays the default clip.
        public bool Play()
        {
            return enabled;
        }
    }
}
