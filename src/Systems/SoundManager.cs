/*
 * Plays grass voice lines and screams, picked from shuffled clip pools by GameManager's grass
 * state, only while the game state is Running. Update drives two separate timers: a scream timer
 * that fires every TimeBetweenScreams during panic, and a talk timer that waits for the previous
 * line's length plus a gap. Each pool is walked in order and reshuffled near its end, repeating
 * the shuffle until the new first clip's name differs from the clip just played. Screams rotate
 * over several audio sources so they can overlap, while talk and the game-over sound share one
 * source. Start needs GameManager and MusicManager instances to exist.
 */
using UnityEngine;
using Utils;

namespace Systems
{
    public class SoundManager : SingletonBehaviour<SoundManager>
    {
        public AudioClip[] GrassCalmTalkSounds;
        public AudioClip[] GrassCowTalkSounds;
        public AudioClip[] GrassPanicTalkSounds;
        
        public AudioClip[] GrassScreamSounds;
        public AudioClip GameOverSound;
        
        public AudioSource TalkAudioSource;
        public AudioSource[] GrassScreamAudioSources;
        /// <summary>
        /// Source that played the last scream; its clip is what a reshuffle of the scream pool is
        /// compared against.
        /// </summary>
        private AudioSource _lastScreamAudioSource;
        
        /// <summary>
        /// Advanced before use, so after Start sets 0 the first scream uses source 1 when there are
        /// at least two sources.
        /// </summary>
        public int _grassScreamAudioSourceIndex;
        /// <summary>
        /// Pool positions are incremented before use, so after Start's 0 the first calm line is
        /// index 1 unless the pool is small enough to reshuffle at once.
        /// </summary>
        public int _lastCalmTalkIndex;
        public int _lastCowTalkIndex;
        public int _lastPanicTalkIndex;
        public int _lastScreamIndex;

        private GameManager _gm;
        
        public float TimeBetweenCalmTalk = 1.0f;
        public float TimeBetweenCowTalk = 1.0f;
        public float TimeBetweenPanicTalk = 1.0f;
        public float TimeBetweenScreams = 0.1f;

        public float OverallPitchChange = 0.15f;
        
        private float _talkTimer = 0.0f;
        private float _screamTimer = 0.0f;

        private void Start()
        {
            _gm = GameManager.Instance;
            
            _grassScreamAudioSourceIndex = 0;
            _lastCalmTalkIndex = 0;
            _lastCowTalkIndex = 0;
            
            // With the default 1.5 s music delay the first line waits 1.5 + 1.5 = 3 s.
            _talkTimer = MusicManager.Instance.MusicDelay + 1.5f;
            
            GrassCalmTalkSounds.Shuffle();
            GrassCowTalkSounds.Shuffle();
            GrassPanicTalkSounds.Shuffle();
            GrassScreamSounds.Shuffle();
            
            // OnDestroy removes this same handler.
            GameManager.Instance.OnGrassCalm += CalmTalkDelay;
        }
        
        private void OnDestroy()
        {
            GameManager.Instance.OnGrassCalm -= CalmTalkDelay;
        }

        public void CalmTalkDelay()
        {
            // A calm event replaces whatever talk wait remains with a fixed 2.5 s.
            _talkTimer = 2.5f;
        }

        private void Update()
        {
            // Both timers freeze while the game is not running.
            if (_gm.CurrentGameState != GameManager.GameState.Running) return;
            
            if (_screamTimer > 0.0f)_screamTimer -= Time.deltaTime;
            // The timer is reset every period even outside panic, so screams begin within one
            // period of panic starting; with 0.1 s that is about ten a second.
            if (_screamTimer <= 0.0f)
            {
                if (_gm.CurrentGrassState == GameManager.GrassState.Panic)
                {
                    PlayGrassScreamSound();
                }
                _screamTimer = TimeBetweenScreams;
            }
            
            if (_talkTimer > 0.0f)_talkTimer -= Time.deltaTime;
            // Each Play method sets the timer to its clip length plus a gap, so a new line only
            // starts after the previous one should have ended.
            if (_talkTimer > 0.0f) return;
            
            // Growing reuses calm lines and PrePanic uses cow lines; any other state plays
            // nothing, leaving the timer expired so the check repeats every frame.
            switch(_gm.CurrentGrassState)
            {
                case GameManager.GrassState.Calm:
                    PlayGrassCalmTalkSound();
                    break;
                case GameManager.GrassState.Growing:
                    PlayGrassCalmTalkSound();
                    break;
                case GameManager.GrassState.PrePanic:
                    PlayGrassCowTalkSound();
                    break;
                case GameManager.GrassState.Panic:
                    PlayGrassPanicTalkSound();
                    break;
            }
        }

        /// <summary>
        /// Picks the next calm line, plays it on the talk source and sets the talk wait.
        /// </summary>
        public void PlayGrassCalmTalkSound()
        {
            if (GrassCalmTalkSounds == null || GrassCalmTalkSounds.Length == 0) return;
            _lastCalmTalkIndex++;
            // The pool is reshuffled once the index reaches Length - 1; with 4 clips indices 1 and
            // 2 play, then a reshuffle and index 0.
            if (_lastCalmTalkIndex >= GrassCalmTalkSounds.Length - 1)
            {
                // The check skips pools of one clip and an empty talk source, since no other order
                // is possible or nothing has played yet.
                do
                {
                    GrassCalmTalkSounds.Shuffle();
                } while (GrassCalmTalkSounds.Length > 1 && TalkAudioSource.clip != null && GrassCalmTalkSounds[0].name.Equals(TalkAudioSource.clip.name));
                _lastCalmTalkIndex = 0;
            }
            TalkAudioSource.volume = 0.9f;
            // Default OverallPitchChange gives pitches between 1.12 and 1.18.
            TalkAudioSource.pitch = Random.Range(0.97f, 1.03f)+OverallPitchChange;
            TalkAudioSource.clip = GrassCalmTalkSounds[_lastCalmTalkIndex];
            TalkAudioSource.Play();
            // A 2 s clip with a 1 s gap blocks the next line for 3 s.
            _talkTimer = TimeBetweenCalmTalk + TalkAudioSource.clip.length;
        }
        
        /// <summary>
        /// Same scheme as calm talk, over the cow pool.
        /// </summary>
        public void PlayGrassCowTalkSound()
        {
            if (GrassCowTalkSounds == null || GrassCowTalkSounds.Length == 0) return;

            _lastCowTalkIndex++;
            if (_lastCowTalkIndex >= GrassCowTalkSounds.Length - 1)
            {
                do
                {
                    GrassCowTalkSounds.Shuffle();
                } while (GrassCowTalkSounds.Length > 1 && TalkAudioSource.clip != null && GrassCowTalkSounds[0].name.Equals(TalkAudioSource.clip.name));
                _lastCowTalkIndex = 0;
            }
            TalkAudioSource.volume = 0.9f;
            TalkAudioSource.pitch = Random.Range(0.97f, 1.03f)+OverallPitchChange;
            TalkAudioSource.clip = GrassCowTalkSounds[_lastCowTalkIndex];
            TalkAudioSource.Play();
            _talkTimer = TimeBetweenCowTalk + TalkAudioSource.clip.length;
        }
        
        /// <summary>
        /// Same scheme over the panic pool, at full volume.
        /// </summary>
        public void PlayGrassPanicTalkSound()
        {
            if (GrassPanicTalkSounds == null || GrassPanicTalkSounds.Length == 0) return;

            _lastPanicTalkIndex++;
            if (_lastPanicTalkIndex >= GrassPanicTalkSounds.Length - 1)
            {
                do
                {
                    GrassPanicTalkSounds.Shuffle();
                } while (GrassPanicTalkSounds.Length > 1 && TalkAudioSource.clip != null && GrassPanicTalkSounds[0].name.Equals(TalkAudioSource.clip.name));
                _lastPanicTalkIndex = 0;
            }
            TalkAudioSource.volume = 1.0f;
            TalkAudioSource.pitch = Random.Range(0.97f, 1.03f)+OverallPitchChange;
            TalkAudioSource.clip = GrassPanicTalkSounds[_lastPanicTalkIndex];
            TalkAudioSource.Play();
            _talkTimer = TimeBetweenPanicTalk + TalkAudioSource.clip.length;
        }
        
        

        /// <summary>
        /// Unlike talk, screams leave the talk timer alone and compare against the previous scream
        /// source's clip when reshuffling.
        /// </summary>
        public void PlayGrassScreamSound()
        {
            if (GrassScreamSounds == null || GrassScreamSounds.Length == 0) return;
            
            _lastScreamIndex++;
            if (_lastScreamIndex >= GrassScreamSounds.Length - 1)
            {
                do
                {
                    GrassScreamSounds.Shuffle();
                } while (GrassScreamSounds.Length > 1 && _lastScreamAudioSource != null && _lastScreamAudioSource.clip != null && GrassScreamSounds[0].name.Equals(_lastScreamAudioSource.clip.name));
                _lastScreamIndex = 0;
            }

            // Taking the next source lets earlier screams keep playing on their own sources.
            _lastScreamAudioSource = GetNextScreamAudioSource();
            _lastScreamAudioSource.volume = Random.Range(0.29f, 0.36f);
            _lastScreamAudioSource.pitch = Random.Range(0.95f, 1.05f)+OverallPitchChange;
            _lastScreamAudioSource.clip = GrassScreamSounds[_lastScreamIndex];
            _lastScreamAudioSource.Play();
        }

        /// <summary>
        /// Cuts off any talk line and reuses the talk source; pitch is not reset, so the clip plays
        /// at the last talk pitch.
        /// </summary>
        public void PlayGameOverSound()
        {
            if (GameOverSound == null) return;
            
            TalkAudioSource.Stop();
            TalkAudioSource.volume = 0.9f;
            TalkAudioSource.clip = GameOverSound;
            TalkAudioSource.Play();
        }
        
        /// <summary>
        /// Round-robin over the sources; with three, successive calls return 1, 2, 0, 1.
        /// </summary>
        private AudioSource GetNextScreamAudioSource()
        {
            _grassScreamAudioSourceIndex++;
            if (_grassScreamAudioSourceIndex > GrassScreamAudioSources.Length - 1)
            {
                _grassScreamAudioSourceIndex = 0;
            }
            return GrassScreamAudioSources[_grassScreamAudioSourceIndex];
        }
    }
}
