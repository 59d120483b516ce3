// Stand-in for UnityEngine's AudioSource (engine not available): knows what it plays and for how long; nothing is heard.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool m_Playing, m_Paused;
        float m_Start, m_PausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        // Playing from Play until Stop, or until the clip has run its length (real time, scaled by pitch) unless looping.
        public bool isPlaying
        {
            get
            {
                if (m_Playing && (clip == null || !loop && Elapsed * Mathf.Abs(pitch) >= clip.length)) m_Playing = false;
                return m_Playing && !m_Paused;
            }
        }

        float Elapsed { get { return m_Paused ? m_PausedAt : Time.realtimeSinceStartup - m_Start; } }

        public void Play()
        {
            if (!isActiveAndEnabled) return; // a disabled source does not play
            m_Playing = true; m_Paused = false; m_Start = Time.realtimeSinceStartup;
        }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause()
        {
            if (!isPlaying) return;
            m_PausedAt = Elapsed;
            m_Paused = true;
        }
        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_Start = Time.realtimeSinceStartup - m_PausedAt;
        }
    }
}
