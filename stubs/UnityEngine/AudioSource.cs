// Stands in for UnityEngine.AudioSource: plays nothing, but keeps its clip and settings and is playing for the clip's length.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private float m_Volume = 1f;
        private bool m_Mute;
        private float m_PlayEnd = -1f;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        /// <summary>
        /// True until the clip's length has passed since the last Play or PlayOneShot.
        /// </summary>
        public bool isPlaying { get { return m_PlayEnd >= 0f && Time.time < m_PlayEnd; } }

        public void Play()
        {
            _Start(m_Clip);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            _Start(clip);
        }

        public void Stop()
        {
            m_PlayEnd = -1f;
        }

        private void _Start(AudioClip clip)
        {
            float length = clip != null ? clip.length : 0f;
            m_PlayEnd = isPlaying ? Mathf.Max(m_PlayEnd, Time.time + length) : Time.time + length;
        }
    }
}
