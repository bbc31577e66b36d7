// Stand-in for UnityEngine.Animation (legacy animation), headless: playing is a plain flag, no clip is sampled.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        // Plays the default clip.
        public bool Play()
        {
            isPlaying = enabled;
            return isPlaying;
        }
    }
}
