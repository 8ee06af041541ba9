using UnityEngine;

// The game's statistics, counted by the enemies and ScoreUpdater and logged when the game quits.
public class Logger : MonoBehaviour
{
    /// <summary>
    /// The running sum of score changes. In the tests, 100 and then −30 leave 70.
    /// </summary>
    public int Score;
    public int EnemiesKilled;
    public int EnemiesMissed;
    public int Headshots;

    void OnApplicationQuit()
    {
        Debug.Log("Score: " + Score + ", enemies killed: " + EnemiesKilled + ", enemies missed: " + EnemiesMissed + ", headshots: " + Headshots);
    }
}
