using System.Collections.Generic;
using UnityEngine;
using Systems;

/// <summary>
/// Sends a predator from this object's position when the grass reaches PrePanic. Screaming fills the
/// fear, and at fearThreshold the predator turns back. One that gets home while the game is still
/// running scores a point and calms the grass.
/// </summary>
public class PredatorSpawnerScript : MonoBehaviour
{
    public static PredatorSpawnerScript instance;

    public List<GameObject> predatorPrefabs;
    public float fearThreshold = 2f;
    public float fear;

    private GenericPredatorScript predator;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GameManager.Instance.OnGrassPrePanic += SpawnPredator;
    }

    private void OnDestroy()
    {
        GameManager.Instance.OnGrassPrePanic -= SpawnPredator;
    }

    private void SpawnPredator()
    {
        // The integer Range excludes its max, so every prefab index can be chosen.
        GameObject spawned = Instantiate(predatorPrefabs[UnityEngine.Random.Range(0, predatorPrefabs.Count)], transform.position, Quaternion.identity);
        predator = spawned.GetComponent<GenericPredatorScript>();
        fear = 0;
        predator.StartPredatoring(FindObjectsOfType<Grass>());
    }

    public void IncreaseFear(float amount)
    {
        fear += amount;
        if (fear >= fearThreshold && predator.myState != GenericPredatorScript.predatorState.leaving)
        {
            predator.SetLeaving();
        }
    }

    public void DeletePredator()
    {
        Destroy(predator.gameObject);
        // After game over the predator only walks back, so it scores nothing.
        if (GameManager.Instance.CurrentGameState == GameManager.GameState.Running)
        {
            ScoreKeeper.Instance.DoChangeScore(1);
            GameManager.Instance.SetGrassState(GameManager.GrassState.Calm);
        }
    }
}
