// Engine stand-in (Unity 4 UnityEngine): AudioClip, AudioSource (play clock on Time.time) and Microphone (silent device).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        int m_Samples, m_Channels = 1, m_Frequency = 44100;
        float[] m_Data;   // made when samples are first read or written
        internal byte[] fileBytes;

        public int samples { get { return m_Samples; } }
        public int channels { get { return m_Channels; } }
        public int frequency { get { return m_Frequency; } }
        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("AudioClip.Create: bad length, channels or frequency");
            // _3D and stream are dropped here; in Unity the _3D flag makes the clip a positional
            // 3D sound.
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
        }

        float[] Data { get { return m_Data ?? (m_Data = new float[(long)m_Samples * m_Channels]); } }

        /// <summary>Reads samples from offsetSamples on, wrapping round the end as Unity does.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            float[] d = Data;
            if (d.Length == 0) return false;
            int start = offsetSamples * m_Channels;
            for (int i = 0; i < data.Length; i++) data[i] = d[(int)(((long)start + i) % d.Length)];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            float[] d = Data;
            if (d.Length == 0) return false;
            int start = offsetSamples * m_Channels;
            for (int i = 0; i < data.Length; i++) d[(int)(((long)start + i) % d.Length)] = data[i];
            return true;
        }

        /// <summary>A clip from a sound file: 16-bit PCM WAV is decoded; MP3 gets its length from its frame header; others stay empty.</summary>
        internal static AudioClip FromFile(string name, byte[] bytes)
        {
            var clip = new AudioClip { name = name, fileBytes = bytes };
            if (bytes == null || bytes.Length < 12) return clip;
            if (bytes[0] == 'R' && bytes[1] == 'I' && bytes[2] == 'F' && bytes[3] == 'F') clip.ReadWav(bytes);
            else clip.ReadMp3(bytes);
            return clip;
        }

        void ReadWav(byte[] b)
        {
            int pos = 12, bits = 16;
            while (pos + 8 <= b.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                int body = pos + 8;
                if (id == "fmt " && body + 16 <= b.Length)
                {
                    m_Channels = BitConverter.ToInt16(b, body + 2);
                    m_Frequency = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToInt16(b, body + 14);
                }
                else if (id == "data" && m_Channels > 0 && bits > 0)
                {
                    size = Math.Min(size, b.Length - body);
                    int frameBytes = m_Channels * bits / 8;
                    m_Samples = size / frameBytes;
                    if (bits == 16)
                    {
                        m_Data = new float[m_Samples * m_Channels];
                        for (int i = 0; i < m_Data.Length; i++) m_Data[i] = BitConverter.ToInt16(b, body + i * 2) / 32768f;
                    }
                    return;
                }
                pos = body + size + (size & 1);
            }
        }

        static readonly int[] Mp3Rates1 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        static readonly int[] Mp3Rates2 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
        static readonly int[] Mp3Freqs = { 44100, 48000, 32000 };

        void ReadMp3(byte[] b)
        {
            int pos = 0;
            if (b[0] == 'I' && b[1] == 'D' && b[2] == '3')
                pos = 10 + ((b[6] & 0x7F) << 21 | (b[7] & 0x7F) << 14 | (b[8] & 0x7F) << 7 | (b[9] & 0x7F));
            for (; pos + 4 <= b.Length; pos++)
            {
                if (b[pos] != 0xFF || (b[pos + 1] & 0xE0) != 0xE0) continue;
                int version = (b[pos + 1] >> 3) & 3;      // 3 = MPEG1, 2 = MPEG2, 0 = MPEG2.5
                int layer = (b[pos + 1] >> 1) & 3;        // 1 = layer III
                int rateIndex = b[pos + 2] >> 4, freqIndex = (b[pos + 2] >> 2) & 3;
                if (version == 1 || layer != 1 || rateIndex == 0 || rateIndex == 15 || freqIndex == 3) continue;
                int kbps = (version == 3 ? Mp3Rates1 : Mp3Rates2)[rateIndex];
                m_Frequency = Mp3Freqs[freqIndex] / (version == 3 ? 1 : version == 2 ? 2 : 4);
                m_Channels = (b[pos + 3] >> 6) == 3 ? 1 : 2;
                double seconds = (b.Length - pos) * 8.0 / (kbps * 1000.0);
                m_Samples = (int)(seconds * m_Frequency);
                return;
            }
        }
    }

    /// <summary>Plays nothing audible; keeps Unity's play state, with the play position following Time.time, and logs
    /// which clip it starts playing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;

        bool m_Playing;
        float m_Position, m_Since;

        float Position()
        {
            float t = m_Position + (m_Playing ? (Time.time - m_Since) * pitch : 0f);
            float len = clip == null ? 0f : clip.length;
            if (len <= 0f) return 0f;
            return loop ? t % len : Math.Min(t, len);
        }

        public float time
        {
            get { return Position(); }
            set { m_Position = value; m_Since = Time.time; }
        }

        public bool isPlaying
        {
            get { return m_Playing && clip != null && (loop || m_Position + (Time.time - m_Since) * pitch < clip.length); }
        }

        /// <summary>Starts from the paused position, or from the start after Stop or the end.</summary>
        public void Play()
        {
            if (m_Playing || (clip != null && m_Position >= clip.length)) m_Position = 0f;
            m_Playing = true;
            m_Since = Time.time;
            if (clip != null) Debug.Log("AudioSource " + gameObject.name + " plays " + clip.name + " (" + clip.length.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " s)");
        }

        public void Pause()
        {
            if (!m_Playing) return;
            m_Position = Position();
            m_Playing = false;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Position = 0f;
        }
    }

    /// <summary>A device microphone that records silence into a clip, at the speed of the frame clock.</summary>
    public static class Microphone
    {
        static AudioClip s_Clip;
        static bool s_Recording, s_Loop;
        static float s_Start;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            // deviceName is ignored, so every device name shares this one silent recording; Unity
            // records each named device into its own clip.
            s_Clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
            s_Loop = loop;
            s_Start = Time.time;
            s_Recording = true;
            return s_Clip;
        }

        static long Recorded { get { return (long)((Time.time - s_Start) * s_Clip.frequency); } }

        public static bool IsRecording(string deviceName)
        {
            return s_Recording && (s_Loop || Recorded < s_Clip.samples);
        }

        public static int GetPosition(string deviceName)
        {
            if (!s_Recording) return 0;
            long n = Recorded;
            return (int)(s_Loop ? n % s_Clip.samples : Math.Min(n, s_Clip.samples));
        }

        public static void End(string deviceName) { s_Recording = false; }
    }
}
