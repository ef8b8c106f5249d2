/*
 * Spawns grass prefabs at random points in a width-by-depth rectangle centred on this object, all
 * under a single parent named Grass. A set number of patches appears on Awake. While the game is
 * growing, more appear in batches at a random interval that passes faster as growthFactor rises.
 * It also gives Grass objects a random face sprite that matches the current grass state.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrassManager : MonoBehaviour
{
    public List<GameObject> grassPrefabs;
    public int grassPatchNumber = 5;
    public float width = 5, depth = 3;
    public List<Sprite> panicExpressions;
    public List<Sprite> growingExpressions;
    public float maxGrassSpawnTime = 0.4f;

    private float timeToNextGrassSpawn;

    private GameObject parent;

    private void Awake()
    {
        GenerateGrass();
    }

    void Update()
    {
        if (Systems.GameManager.Instance.CurrentGrassState == Systems.GameManager.GrassState.Growing)
        {
            // Counts down in time scaled by growthFactor, so a growth factor of zero spawns no new
            // grass.
            timeToNextGrassSpawn -= Systems.GameManager.Instance.growthFactor * Time.deltaTime;
            if (timeToNextGrassSpawn < 0)
            {
                // The upper bound is drawn again on every check, but each batch always has at
                // least one patch and at most three.
                for (int i = 0; i < UnityEngine.Random.Range(1, 4); i++)
                {
                    GeneratePatch();
                }

                // The next batch comes after 90 to 110 percent of maxGrassSpawnTime in scaled
                // time: with 0.4 and growthFactor 0.5, that is about 0.72 to 0.88 seconds.
                timeToNextGrassSpawn = UnityEngine.Random.Range(maxGrassSpawnTime * 0.9f, maxGrassSpawnTime * 1.1f);
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Previews the spawn area with 3000 short red lines at random points, which change on
        // every repaint.
        for (int i = 0; i < 3000; i++)
        {
            Vector3 pos = -new Vector3(width / 2, 0, depth / 2) + transform.position + new Vector3(UnityEngine.Random.Range(0f, width), 0, UnityEngine.Random.Range(0f, depth));
            Gizmos.DrawLine(pos, pos + Vector3.up * 0.1f);
        }
    }

    void GenerateGrass()
    {
        // Removes an earlier batch before regenerating, so patches are not doubled.
        if (parent)
            Destroy(parent);

        parent = new GameObject("Grass");
        parent.transform.parent = transform;
        for (int i = 0; i < grassPatchNumber; i++)
        {
            GeneratePatch();
        }
    }

    /// <summary>
    /// Needs parent to exist, so GenerateGrass must run first.
    /// </summary>
    void GeneratePatch()
    {
        GameObject grass = Instantiate(grassPrefabs[UnityEngine.Random.Range(0, grassPrefabs.Count)]);
        grass.transform.parent = parent.transform;

        // Shifts a random point in [0,width]×[0,depth] back by half the size so the area is
        // centred on this transform; with width 5 the x offset spans -2.5 to 2.5.
        Vector3 pos = -new Vector3(width / 2, 0, depth / 2) + transform.position + new Vector3(UnityEngine.Random.Range(0f, width), 0, UnityEngine.Random.Range(0f, depth));

        grass.transform.position = pos;
        grass.GetComponent<Grass>().owner = this;
        grass.GetComponent<Grass>().scale = UnityEngine.Random.Range(0.25f, 0.4f);
        // Applied at once, so the starting size shows before Grass.Update first sets it.
        grass.transform.localScale = grass.GetComponent<Grass>().scale * Vector3.one;
        grass.GetComponent<Grass>().maxGrassSize = UnityEngine.Random.Range(0.8f, 1f);
    }

    /// <summary>
    /// Calm and growing faces are used in every state except panic.
    /// </summary>
    public Sprite GetExpression()
    {
        return Systems.GameManager.Instance.CurrentGrassState != Systems.GameManager.GrassState.Panic ?
            growingExpressions[UnityEngine.Random.Range(0, growingExpressions.Count)]
            : panicExpressions[UnityEngine.Random.Range(0, panicExpressions.Count)];
    }
}
