/*
 * Spins a rigidbody about its local X axis while an arrow key is held, and passes the resulting
 * spin rate to a material as a fake motion-blur amount.
 */
using UnityEngine;

// Simple drive with torque
public class ExampleWheelController : MonoBehaviour
{
    private Rigidbody m_Rigidbody;

    public float acceleration;
    public Renderer motionVectorRenderer;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Lifts the spin cap so the wheel can turn fast enough for the blur value below to reach
        // its clamp.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(-1.0f * acceleration, 0.0f, 0.0f), ForceMode.Acceleration);
        else if (Input.GetKey(KeyCode.DownArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(1.0f * acceleration, 0.0f, 0.0f), ForceMode.Acceleration);

        // Little hack to fake wheel motion blur
        float motionAmount = -m_Rigidbody.angularVelocity.x / 100f;

        // A spin of -25 rad/s about X gives 0.25, the clamp limit; spinning the other way gives
        // negative values down to -0.25.
        if (motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motionAmount, -0.25f, 0.25f));
    }

    /// <summary>
    /// Caches the shader property ID so the name is not looked up every frame.
    /// </summary>
    static class Uniforms
    {
        internal static readonly int _MotionAmount  = Shader.PropertyToID("_MotionAmount");
    }
}
