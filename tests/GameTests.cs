using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Systems;
using Utils;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is static, so the tests run one at a time, each from a freshly loaded scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    const float Frame = 1f / 30;
    /// <summary>
    /// Constant sample levels: the tests expect 0.1 to read as TalkingVolume.Whisper and 0.3 as
    /// TalkingVolume.Scream at the default sensitivity.
    /// </summary>
    const float Whisper = 0.1f, Scream = 0.3f;

    static GameManager Game => GameManager.Instance;
    /// <summary>
    /// Takes the first SliderController found, so the scene is expected to hold one.
    /// </summary>
    static SliderController Meter => Object.FindObjectsOfType<SliderController>()[0];
    static Grass[] Field => Object.FindObjectsOfType<Grass>();
    /// <summary>
    /// The face is the first child of the grass's first child; tests read its sprite, position and
    /// rotation.
    /// </summary>
    static Transform Face(Grass grass) => grass.transform.GetChild(0).GetChild(0);

    static void Load(int scene)
    {
        // Scenes must be registered before LoadScene, which reads the builder from a dictionary
        // and throws KeyNotFoundException for an index not registered.
        Microphone.Plug("test");
        Scenes.Register();
        SceneManager.LoadScene(scene);
    }

    // Steps frames while the microphone hears a steady sample value.
    static void Run(float seconds, float sample = 0)
    {
        // Time is counted in floats, so Run(Frame) takes exactly one step and Run(1) about thirty,
        // with one extra step possible when rounding leaves t just below seconds.
        for (float t = 0; t < seconds; t += Frame)
        {
            // One frame's worth of samples, (int)(frequency * Frame), is fed before each step, so
            // the microphone reader sees a full frame at the steady level.
            Microphone.Feed(Enumerable.Repeat(sample, (int)(Microphone.frequency * Frame)).ToArray());
            Engine.Step(Frame);
        }
    }

    static void RunUntil(Func<bool> done, float sample = 0)
    {
        // done is checked before each step, so a condition that already holds steps nothing.
        for (float t = 0; !done(); t += Frame)
        {
            Assert.True(t < 120, "timed out");
            Run(Frame, sample);
        }
    }

    [Fact]
    public void TitleKeyLoadsTheGame()
    {
        Load(0);
        Run(0.2f);
        // Scene 0 holds no MicInput; after one frame with Return held there must be exactly one
        // MicInput and no SceneChange.
        Assert.Empty(Object.FindObjectsOfType<MicInput>());
        Input.Hold(KeyCode.Return);
        Run(Frame);
        Input.Release(KeyCode.Return);
        Assert.Single(Object.FindObjectsOfType<MicInput>());
        Assert.Empty(Object.FindObjectsOfType<SceneChange>());
    }

    [Fact]
    public void GrassCycleEndsInGameOverAndReload()
    {
        // Resets the stored best so that the score of 3 set below becomes the new high score.
        PlayerPrefs.SetInt("highScore", 0);
        Load(1);
        Run(0.1f);
        Assert.Equal(GameManager.GrassState.Calm, Game.CurrentGrassState);
        Assert.Equal(GameManager.GameState.Running, Game.CurrentGameState);
        // CalmTime and GrowTime are fixed spans, while the step from PrePanic to Panic has no set
        // time here, hence RunUntil.
        Run(Game.CalmTime);
        Assert.Equal(GameManager.GrassState.Growing, Game.CurrentGrassState);
        Run(Game.GrowTime);
        Assert.Equal(GameManager.GrassState.PrePanic, Game.CurrentGrassState);
        RunUntil(() => Game.CurrentGrassState == GameManager.GrassState.Panic);
        ScoreKeeper.Instance.DoChangeScore(3);

        RunUntil(() => Game.CurrentGameState == GameManager.GameState.GameOver);
        Assert.Empty(Field);
        Assert.True(Game.GameOverUi.activeSelf);
        Assert.Equal(SoundManager.Instance.GameOverSound, SoundManager.Instance.TalkAudioSource.clip);
        Assert.Equal(3, PlayerPrefs.GetInt("highScore", 0));
        // After game over the same GameManager lasts 3.9 more seconds with the score already reset
        // to 0; within the next 0.2 s a fresh running game with five grass replaces it.
        GameManager old = Game;
        Run(3.9f);
        Assert.Equal(0, ScoreKeeper.Instance.CurrentScore);
        Assert.Same(old, Game);
        Run(0.2f);
        // == null is used because UnityEngine.Object equality reports a destroyed object as null
        // while the C# reference remains.
        Assert.True(old == null);
        Assert.Equal(GameManager.GameState.Running, Game.CurrentGameState);
        Assert.Equal(5, Field.Length);
    }

    [Fact]
    public void MicLevelIsTheScaledMedianOfTheNewestSamples()
    {
        Load(1);
        Run(0.2f);
        // Of these 330 samples, the newest 130 hold 100 at 0.1 against 30 at 0.9, while all 330
        // have a median of 0.9 and a mean near 0.66; a result built on 0.1 shows a median over
        // recent samples. At default sensitivity 0.1 reads as 0.3, and as 0.6 once the sensitivity
        // slider is at 3.
        Microphone.Feed(Enumerable.Repeat(0.9f, 200).Concat(Enumerable.Repeat(0.1f, 100)).Concat(Enumerable.Repeat(0.9f, 30)).ToArray());
        Engine.Step(Frame);
        Assert.Equal(0.3f, MicInput.MicLoudness, 4);
        Assert.Equal(0.3f, Meter.volumeSlider.value, 4);

        Meter.micSensitivitySlider.value = 3;
        Run(Frame, 0.1f);
        Assert.Equal(0.6f, MicInput.MicLoudness, 4);

        // A wave swings both ways: its loudness is the magnitude, not the signed value.
        Microphone.Feed(Enumerable.Range(0, 300).Select(i => i % 3 == 0 ? 0.1f : -0.1f).ToArray());
        Engine.Step(Frame);
        // Two in three samples are -0.1, so a signed median would be -0.1; matching the earlier
        // 0.6 shows magnitudes are taken.
        Assert.Equal(0.6f, MicInput.MicLoudness, 4);
    }

    [Fact]
    public void VoiceMeterClassifiesAndFeedsGrowth()
    {
        Load(1);
        Run(0.1f);
        Assert.True(Meter.shutUpInstr.gameObject.activeSelf);
        Run(0.2f, Whisper);
        Assert.Equal(TalkingVolume.Whisper, Meter.currentVolume);
        Assert.Equal(Color.green, Meter.fillSprite.color);
        // growthFactor stays 0 while whispering this early in the round.
        Assert.Equal(0f, Game.growthFactor);
        Run(0.2f, Scream);
        Assert.Equal(TalkingVolume.Scream, Meter.currentVolume);
        Assert.Equal(Color.red, Meter.handleSprite.color);

        // Silence: the slider waits half a second, then sinks.
        Run(0.4f);
        // 0.9 is the 0.3 Scream sample as read at default sensitivity; it is still held after 0.4
        // s of silence, and the next 0.5 s lowers it to between 0.7 and 0.8.
        Assert.Equal(0.9f, Meter.volumeSlider.value, 4);
        Run(0.5f);
        Assert.InRange(Meter.volumeSlider.value, 0.7f, 0.8f);

        Run(Game.CalmTime);
        // Once CalmTime has passed, talkInstr replaces shutUpInstr.
        Assert.True(Meter.talkInstr.gameObject.activeSelf);
        Assert.False(Meter.shutUpInstr.gameObject.activeSelf);
        Run(1, Whisper);
        // One second of Whisper raises growthFactor to about 0.5, and a single Scream frame sets
        // it back to 0.
        Assert.InRange(Game.growthFactor, 0.45f, 0.55f);
        Run(Frame, Scream);
        Assert.Equal(0f, Game.growthFactor);
    }

    [Fact]
    public void VoiceMeterBoundsAndSilenceFloor()
    {
        Load(1);
        Run(0.2f, 0.015f);
        // A sample of 0.015 leaves the slider at exactly 0, so levels this low are floored to
        // silence.
        Assert.Equal(0f, Meter.volumeSlider.value);

        Run(0.2f, Whisper);
        float level = Meter.volumeSlider.value;
        // Setting quietMax, then whisperMax, to the reading itself makes it Quiet, then Whisper,
        // so each bound includes its top value.
        Meter.quietMax = level;
        Run(Frame, Whisper);
        Assert.Equal(TalkingVolume.Quiet, Meter.currentVolume);
        Meter.quietMax = 0.1f;
        Meter.whisperMax = level;
        Run(Frame, Whisper);
        Assert.Equal(TalkingVolume.Whisper, Meter.currentVolume);
    }

    [Fact]
    public void GrassGrowsWhileWhisperingAndPanics()
    {
        Load(1);
        Run(Frame);
        Grass grass = Field[0];
        GrassManager owner = grass.owner;
        float start = grass.scale;
        Transform face = Face(grass);
        Assert.Equal(5, Field.Length);
        Assert.Contains(face.GetComponent<SpriteRenderer>().sprite, owner.growingExpressions);
        Vector3 bob = face.localPosition;
        Run(4.9f, Whisper);
        Assert.Equal(5, Field.Length);
        // For the first 4.9 s of whispering the field keeps five grass and this one keeps its
        // scale, while the face moves with x held at 0.
        Assert.Equal(start, grass.scale);
        Assert.NotEqual(bob, face.localPosition);
        Assert.Equal(0f, face.localPosition.x);

        Run(6, Whisper);
        // Six more seconds add grass and bring this one to at least maxGrassSize, but no grass may
        // exceed it by 0.01 or more.
        Assert.True(Field.Length > 5);
        Assert.True(grass.scale >= grass.maxGrassSize);
        Assert.All(Field, g => Assert.True(g.scale < g.maxGrassSize + 0.01f));

        Game.SetGrassState(GameManager.GrassState.Panic);
        Run(4);
        // Four seconds into Panic every face shows a panic sprite, and its motion moves to x with
        // y at 0.
        Assert.All(Field, g => Assert.Contains(Face(g).GetComponent<SpriteRenderer>().sprite, owner.panicExpressions));
        Assert.Equal(0f, face.localPosition.y);
        Assert.NotEqual(0f, face.localPosition.x);
    }

    [Fact]
    public void PredatorEatsNearestFirstAndIsScaredOff()
    {
        Load(1);
        RunUntil(() => Game.CurrentGrassState == GameManager.GrassState.PrePanic);
        var spawner = PredatorSpawnerScript.instance;
        var predator = Object.FindObjectsOfType<GenericPredatorScript>().Single();
        var idle = predator.GetComponent<AudioSource>();
        Transform body = predator.transform.GetChild(0);
        Assert.Equal(spawner.transform.position, predator.transform.position);
        Assert.Equal(0f, idle.volume);
        // nearest is picked by distance from the spawner before anything is eaten, to check that
        // it is eaten first.
        Grass nearest = Field.OrderBy(g => Vector3.Distance(g.transform.position, spawner.transform.position)).First();
        Run(1);
        // The predator starts at the spawner with a silent idle source, and within a second its
        // body tilts off vertical.
        Assert.NotEqual(Vector3.up, body.localRotation * Vector3.up);

        RunUntil(() => Game.CurrentGrassState == GameManager.GrassState.Panic);
        // By Panic it has reached nearest's x, with idle volume at 1.
        Assert.Equal(nearest.transform.position.x, predator.transform.position.x);
        Assert.Equal(1f, idle.volume, 4);
        Run(1);
        Assert.Equal(GenericPredatorScript.predatorState.chewing, predator.myState);
        // The stub's particle counter only grows, so a count above 0 shows at least one Emit while
        // chewing.
        Assert.True(predator.GetComponent<Movement>().bloodSpawner.particleCount > 0);
        Assert.Equal(Quaternion.Euler(new Vector3(40, 0, 0)) * Vector3.up, body.localRotation * Vector3.up);
        Run(1.1f);
        // nearest is destroyed within 1.1 more seconds of chewing.
        Assert.True(nearest == null);

        // Screaming for 0.1 s less than fearThreshold leaves the predator in place; 0.2 s more
        // passes it and the predator leaves.
        Run(spawner.fearThreshold - 0.1f, Scream);
        Assert.NotEqual(GenericPredatorScript.predatorState.leaving, predator.myState);
        Run(0.2f, Scream);
        Assert.Equal(GenericPredatorScript.predatorState.leaving, predator.myState);
        RunUntil(() => predator == null);
        // Once it is gone its idle source reads 0 volume, one point is scored and the grass is
        // back to Calm.
        Assert.Equal(0f, idle.volume, 4);
        Assert.Equal(1, ScoreKeeper.Instance.CurrentScore);
        Assert.Equal(GameManager.GrassState.Calm, Game.CurrentGrassState);
    }

    [Fact]
    public void MusicFollowsTheGrass()
    {
        Load(1);
        var music = MusicManager.Instance;
        Run(0.1f);
        Assert.True(music.AmbienceSource.isPlaying);
        Assert.Equal(music.Ambience, music.AmbienceSource.clip);
        Assert.False(music.MusicSource.isPlaying);
        // Normal music starts after MusicDelay, and Panic switches at once, without a step, to one
        // of two horror clips.
        Run(music.MusicDelay);
        Assert.Equal(music.NormalMusic, music.MusicSource.clip);
        Assert.True(music.MusicSource.isPlaying);
        Game.SetGrassState(GameManager.GrassState.Panic);
        Assert.Contains(music.MusicSource.clip, new[] { music.HorrorMusic1, music.HorrorMusic2 });

        Game.ReportGameOver();
        // After game over the music stops and stays stopped even when Calm is set again and two
        // seconds pass.
        Assert.False(music.MusicSource.isPlaying);
        Game.SetGrassState(GameManager.GrassState.Calm);
        Run(2);
        Assert.False(music.MusicSource.isPlaying);
    }

    [Fact]
    public void VoicesTalkByStateAndScream()
    {
        Load(1);
        var sound = SoundManager.Instance;
        var talk = sound.TalkAudioSource;
        Run(2.2f);
        // No line is spoken in the first 2.2 s; each wait below ends when a new clip is set, and
        // every such clip must be a calm line.
        Assert.Null(talk.clip);
        AudioClip last = null;
        for (int line = 0; line < 4; line++)
        {
            RunUntil(() => talk.clip != last);
            Assert.Contains(talk.clip, sound.GrassCalmTalkSounds);
            last = talk.clip;
        }
        Game.SetGrassState(GameManager.GrassState.PrePanic);
        Run(3);
        // PrePanic uses cow lines, and Panic uses panic lines and fills every scream source, while
        // game over sets the game-over clip at once.
        Assert.Contains(talk.clip, sound.GrassCowTalkSounds);
        Game.SetGrassState(GameManager.GrassState.Panic);
        Run(3);
        Assert.Contains(talk.clip, sound.GrassPanicTalkSounds);
        Assert.All(sound.GrassScreamAudioSources, s => Assert.Contains(s.clip, sound.GrassScreamSounds));
        Game.ReportGameOver();
        Assert.Equal(sound.GameOverSound, talk.clip);
    }

    [Fact]
    public void ShuffleKeepsTheItems()
    {
        var items = Enumerable.Range(0, 20).ToArray();
        items.Shuffle();
        Assert.Equal(Enumerable.Range(0, 20), items.OrderBy(i => i));
        // For a uniform shuffle of twenty items the chance of landing back in order and failing
        // here is 1 in 20!, about 2.4e18.
        Assert.NotEqual(Enumerable.Range(0, 20), items);
    }

    [Fact]
    public void ScoreKeepsTheBestOnlyWhenBeaten()
    {
        PlayerPrefs.SetInt("highScore", 1);
        Load(1);
        Run(Frame);
        var score = ScoreKeeper.Instance;
        Assert.Equal(1, score.HighScore);
        score.DoChangeScore(2);
        Game.ReportGameOver();
        // Game over moves the 2 points to LastScore, clears CurrentScore and raises the best,
        // loaded as 1, to 2.
        Assert.Equal((0, 2, 2), (score.CurrentScore, score.LastScore, score.HighScore));
        Assert.Equal(2, PlayerPrefs.GetInt("highScore", 0));

        // A tie leaves PlayerPrefs as it is.
        Load(1);
        Run(Frame);
        ScoreKeeper.Instance.DoChangeScore(2);
        // The best of 2 is already loaded, so writing 5 now shows whether the tying score of 2 is
        // saved over it.
        PlayerPrefs.SetInt("highScore", 5);
        Game.ReportGameOver();
        Assert.Equal(5, PlayerPrefs.GetInt("highScore", 0));
    }

    [Fact]
    public void BillboardFacesTheCamera()
    {
        Load(1);
        Run(Frame);
        Transform face = Face(Field[0]);
        Vector3 toCamera = Camera.main.transform.position - face.position;
        // The face's local z axis, in world space, must equal the unit vector toward the camera.
        Assert.Equal(toCamera / toCamera.magnitude, face.rotation * new Vector3(0, 0, 1));
    }

    [Fact]
    public void WheelSpinsAndBlurIsClamped()
    {
        Load(2);
        var wheel = Object.FindObjectsOfType<ExampleWheelController>()[0];
        int motion = Shader.PropertyToID("_MotionAmount");
        Input.Hold(KeyCode.UpArrow);
        Run(1);
        // One second of UpArrow gives about 0.1; two more reach the 0.25 cap, and six seconds of
        // DownArrow reach the -0.25 floor.
        Assert.Equal(0.1f, wheel.motionVectorRenderer.material.GetFloat(motion), 2);
        Run(2);
        Input.Release(KeyCode.UpArrow);
        Assert.Equal(0.25f, wheel.motionVectorRenderer.material.GetFloat(motion));
        Input.Hold(KeyCode.DownArrow);
        Run(6);
        Input.Release(KeyCode.DownArrow);
        Assert.Equal(-0.25f, wheel.motionVectorRenderer.material.GetFloat(motion));
    }

    [Fact]
    public void MaterialFactoryCachesPerShaderAndDisposes()
    {
        Load(2);
        var factory = Scenes.Materials;
        Material material = factory.Get(Scenes.WheelShader);
        // Get hands back the very material the wheel renderer uses, named after its shader, and
        // throws ArgumentException for a shader name that cannot be found.
        Assert.Same(material, Object.FindObjectsOfType<ExampleWheelController>()[0].motionVectorRenderer.material);
        Assert.Equal("PostFX - Motion Vectors", material.name);
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
        factory.Dispose();
        // A frame is stepped before checking that Dispose destroyed the material, and a later Get
        // builds a new one.
        Run(Frame);
        Assert.True(material == null);
        Assert.NotSame(material, factory.Get(Scenes.WheelShader));
    }

    [Fact]
    public void ActionReachesChildrenAndSingletonsTakeOver()
    {
        Load(1);
        Run(Frame);
        var names = new System.Collections.Generic.List<string>();
        Game.gameObject.DoActionOnGameObjectAndChildren(o =>
        {
            names.Add(o.name);
            if (o.name == "Game Manager") new GameObject("child").transform.parent = o.transform;
        });
        // A child added during the visit of its parent is visited too, and only two names show
        // that Game Manager had no other children.
        Assert.Equal(new[] { "Game Manager", "child" }, names);

        ScoreKeeper first = ScoreKeeper.Instance;
        var copy = new GameObject("copy").AddComponent<ScoreKeeper>();
        Run(Frame);
        // A second ScoreKeeper is destroyed within a frame and Instance stays the first; a reload
        // destroys that first one and sets a new Instance.
        Assert.True(copy == null);
        Assert.Same(first, ScoreKeeper.Instance);
        Load(1);
        Assert.True(first == null);
        Assert.NotNull(ScoreKeeper.Instance);
        Assert.NotSame(first, ScoreKeeper.Instance);
    }
}
