// Stand-in for Unity's audio (UnityEngine.AudioModule): clips read from WAV files (their length),
// sources that keep their settings and play time and print a [sound] line when they start.
using System;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>Reads the length from a RIFF/WAVE header (fmt and data chunks).</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            var clip = new AudioClip { name = name };
            if (wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF") return clip;
            int byteRate = 0;
            for (int p = 12; p + 8 <= wav.Length;)
            {
                string id = Encoding.ASCII.GetString(wav, p, 4);
                int size = BitConverter.ToInt32(wav, p + 4);
                if (id == "fmt " && p + 20 <= wav.Length) byteRate = BitConverter.ToInt32(wav, p + 16);
                else if (id == "data" && byteRate > 0) clip.length = (float)size / byteRate;
                p += 8 + size + (size & 1);
            }
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        public bool loop;
        /// <summary>
        /// mute and panStereo are only stored. A muted source still prints its [sound] line and
        /// keeps its play time, while in Unity mute silences the output and panStereo pans it.
        /// </summary>
        public bool mute;
        public bool playOnAwake = true;
        public float panStereo;
        bool m_Playing;
        float m_StartedAt;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        public float time
        {
            get
            {
                if (!m_Playing || m_Clip == null) return 0f;
                float t = Engine.s_UnscaledTime - m_StartedAt;
                return loop && m_Clip.length > 0 ? t % m_Clip.length : Math.Min(t, m_Clip.length);
            }
            set { m_StartedAt = Engine.s_UnscaledTime - value; }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                if (!loop && (m_Clip == null || Engine.s_UnscaledTime - m_StartedAt >= m_Clip.length)) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play()
        {
            if (m_Clip == null) return;
            m_Playing = true;
            m_StartedAt = Engine.s_UnscaledTime;
            Engine.Print("[sound] " + m_Clip.name);
        }

        public void Stop() => m_Playing = false;

        internal override void Activated()
        {
            if (playOnAwake && enabled) Play();
        }
    }
}
