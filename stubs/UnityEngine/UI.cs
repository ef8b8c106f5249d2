// Stand-in for the Unity engine: the UI slider and image.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Slider listeners are plain delegates, called in the order they were added.
    /// </summary>
    public class Slider : Component
    {
        public class SliderEvent
        {
            readonly List<Action<float>> m_Listeners = new List<Action<float>>();

            public void AddListener(Action<float> call) => m_Listeners.Add(call);

            internal void Invoke(float value)
            {
                foreach (Action<float> call in m_Listeners) call(value);
            }
        }

        float m_Value;

        public SliderEvent onValueChanged { get; } = new SliderEvent();
        /// <summary>
        /// Setting minValue or maxValue leaves value as it is here; Unity re-clamps it.
        /// </summary>
        public float minValue { get; set; } = 0;
        public float maxValue { get; set; } = 1;

        /// <summary>Clamped to minValue..maxValue; listeners run when it changes.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Image : Component
    {
        public Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, Action> s_Builders = new Dictionary<int, Action>();

        /// <summary>Destroys the current scene's objects and builds the scene registered under the index.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(s_Builders[sceneBuildIndex]);

        public static void RegisterScene(int sceneBuildIndex, Action build) => s_Builders[sceneBuildIndex] = build;
    }
}
