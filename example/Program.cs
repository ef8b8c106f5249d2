// The example plays the Unity host's part: it loads the scenes, steps frames at 30 a second, holds
// keys and feeds the microphone from a WAV file.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Systems;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the host: each Step advances s_Time and the engine by one 1/30 s frame, so a printed time
/// is the frame count divided by 30.
/// </summary>
public static class Program
{
    const float Frame = 1f / 30;
    static float s_Time;

    public static int Main(string[] args)
    {
        if (args.Length >= 2 && args[0] == "game") return Game(args[1], args.Length > 2 ? args[2] : null);
        // wheel takes the verb plus KEY SECONDS pairs, hence an odd count of at least three: wheel
        // UpArrow 2 DownArrow 1 is five arguments.
        if (args.Length >= 3 && args.Length % 2 == 1 && args[0] == "wheel") return Wheel(args);
        Console.WriteLine("usage: game VOICE.wav [SENSITIVITY] | wheel KEY SECONDS [KEY SECONDS ...]");
        return 2;
    }

    static int Game(string path, string sensitivity)
    {
        float[] wav;
        int rate;
        try
        {
            wav = ReadWav(path, out rate);
        }
        catch (Exception e)
        {
            // This includes a file that ends before its data chunk, where ReadInt32 throws
            // EndOfStreamException.
            Console.WriteLine("Cannot read " + path + ": " + e.Message);
            return 1;
        }

        // Set before scene 0 is built, so PlayerPrefs reads made while it loads see the file's
        // values.
        PlayerPrefs.UseFile("playerprefs.txt");
        Scenes.Register(index => Console.WriteLine($"{s_Time,6:F1}s scene {index} loaded"));
        SceneManager.LoadScene(0);
        Microphone.Plug("WAV " + Path.GetFileName(path));
        Input.Hold(KeyCode.Return);
        // Return is held for this one frame only; the code after it reads the MicInput and
        // GameManager.Instance, so the game scene must be up by then.
        Step();
        Input.Release(KeyCode.Return);
        if (sensitivity != null)
            Object.FindObjectsOfType<MicInput>()[0].micSensitivitySlider.value = float.Parse(sensitivity, CultureInfo.InvariantCulture);

        string last = "";
        // For example, 88200 samples at 44100 Hz give 2.0 s, which the loop covers in 60 frames.
        double played = 0, length = (double)wav.Length / rate;
        for (int frame = 1; played < length; frame++)
        {
            // freq is the recording's rate, not the file's; with no recording it is 0, so every
            // chunk is empty but played still advances and the loop ends.
            int freq = Microphone.frequency, from = (int)(played * freq);
            played += Frame;
            // Each frame takes mic samples from floor(old played × freq) up to floor(new played ×
            // freq), so rounding never drifts: 1470 samples a frame at 44100 Hz.
            var samples = new float[Math.Max(0, (int)(played * freq) - from)];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = wav[Math.Min(wav.Length - 1, (int)((long)(from + i) * rate / freq))];
            Microphone.Feed(samples);
            Step();

            GameManager game = GameManager.Instance;
            string state = $"{game.CurrentGrassState} {game.CurrentGameState}";
            if (state != last) Console.WriteLine($"{s_Time,6:F1}s grass {game.CurrentGrassState}, game {game.CurrentGameState}");
            last = state;
            if (frame % 30 == 0) Console.WriteLine(Status());
        }
        return 0;
    }

    /// <summary>
    /// [0] throws without an active SliderController; the predator may be absent, so it is tested
    /// with Unity's implicit bool and shown as -.
    /// </summary>
    static string Status()
    {
        GameManager game = GameManager.Instance;
        SliderController meter = Object.FindObjectsOfType<SliderController>()[0];
        GenericPredatorScript predator = Object.FindObjectsOfType<GenericPredatorScript>().FirstOrDefault();
        AudioSource music = MusicManager.Instance.MusicSource, talk = SoundManager.Instance.TalkAudioSource;
        return $"{s_Time,6:F1}s {game.CurrentGrassState,-8} voice {meter.currentVolume,-7} {meter.volumeSlider.value:F2}" +
            $"  growth {game.growthFactor:F2}  grass {Object.FindObjectsOfType<Grass>().Length,2}" +
            $"  predator {(predator ? predator.myState.ToString() : "-"),-9}" +
            $"  music {(music.isPlaying ? music.clip.name : "-")}  talk {(talk.clip ? talk.clip.name : "-")}" +
            $"  score {ScoreKeeper.Instance.CurrentScore} best {ScoreKeeper.Instance.HighScore}";
    }

    static int Wheel(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene(2);
        var wheel = Object.FindObjectsOfType<ExampleWheelController>()[0];
        // frame runs across all key pairs, so the print every 15 frames, twice a second, keeps its
        // rhythm when the key changes.
        int motion = Shader.PropertyToID("_MotionAmount"), frame = 0;
        for (int i = 1; i < args.Length; i += 2)
        {
            var key = Enum.Parse<KeyCode>(args[i]);
            Input.Hold(key);
            // Holds the key for about SECONDS × 30 frames; t sums 1/30 in float, so the last frame
            // may fall either side of the limit.
            for (float t = 0; t < float.Parse(args[i + 1], CultureInfo.InvariantCulture); t += Frame)
            {
                Step();
                if (++frame % 15 == 0)
                    Console.WriteLine($"{s_Time,5:F1}s {key,-9} angular velocity x {wheel.GetComponent<Rigidbody>().angularVelocity.x,7:F2}" +
                        $"  _MotionAmount {wheel.motionVectorRenderer.material.GetFloat(motion):F3}");
            }
            Input.Release(key);
        }
        Scenes.Materials.Dispose();
        return 0;
    }

    static void Step()
    {
        s_Time += Frame;
        Engine.Step(Frame);
    }

    /// <summary>Reads a 16-bit PCM mono WAV as samples in -1..1.</summary>
    static float[] ReadWav(string path, out int rate)
    {
        using var reader = new BinaryReader(File.OpenRead(path));
        if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF") throw new InvalidDataException("not a WAV file");
        reader.ReadBytes(8);
        rate = 0;
        // Walks the chunks up to the data chunk; unknown chunks, and a data chunk met before fmt
        // while rate is still 0, are skipped.
        while (true)
        {
            string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
            int size = reader.ReadInt32();
            if (chunk == "fmt ")
            {
                // RIFF pads odd-sized chunks, so size 17 reads 18 bytes; in the WAV fmt layout,
                // offsets 0, 2, 4 and 14 hold the format tag (1 is PCM), channels, sample rate and
                // bits per sample.
                byte[] fmt = reader.ReadBytes(size + size % 2);
                if (BitConverter.ToInt16(fmt, 0) != 1 || BitConverter.ToInt16(fmt, 2) != 1 || BitConverter.ToInt16(fmt, 14) != 16)
                    throw new InvalidDataException("not 16-bit PCM mono");
                rate = BitConverter.ToInt32(fmt, 4);
            }
            else if (chunk == "data" && rate > 0)
            {
                byte[] data = reader.ReadBytes(size);
                var samples = new float[data.Length / 2];
                // Dividing by 32768 maps -32768..32767 to -1..0.99997; an odd trailing byte is
                // dropped.
                for (int i = 0; i < samples.Length; i++) samples[i] = BitConverter.ToInt16(data, 2 * i) / 32768f;
                return samples;
            }
            else reader.ReadBytes(size + size % 2);
        }
    }
}
