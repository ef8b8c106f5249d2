/*
 * Moves a predator through a list of grass objects, nearest first, chewing and destroying each in
 * turn, then sends it back to the spawner. StartPredatoring must be called first; until then
 * Update does nothing because the list is null. Update runs a three-state machine: following walks
 * to the current target, chewing counts down and destroys it, and leaving walks home and asks the
 * spawner to delete the predator. The looping idle sound fades in on the approach to the first
 * grass and fades out on the way back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Systems;

public class GenericPredatorScript : MonoBehaviour
{
    public enum predatorState { following, chewing, leaving }

    List<Grass> grassTargets;

    /// <summary>
    /// Index into grassTargets of the grass being approached or chewed.
    /// </summary>
    private int target;

    /// <summary>
    /// Current destination; for grass targets it keeps the predator's own height, so the predator
    /// never moves vertically while following.
    /// </summary>
    private Vector3 nextTarget;
    private float chewCounter;

    public float chewDuration = 2f;
    public float moveSpeed = 1f;

    public predatorState myState;

    public PredatorType predatorType;

    public float chewingSoundTimer = 2f;

    public AudioClip idleSound;
    private float currentSoundTimer;

    private AudioSource _idleAudioSource;
    float _leaveScreenDistance;
    float _enterScreenDistance;
    float _startingAudioVolume;

    private void Awake()
    {
        _idleAudioSource = GetComponent<AudioSource>();
        _idleAudioSource.clip = idleSound;
        _idleAudioSource.loop = true;
        _startingAudioVolume = _idleAudioSource.volume;
        // Starts silent and keeps playing; Update sets the volume from the distance travelled.
        _idleAudioSource.volume = 0;
        _idleAudioSource.Play();
    }
    void Update()
    {

        if (grassTargets == null)
            return;

        switch (myState)
        {
            case predatorState.following:
                transform.position = Vector3.MoveTowards(transform.position, nextTarget, Time.deltaTime * moveSpeed);
                if (target == 0)
                {
                    // Volume rises linearly with progress: with an entry distance of 10 and 4
                    // units left, it is 60% of the starting level.
                    _idleAudioSource.volume = _startingAudioVolume * (1 - Vector3.Distance(transform.position, nextTarget) / _enterScreenDistance);
                }

                // Exact equality works because MoveTowards returns the target itself once it is
                // within one step.
                if (transform.position == nextTarget)
                {
                    // Only reaching the first grass switches the game into panic.
                    if (target == 0) { GameManager.Instance.SetGrassState(GameManager.GrassState.Panic); }

                    myState = predatorState.chewing;
                    chewCounter = chewDuration;
                }
                break;
            case predatorState.chewing:
                chewCounter -= Time.deltaTime;

                if (chewCounter <= 0)
                {
                    // The grass is destroyed but stays in the list, and the index simply moves on
                    // to the next entry.
                    Destroy(grassTargets[target].gameObject);
                    myState = predatorState.following;
                    target++;
                    SetNextTarget(target);
                    chewCounter = chewDuration;
                }
                break;
            case predatorState.leaving:
                transform.position = Vector3.MoveTowards(transform.position, nextTarget, Time.deltaTime * moveSpeed);
                // Volume falls with the remaining distance, so halfway back it is half the
                // starting level.
                _idleAudioSource.volume = _startingAudioVolume * (Vector3.Distance(transform.position, nextTarget) / _leaveScreenDistance);
                if (transform.position == nextTarget)
                {
                    PredatorSpawnerScript.instance.DeletePredator();
                }
                break;
            default:
                break;
        }
    }

    public void StartPredatoring(Grass[] _grass)
    {
        target = 0;
        // Sorted once, by distance from where the predator stands now, so the order does not
        // change as it moves.
        grassTargets = _grass.OrderBy(x => Vector3.Distance(transform.position, x.transform.position)).ToList();
        myState = predatorState.following;
        SetNextTarget(target);
        // Measured after SetNextTarget so the fade-in runs from silence at the start to full
        // volume at the first grass.
        _enterScreenDistance = Vector3.Distance(transform.position, nextTarget);
    }

    private void SetNextTarget(int _tar)
    {
        // Going past the last grass ends the game and sends the predator home; an empty list does
        // this at once.
        if (_tar >= grassTargets.Count())
        {
            GameManager.Instance.ReportGameOver();
            SetLeaving();
        }
        else if (_tar < grassTargets.Count())
        {
            nextTarget = new Vector3(grassTargets[_tar].transform.position.x, transform.position.y, grassTargets[_tar].transform.position.z);
            transform.LookAt(nextTarget, transform.up);
        }
    }

    public void SetLeaving()
    {
        myState = predatorState.leaving;
        nextTarget = PredatorSpawnerScript.instance.transform.position;
        transform.LookAt(nextTarget, transform.up);
        // Measured here so the fade-out in Update starts at full volume.
        _leaveScreenDistance = Vector3.Distance(transform.position, nextTarget);
    }
}
