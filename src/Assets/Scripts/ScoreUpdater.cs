/*
 * Keeps a running total on a UI Text, adds each signed change such as Orc's -300 or a headshot's
 * 250, and mirrors the total to an optional Logger.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreUpdater : MonoBehaviour
{
    private Text scoreText;
    private int currentScore = 0;

    public Logger logger;


    void Start()
    {
        scoreText = GetComponent<Text>();
    }

    public void UpdateScore(int score)
    {
        currentScore += score;
        scoreText.text = currentScore.ToString();
        if (logger != null)
        {
            logger.Score = currentScore;
        }
    }
}
