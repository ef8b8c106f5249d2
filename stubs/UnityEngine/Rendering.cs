// Stand-in for the Unity engine: cameras, materials, sprites, particles and physics as plain state.
// Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Shader.Find here sees only names passed to Register, unlike Unity, which finds the project's
    /// shaders.
    /// </summary>
    public class Camera : Component
    {
        public static Camera main => System.Array.Find(FindObjectsOfType<Camera>(), c => c.gameObject.tag == "MainCamera");
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        public static Shader Find(string name) => s_Shaders.TryGetValue(name, out Shader s) ? s : null;

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }

        public static void Register(string name) => s_Shaders[name] = new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();

        public Material(Shader shader) => name = shader.name;

        public void SetFloat(int nameID, float value) => m_Floats[nameID] = value;
        public float GetFloat(int nameID) => m_Floats.TryGetValue(nameID, out float v) ? v : 0;
    }

    public class Renderer : Component
    {
        /// <summary>
        /// Reading gives back the assigned object itself, while Unity's getter clones a shared
        /// material into one for this renderer.
        /// </summary>
        public Material material { get; set; }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class ParticleSystem : Component
    {
        public int particleCount { get; private set; }
        public void Emit(int count) => particleCount += count;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public enum ForceMode { Acceleration = 5 }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7;

        /// <summary>In ForceMode.Acceleration the torque, turned into world space, is added per second.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            // mode is ignored, so every call acts as Acceleration.
            Vector3 v = angularVelocity + transform.rotation * torque * Time.deltaTime;
            angularVelocity = v.magnitude > maxAngularVelocity ? v.normalized * maxAngularVelocity : v;
        }
    }
}
