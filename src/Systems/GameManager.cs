/*
 * Runs the game and grass state machines and announces each change through Action events that
 * other scripts subscribe to. Start moves the game from Initializing to Running and puts the grass
 * in Calm. A timer then moves Calm to Growing after CalmTime, and Growing to PrePanic after
 * GrowTime. Panic and any return to Calm come from other callers of SetGrassState. ReportGameOver
 * shows the game-over screen and loads scene 1 four seconds later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Systems
{
    public class GameManager : Utils.SingletonBehaviour<GameManager>
    {

        //Multiplicative factor for grass speed
        public float growthFactor;

        public GameObject GameOverUi;

        public System.Action OnInitialized;
        public System.Action OnRunning;
        public System.Action OnPaused;
        public System.Action OnGameOver;

        public System.Action OnGrassCalm;
        public System.Action OnGrassGrowing;
        public System.Action OnGrassPrePanic;
        public System.Action OnGrassPanic;

        public float CalmTime = 5.0f;
        public float GrowTime = 8.0f;

        public enum GameState
        {
            Initializing,
            Running,
            Paused,
            GameOver
        }

        public enum GrassState
        {
            Calm,
            Growing,
            PrePanic,
            Panic
        }

        public GameState CurrentGameState { get; private set; }

        public GrassState CurrentGrassState { get; private set; }

        /// <summary>
        /// Countdown for the timed grass states; a negative value means nothing is pending.
        /// </summary>
        private float _timer;

        void Start()
        {
            SetGameState(GameState.Initializing);
            Initialize();
        }

        private void Update()
        {
            // PrePanic and Panic set no new timer, so once it runs out Update does nothing until
            // SetGrassState enters Calm or Growing.
            if (_timer < 0)
            {
                return;
            }

            _timer -= Time.deltaTime;

            // The transition fires on the frame the timer first drops below zero.
            if (_timer < 0)
            {
                switch (CurrentGrassState)
                {
                    case GrassState.Calm:
                        SetGrassState(GrassState.Growing);
                        break;
                    case GrassState.Growing:
                        SetGrassState(GrassState.PrePanic);
                        break;
                    default:
                        break;
                }
            }
        }

        private void Initialize()
        {
            GameOverUi.SetActive(false);
            MusicManager.Instance.InitMusicManagement();
            SetGrassState(GrassState.Calm);
            SetGameState(GameState.Running);
        }

        public void ReportGameOver()
        {
            SetGameState(GameState.GameOver);
            GameOverUi.SetActive(true);
            MusicManager.Instance.ResetMusicManagement();
            SoundManager.Instance.PlayGameOverSound();
            // Called by name after 4 seconds, so renaming GoToMainMenu breaks this call.
            Invoke("GoToMainMenu", 4);
        }

        private void GoToMainMenu()
        {
            SceneManager.LoadScene(1);
        }

        private void SetGameState(GameState state)
        {
            // OnInitialized fires on the move out of Initializing, before the event for the new
            // state.
            if (CurrentGameState == GameState.Initializing && state != GameState.Initializing)
            {
                OnInitialized?.Invoke();
            }

            CurrentGameState = state;

            switch (state)
            {
                case GameState.Running:
                    OnRunning?.Invoke();
                    break;

                case GameState.Paused:
                    OnPaused?.Invoke();
                    break;

                case GameState.GameOver:
                    OnGameOver?.Invoke();
                    break;
            }
        }

        /// <summary>
        /// The state is stored before events fire, so handlers read the new state.
        /// </summary>
        public void SetGrassState(GrassState state)
        {
            CurrentGrassState = state;

            switch (state)
            {
                case GrassState.Calm:
                    OnGrassCalm?.Invoke();
                    // Only Calm and Growing restart the timer that Update uses to advance them.
                    _timer = CalmTime;
                    break;

                case GrassState.Growing:
                    OnGrassGrowing?.Invoke();
                    _timer = GrowTime;
                    break;
                case GrassState.PrePanic:
                    OnGrassPrePanic?.Invoke();
                    break;
                case GrassState.Panic:
                    OnGrassPanic?.Invoke();
                    break;
            }
        }
    }
}
