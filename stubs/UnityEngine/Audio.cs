// Stand-in for the Unity engine: audio clips, sources that keep state only, and the microphone.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float[] m_Data = new float[0];

        public int frequency { get; private set; }
        public int samples => m_Data.Length;
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Data = new float[lengthSamples * channels], frequency = frequency };
        }

        /// <summary>Reads from offsetSamples on, wrapping round the clip.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++)
                data[i] = m_Data[(offsetSamples + i) % m_Data.Length];
            return true;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    /// <summary>
    /// No device until the host plugs one in. A recording is a looping clip that fills as the host
    /// feeds samples.
    /// </summary>
    public static class Microphone
    {
        static string s_Device;
        static AudioClip s_Clip;
        static int s_Position;

        public static string[] devices => s_Device == null ? new string[0] : new[] { s_Device };

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            s_Clip = AudioClip.Create(deviceName, lengthSec * frequency, 1, frequency, false);
            s_Position = 0;
            return s_Clip;
        }

        public static int GetPosition(string deviceName) => s_Clip == null ? 0 : s_Position;

        public static void End(string deviceName) => s_Clip = null;

        public static void Plug(string deviceName) => s_Device = deviceName;

        /// <summary>The rate the running recording asked for, 0 when none runs.</summary>
        public static int frequency => s_Clip == null ? 0 : s_Clip.frequency;

        public static void Feed(float[] samples)
        {
            if (s_Clip == null) return;
            foreach (float sample in samples)
            {
                s_Clip.m_Data[s_Position] = sample;
                s_Position = (s_Position + 1) % s_Clip.m_Data.Length;
            }
        }
    }
}
