// The scenes, built in code as the Unity editor's scenes would hold them. Art and sounds are blank
// placeholders: named sprites and clips with lengths, nothing more.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Systems;

/// <summary>
/// Builds each scene in code; Game also makes the grass and cow prefabs, which are cloned later in
/// play.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Shader.Register and the MaterialFactory key in Wheel both use this name, so the two must
    /// agree.
    /// </summary>
    public const string WheelShader = "Hidden/Post FX/Motion Vectors";

    /// <summary>The wheel scene's material cache, disposed when the program ends.</summary>
    public static MaterialFactory Materials;

    /// <summary>Registers 0 the title, 1 the game and 2 the wheel demo; onLoad hears each load.</summary>
    public static void Register(Action<int> onLoad = null)
    {
        // Array order sets the scene indices: Title 0, Game 1, Wheel 2.
        Action[] builders = { Title, Game, Wheel };
        for (int i = 0; i < builders.Length; i++)
        {
            // A C# for loop shares one variable, so without this copy every closure would see 3
            // after the loop and index past the end of builders.
            int index = i;
            SceneManager.RegisterScene(index, () =>
            {
                // onLoad hears the index before the builder makes any object.
                onLoad?.Invoke(index);
                builders[index]();
            });
        }
    }

    public static void Title()
    {
        new GameObject("Title").AddComponent<SceneChange>();
    }

    public static void Game()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 3, -6);

        // The voice meter, with the sensitivity slider wired to MicInput as the inspector would.
        var meter = new GameObject("Voice Meter");
        var mic = meter.AddComponent<MicInput>();
        var slider = meter.AddComponent<SliderController>();
        slider.volumeSlider = Make<Slider>("Volume Slider");
        var sensitivity = Make<Slider>("Sensitivity Slider");
        sensitivity.maxValue = 10;
        // Starts at MicInput's own signalScale, so the slider and the mic agree before anyone
        // moves it.
        sensitivity.value = mic.signalScale;
        sensitivity.onValueChanged.AddListener(_ => mic.SliderChanges());
        // Both get one slider instance, so each sees every change.
        mic.micSensitivitySlider = slider.micSensitivitySlider = sensitivity;
        slider.handleSprite = Make<Image>("Handle");
        slider.fillSprite = Make<Image>("Fill");
        slider.screamInstr = Make<Image>("Scream Instruction");
        slider.talkInstr = Make<Image>("Talk Instruction");
        slider.shutUpInstr = Make<Image>("Shut Up Instruction");

        Make<ScoreKeeper>("Score Keeper");

        var music = Make<MusicManager>("Music Manager");
        music.AmbienceSource = music.gameObject.AddComponent<AudioSource>();
        music.MusicSource = music.gameObject.AddComponent<AudioSource>();
        // Clip stores 100 samples a second, so this 60 s ambience is 6000 samples.
        music.Ambience = Clip("ambience", 60);
        music.NormalMusic = Clip("calm music", 90);
        music.HorrorMusic1 = Clip("horror music 1", 40);
        music.HorrorMusic2 = Clip("horror music 2", 40);

        var sound = Make<SoundManager>("Sound Manager");
        sound.TalkAudioSource = sound.gameObject.AddComponent<AudioSource>();
        sound.GrassScreamAudioSources = new[] { Make<AudioSource>("Scream 1"), Make<AudioSource>("Scream 2"), Make<AudioSource>("Scream 3") };
        // Named calm talk 1 to calm talk 4, each 1.5 s or 150 samples.
        sound.GrassCalmTalkSounds = Clips("calm talk", 4, 1.5f);
        sound.GrassCowTalkSounds = Clips("cow talk", 3, 1);
        sound.GrassPanicTalkSounds = Clips("panic talk", 3, 1);
        sound.GrassScreamSounds = Clips("scream", 3, 0.8f);
        sound.GameOverSound = Clip("game over", 3);

        var game = Make<GameManager>("Game Manager");
        game.GameOverUi = new GameObject("Game Over UI");
        // Starts inactive and is shown only once something activates it.
        game.GameOverUi.SetActive(false);

        // The grass prefab: Grass on the root, and the face under a child named "Expression".
        var grass = new GameObject("Grass Blade");
        grass.AddComponent<Grass>();
        var expression = new GameObject("Expression");
        expression.transform.parent = grass.transform;
        var face = new GameObject("Face");
        face.transform.parent = expression.transform;
        face.transform.localPosition = new Vector3(0, 1, 0);
        face.AddComponent<SpriteRenderer>();
        face.AddComponent<Billboard>();
        // MakePrefab takes the blade and its children out of the scene and off the wake queue, so
        // the template never gets Awake or Update and FindObjectsOfType never sees it; only clones
        // play.
        Engine.MakePrefab(grass);

        var field = Make<GrassManager>("Grass Manager");
        field.grassPrefabs = new List<GameObject> { grass };
        field.growingExpressions = Sprites("growing face", 3);
        field.panicExpressions = Sprites("panic face", 3);

        // The predator prefab: its first child is the body that Movement wobbles.
        var cow = new GameObject("Cow");
        var predator = cow.AddComponent<GenericPredatorScript>();
        predator.predatorType = PredatorType.Cow;
        predator.idleSound = Clip("cow idle", 4);
        cow.AddComponent<AudioSource>();
        var movement = cow.AddComponent<Movement>();
        // Made before Blood so that it is the cow's first child.
        new GameObject("Body").transform.parent = cow.transform;
        var blood = new GameObject("Blood");
        blood.transform.parent = cow.transform;
        // This points into the prefab; on cloning, CopyFields redirects it to the clone's own
        // Blood.
        movement.bloodSpawner = blood.AddComponent<ParticleSystem>();
        Engine.MakePrefab(cow);

        var spawner = Make<PredatorSpawnerScript>("Predator Spawner");
        // Predators spawn here, 8 units along x.
        spawner.transform.position = new Vector3(8, 0, 0);
        // A single prefab, so Random.Range(0, 1) always picks the cow.
        spawner.predatorPrefabs = new List<GameObject> { cow };
    }

    public static void Wheel()
    {
        // Registered before the factory builds a material from this name.
        Shader.Register(WheelShader);
        // A new factory on each load of scene 2; Program.Wheel disposes it at exit.
        Materials = new MaterialFactory();
        var wheel = new GameObject("Wheel");
        wheel.AddComponent<Rigidbody>();
        var controller = wheel.AddComponent<ExampleWheelController>();
        controller.acceleration = 10;
        var vectors = new GameObject("Motion Vectors");
        vectors.transform.parent = wheel.transform;
        // The renderer sits on a child of the wheel; its material's _MotionAmount is the value
        // Program.Wheel prints.
        controller.motionVectorRenderer = vectors.AddComponent<Renderer>();
        controller.motionVectorRenderer.material = Materials.Get(WheelShader);
    }

    static T Make<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    /// <summary>
    /// Mono at 100 Hz, truncating: 0.8 s gives 80 samples, whose length reads back as 0.8.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 100), 1, 100, false);

    static AudioClip[] Clips(string name, int count, float seconds)
    {
        var clips = new AudioClip[count];
        for (int i = 0; i < count; i++) clips[i] = Clip(name + " " + (i + 1), seconds);
        return clips;
    }

    static List<Sprite> Sprites(string name, int count)
    {
        var sprites = new List<Sprite>();
        // Blank sprites carrying only a name, counted from 1.
        for (int i = 0; i < count; i++) sprites.Add(new Sprite { name = name + " " + (i + 1) });
        return sprites;
    }
}
