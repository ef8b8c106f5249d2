/*
 * Animates one grass object. It grows toward its own maximum size while the game is growing, bobs
 * its face while not in panic, and makes the face jitter once panic has been noticed. The face
 * sprite is swapped at random intervals with one chosen by the owning GrassManager.
 */
using UnityEngine;
using Systems;

public class Grass : MonoBehaviour
{
    public GrassManager owner;

    public float maxGrassSize;
    public float scale;
    private SpriteRenderer expression;
    private float changeExpression;
    private float maxFacialChangeSpeed = 3;

    private bool panic;

    private float angle;
    private float angleRate;
    private void Awake()
    {
        // Each blade gets its own bob rate and starting phase, so the field does not move in step.
        angleRate = UnityEngine.Random.Range(170, 200);
        angle = UnityEngine.Random.Range(0, 360);
        changeExpression = UnityEngine.Random.Range(0, maxFacialChangeSpeed);
        foreach (Transform child in transform)
        {
            if (child.name.ToLower() == "expression")
                expression = child.GetChild(0).GetComponent<SpriteRenderer>();
        }
    }

    void Start()
    {
        expression.sprite = owner.GetExpression();
    }

    void Update()
    {
        // Applied every frame so that growth in scale shows.
        transform.localScale = Vector3.one * scale;

        changeExpression -= Time.deltaTime;

        if (changeExpression < 0)
        {
            if (GameManager.Instance.CurrentGrassState == GameManager.GrassState.Panic)
            {
                // Panic is only picked up at the next expression change, so blades start jittering
                // at different moments.
                panic = true;
            }
            changeExpression = UnityEngine.Random.Range(maxFacialChangeSpeed * 0.9f, maxFacialChangeSpeed * 1.2f);
            if (owner)
                expression.sprite = owner.GetExpression();

        }
        if (GameManager.Instance.CurrentGrassState != GameManager.GrassState.Panic)
        {
            panic = false;
            angle += Time.deltaTime * angleRate;
            // Bob height grows with the square root of scale: at scale 0.25 the peak offset is
            // 0.033 × 0.5 = 0.0165.
            expression.gameObject.transform.localPosition = new Vector3(0, 1, 0) * 0.033f * Mathf.Sqrt(scale) * Mathf.Sin(angle * Mathf.PI / 180.0f);
            angle %= 360;
        }
        else if (panic)
        {
            expression.gameObject.transform.localPosition = Vector3.Scale(Random.insideUnitSphere, new Vector3(1, 0, 1)) * 0.03f * Mathf.Sqrt(scale);
        }

        //Adds growth to the current grass
        if (GameManager.Instance.CurrentGrassState == GameManager.GrassState.Growing && scale < maxGrassSize)
        {
            // With growthFactor 1 and a maximum of 1, scale rises by 0.23 per second, so a blade
            // at 0.3 reaches full size in about 3 seconds.
            scale += 0.23f * GameManager.Instance.growthFactor * maxGrassSize * Time.deltaTime;
        }
    }
}
