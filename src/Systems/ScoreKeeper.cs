/*
 * Tracks the running score and a high score saved in PlayerPrefs under "highScore". On
 * GameManager's game-over event it copies the current score to LastScore, saves and adopts a
 * beaten high score, and resets the current score to zero.
 */
using UnityEngine;
using Utils;

namespace Systems
{
    public class ScoreKeeper : SingletonBehaviour<ScoreKeeper>
    {
        public int CurrentScore { get; private set; } = 0;
        public int LastScore { get; private set; } = 0;
        public int HighScore { get; private set; } = 0;
        
        private void Start()
        {
            HighScore = PlayerPrefs.GetInt("highScore", 0);
            CurrentScore = 0;
            LastScore = 0;
            // If GameManager has no instance yet when Start runs, no game-over handler is
            // registered and scores are never rolled over.
            if (GameManager.Instance != null)
            {
                GameManager.Instance.OnGameOver += ReactToGameOver;
            }
        }
        
        private void ReactToGameOver()
        {
            LastScore = CurrentScore;
            if (CurrentScore > HighScore)
            {
                PlayerPrefs.SetInt("highScore", CurrentScore);
                HighScore = CurrentScore;
            }
            CurrentScore = 0;
        }

        public void DoChangeScore(int change)
        {
            // Negative changes are allowed and nothing clamps the result, so the score can drop
            // below zero.
            CurrentScore += change;
        }
    }
}
