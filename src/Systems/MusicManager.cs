/*
 * Keeps the ambience playing and switches the background music as the game reacts. It is a scene
 * singleton; ambience starts in OnAwake, and InitMusicManagement must be called to subscribe to
 * GameManager's calm, panic and game-over events, with ResetMusicManagement removing the same
 * handlers. Every track change goes through PlayMusic, which stops the music source, sets clip and
 * volume, records the track and starts playback again.
 */
using UnityEngine;
using Utils;

namespace Systems
{
    public class MusicManager : SingletonBehaviour<MusicManager>
    {
        public AudioClip Ambience;
        public AudioClip NormalMusic;
        public AudioClip HorrorMusic1;
        public AudioClip HorrorMusic2;

        /// <summary>
        /// Track requested last; StartCurrentMusic replays it when the delayed calm restart fires.
        /// </summary>
        private Music _currentMusic;
        
        public enum Music
        {
            NormalMusic,
            HorrorMusic1,
            HorrorMusic2
        }

        public AudioSource AmbienceSource;
        public AudioSource MusicSource;
        
        /// <summary>
        /// Seconds of silence after a calm event before normal music resumes; SoundManager also
        /// adds this to its first talk wait.
        /// </summary>
        public float MusicDelay = 1.5f;
        protected override void OnAwake()
        {
            PlayAmbience();
        }

        private void Start()
        {
            _currentMusic = Music.NormalMusic;
        }

        public void InitMusicManagement()
        {
            // Each call adds another subscription, so calling twice without ResetMusicManagement
            // makes every handler run twice per event.
            GameManager.Instance.OnGrassCalm += PlayCalmMusicDelayed;
            GameManager.Instance.OnGrassPanic += PlayHorrorMusic;
            GameManager.Instance.OnGameOver += StopMusic;
        }
        
        public void ResetMusicManagement()
        {
            GameManager.Instance.OnGrassCalm -= PlayCalmMusicDelayed;
            GameManager.Instance.OnGrassPanic -= PlayHorrorMusic;
            GameManager.Instance.OnGameOver -= StopMusic;
        }

        private void StartCurrentMusic()
        {
            PlayMusic(_currentMusic);
        }

        private void PlayCalmMusicDelayed()
        {
            // Music is stopped at once, so the delay is heard as silence rather than as the old
            // track fading out.
            MusicSource.Stop();
            _currentMusic = Music.NormalMusic;
            // Invoke finds the method by this string, so renaming StartCurrentMusic breaks the
            // delayed restart.
            Invoke("StartCurrentMusic", MusicDelay);
        }

        public void PlayNormalMusic()
        {
            PlayMusic(Music.NormalMusic);
        }

        public void PlayHorrorMusic()
        {
            // The integer overload excludes its upper bound, so this yields 0 or 1 and each horror
            // track is equally likely.
            PlayMusic(Random.Range(0, 2) == 0 ? Music.HorrorMusic1 : Music.HorrorMusic2);
        }

        public void PlayMusic(Music music)
        {
            MusicSource.Stop();
            switch (music)
            {
                case Music.NormalMusic:
                    MusicSource.clip = NormalMusic;
                    MusicSource.volume = 0.24f;
                    break;
                case Music.HorrorMusic1:
                    MusicSource.clip = HorrorMusic1;
                    MusicSource.volume = 1.0f;
                    break;
                case Music.HorrorMusic2:
                    MusicSource.clip = HorrorMusic2;
                    MusicSource.volume = 1.0f;
                    break;
                // An undefined enum value falls back to the normal clip but keeps whatever volume
                // was set last.
                default:
                    MusicSource.clip = NormalMusic;
                    break;
            }

            _currentMusic = music;
            MusicSource.Play();
        }
        
        public void StopMusic()
        {
            MusicSource.Stop();
        }

        public void PlayAmbience()
        {
            // Returning early keeps repeated calls from restarting the ambience from its
            // beginning.
            if (AmbienceSource.isPlaying) return;
            AmbienceSource.volume = 0.87f;
            AmbienceSource.clip = Ambience;
            AmbienceSource.Play();
        }
        
        public void StopAmbience()
        {
            AmbienceSource.Stop();
        }
    }
}
