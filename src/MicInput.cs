/*
 * Records from the first microphone into a looping clip and turns the latest samples into a
 * loudness value each frame. That value is stored in a static field and passed to the
 * SliderController on the same object. Recording starts when the component is enabled and stops
 * when it is disabled or destroyed. A slider connected to SliderChanges sets the gain.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MicInput : MonoBehaviour
{
    public static float MicLoudness;

    public float testSound;
    public float signalScale = 1.5f;

    private string _device;
    AudioClip _clipRecord = new AudioClip();
    int _sampleWindow = 128;

    bool _isInitialized;

    SliderController _mySliderController;

    public Slider micSensitivitySlider;

    void Start()
    {
        _mySliderController=GetComponent<SliderController>();
    }

    void InitMic()
    {
        if (_device == null)
        {
            // Uses the first listed device; the clip loops, so older audio is overwritten.
            _device = Microphone.devices[0];
            Debug.Log("Device name: " + _device);
            _clipRecord = Microphone.Start(_device, true, 999, 22050);
            Debug.Log(_clipRecord);
        }
    }

    void StopMicrophone()
    {
        Microphone.End(_device);
        _device = null;
    }

    float LevelMax()
    {
        float[] waveData = new float[_sampleWindow];
        // Reads the newest window, which ends just before the write position; until enough samples
        // exist it reports silence.
        int micPosition = Microphone.GetPosition(null) - (_sampleWindow + 1);
        if (micPosition < 0) return 0;
        _clipRecord.GetData(waveData, micPosition);

        ArrayList sortedVolumeList = new ArrayList();
        foreach (float sample in waveData)
        {
            sortedVolumeList.Add(Mathf.Abs(sample)*2);
        }
        sortedVolumeList.Sort();

        // Median of the doubled sample magnitudes, scaled by signalScale. E.g. a median magnitude of
        // 0.1 with scale 1.5 gives 0.3.
        float median = (float)sortedVolumeList[_sampleWindow / 2];

        return median * signalScale;
    }

    void Update()
    {
        MicLoudness = LevelMax();

        testSound = MicLoudness;
        // Relies on Start having found the SliderController on this object.
        _mySliderController.ReportVolume(testSound);
    }
    void OnEnable()
    {
        InitMic();
        _isInitialized = true;
    }
    void OnDisable()
    {
        StopMicrophone();
    }
    void OnDestroy()
    {
        StopMicrophone();
    }
    void OnApplicationFocus(bool focus)
    {

    }

    public void SliderChanges()
    {
        // Replaces the gain outright, so the slider value is the multiplier used in LevelMax.
        signalScale = micSensitivitySlider.value;
    }
}
