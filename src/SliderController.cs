/*
 * Shows the microphone level on a slider and turns it into gameplay. MicInput sends a level
 * through ReportVolume. Each frame the slider moves toward that level, and its value is sorted
 * into quiet, whisper or scream bands that set the slider colour. The band then drives the
 * GameManager: whispering raises growthFactor while grass grows, and screaming adds to the
 * predator spawner's fear during panic. Instruction images are swapped when the grass state
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Systems;

public class SliderController : MonoBehaviour
{
    public TalkingVolume currentVolume;
    //Sliders
    public Slider volumeSlider;
    public Slider micSensitivitySlider;

    /// <summary>
    /// Last level from ReportVolume; UpdateValue moves the slider toward it.
    /// </summary>
    private float targetValue;
    private const float waitValue = 0.5f;
    private float lerpSpeed = 0.4f;
    /// <summary>
    /// Seconds the slider waits before it starts to fall after the level drops.
    /// </summary>
    private float counter = waitValue;

    /// <summary>
    /// Bands on the slider value: above whisperMax is a scream, above quietMax is a whisper, and
    /// anything else is quiet.
    /// </summary>
    public float quietMax = 0.1f, whisperMax = 0.7f, talkingScale = 0.5f;

    private Color quietColor = new Color(1.0f, 0.9882353f, 0.7137255f);
    private Color whisperColor = Color.green;
    private Color screamColor = Color.red;
    public Image handleSprite;
    public Image fillSprite;
    public Image screamInstr;
    public Image talkInstr;
    public Image shutUpInstr;

    // Use this for initialization
    void Start()
    {
        DisableAllImages();
        // Each of these three grass states shows only its own instruction image; PrePanic has no
        // handler here.
        GameManager.Instance.OnGrassGrowing += setTalkInstr;
        GameManager.Instance.OnGrassPanic += setScreamInstr;
        GameManager.Instance.OnGrassCalm += setShutUpInstr;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateValue();
        UpdateState();
        ReportValue();
    }

    private void DisableAllImages()
    {
        // Also sets growthFactor to zero, so each of these state changes starts growth again from
        // nothing.
        GameManager.Instance.growthFactor = 0;
        screamInstr.gameObject.SetActive(false);
        talkInstr.gameObject.SetActive(false);
        shutUpInstr.gameObject.SetActive(false);
    }

    private void setScreamInstr()
    {
        DisableAllImages();
        screamInstr.gameObject.SetActive(true);
    }

    private void setTalkInstr()
    {
        DisableAllImages();
        talkInstr.gameObject.SetActive(true);
    }

    private void setShutUpInstr()
    {
        DisableAllImages();
        shutUpInstr.gameObject.SetActive(true);
    }

    private void ReportValue()
    {
        switch (GameManager.Instance.CurrentGrassState)
        {
            case GameManager.GrassState.Growing:
                if (currentVolume == TalkingVolume.Whisper)
                {
                    // Growth speeds up to a cap of 1: with talkingScale 0.5, a steady whisper goes
                    // from zero to full speed in 2 seconds.
                    GameManager.Instance.growthFactor = Mathf.Min(1, GameManager.Instance.growthFactor + Time.deltaTime * talkingScale);
                }
                else
                {
                    // Any loudness other than a whisper, silence included, stops growth at once.
                    GameManager.Instance.growthFactor = 0;
                }
                break;
            case GameManager.GrassState.Panic:
                if (currentVolume == TalkingVolume.Scream)
                {
                    // Fear grows with the time spent screaming.
                    PredatorSpawnerScript.instance.IncreaseFear(Time.deltaTime);
                }
                break;
            default:
                break;
        }
    }

    private void UpdateState()
    {
        // Checked from the loudest band down, so a value exactly at whisperMax counts as a
        // whisper.
        if (volumeSlider.value > whisperMax)
        {
            currentVolume = TalkingVolume.Scream;
        }
        else if (volumeSlider.value > quietMax)
        {
            currentVolume = TalkingVolume.Whisper;
        }
        else
        {
            currentVolume = TalkingVolume.Quiet;
        }

        UpdateColor();
    }

    private void UpdateColor()
    {
        switch (currentVolume)
        {
            case TalkingVolume.Quiet:
                fillSprite.color = quietColor;
                handleSprite.color = quietColor;
                break;
            case TalkingVolume.Whisper:
                fillSprite.color = whisperColor;
                handleSprite.color = whisperColor;
                break;
            case TalkingVolume.Scream:
                fillSprite.color = screamColor;
                handleSprite.color = screamColor;
                break;
            default:
                break;
        }
    }

    public void ReportVolume(float _vol)
    {
        // Levels under 0.05 count as zero, so faint input reads as quiet.
        if (_vol < 0.05f)
        {
            _vol = 0;
        }


        targetValue = _vol;
    }

    private void UpdateValue()
    {
        float tmp = volumeSlider.value;
        // A rise jumps straight to the target. After a drop, the slider holds for half a second
        // and then falls by 0.4 per second; once it goes below the target, it snaps back up to it.
        if (targetValue < volumeSlider.value)
        {
            counter -= Time.deltaTime;
            if (counter <= 0)
            {
                tmp = volumeSlider.value - Time.deltaTime * lerpSpeed;
            }
        }
        else
        {
            counter = waitValue;
            tmp = targetValue;
        }

        volumeSlider.value = tmp;


    }
}
