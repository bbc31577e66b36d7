// Stand-in for UnityEngine audio (AudioSource, AudioClip, AudioListener), headless: plain state, no sound; a clip of known length stops after it in game time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Seconds; 0 for a clip whose length is not known (a blank asset).
        public float length { get; set; }
    }

    public class AudioListener : Behaviour
    {
        private static float s_Volume = 1f;
        public static float volume { get { return s_Volume; } set { s_Volume = Mathf.Clamp01(value); } }
    }

    public class AudioSource : Behaviour
    {
        private bool m_Playing;
        private float m_StartTime;
        private float m_Volume = 1f;

        public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;

        public bool isPlaying
        {
            get
            {
                if (m_Playing && clip != null && clip.length > 0f && pitch != 0f && Time.time - m_StartTime >= clip.length / Mathf.Abs(pitch))
                {
                    m_Playing = false;
                }
                return m_Playing;
            }
        }

        // As in Unity, a source with no clip plays nothing.
        public void Play()
        {
            m_Playing = clip != null;
            m_StartTime = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
