/*
 * Makes a predator waddle by tilting its first child to a new random angle after each stretch of
 * travel, with the sideways lean switching side each time. While the predator chews, the child is
 * held tipped forward and blood particles are emitted every frame. It reads the state of the
 * GenericPredatorScript on the same object.
 */
using UnityEngine;

public class Movement : MonoBehaviour
{
    public GenericPredatorScript predator;

    public float maxDistanceInterval = 0.25f;
    float currentDistanceInterval;

    Vector3 lastPosition;
    public Vector3 rotationRandomizer = new Vector3(5, 3, 15);
    public float chewingRotation = 40;

    public ParticleSystem bloodSpawner;

    private bool switching;

    void Awake()
    {
        predator = GetComponent<GenericPredatorScript>();
    }

    // Update is called once per frame
    void Update()
    {

        if (predator)
        {
            if (predator.myState != GenericPredatorScript.predatorState.chewing)
            {
                // Counts down distance moved, not time, so a predator standing still does not
                // wobble.
                currentDistanceInterval -= Vector3.Distance(transform.position, lastPosition);
                if (currentDistanceInterval < 0)
                {
                    // The next tilt comes after 100 to 110 percent of maxDistanceInterval, which
                    // is 0.25 to 0.275 units by default.
                    currentDistanceInterval = UnityEngine.Random.Range(maxDistanceInterval, maxDistanceInterval * 1.1f);
                    RandomRotate();
                }

                lastPosition = transform.position;
            }
            else
            {
                transform.GetChild(0).localEulerAngles = new Vector3(chewingRotation, 0, 0);

                if (bloodSpawner)
                    bloodSpawner.Emit(UnityEngine.Random.Range(7, 10));
            }
        }
    }
    private void RandomRotate()
    {

        float tiltX = UnityEngine.Random.Range(-rotationRandomizer.x, rotationRandomizer.x);
        // The sideways lean changes sign on each call and uses 75 to 100 percent of the Z limit,
        // which is 11.25 to 15 degrees by default.
        float tiltZ = (switching ? -1 : 1) * UnityEngine.Random.Range(rotationRandomizer.z * 0.75f, rotationRandomizer.z);
        transform.GetChild(0).localEulerAngles = new Vector3(tiltX, UnityEngine.Random.Range(-rotationRandomizer.y, rotationRandomizer.y), tiltZ);
        switching = !switching;
    }
}
