/*
 * Checks the score text and the Logger through UpdateScore messages, the turning of the sky and
 * the sun, and the totals the Logger prints on quit.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GameTests
{
    readonly GameScene scene = new GameScene();

    [Fact]
    public void ScoreAddsUpAndReachesTheLogger()
    {
        scene.Run(1);
        var scoreText = GameObject.Find("ScoreText");
        scoreText.SendMessage("UpdateScore", 100, SendMessageOptions.DontRequireReceiver);
        scoreText.SendMessage("UpdateScore", -30, SendMessageOptions.DontRequireReceiver);
        Assert.Equal("70", scene.ScoreText.text);
        Assert.Equal(70, scene.Logger.Score);
    }

    [Fact]
    public void ScoreShowsWithoutALogger()
    {
        var scoreText = GameObject.Find("ScoreText");
        scoreText.GetComponent<ScoreUpdater>().logger = null;
        scene.Run(1);
        scoreText.SendMessage("UpdateScore", 100, SendMessageOptions.DontRequireReceiver);
        Assert.Equal("100", scene.ScoreText.text);
    }

    [Fact]
    public void SkyAndSunTurnWithTime()
    {
        scene.Run(90);
        // Time.time rises after each frame's Updates, so the 90th Update sees 89/90 s. 200 plus
        // 0.1 for each second gives the expected rotation.
        Assert.Equal(200f + 89f / 90f * 0.1f, RenderSettings.skybox.GetFloat("_Rotation"), 4);
        Assert.Equal(359.9f, RenderSettings.sun.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void StatisticsAreLoggedWhenTheGameQuits()
    {
        var orc = scene.SpawnOrc(new Vector3(0f, 0f, 20f), new Vector3(0f, 0f, 40f));
        scene.SpawnPegator(new Vector3(0f, 0f, 3f), new Vector3(0f, 0f, 6f));
        scene.Run(30);
        scene.Hit(orc, headshot: true);
        scene.Run(400);
        var output = new StringWriter();
        // Debug.Log writes to the console, so redirecting the console captures the line.
        Console.SetOut(output);
        Application.Quit();
        // 100 is the orc's 250 headshot less the pegator's 150 for escaping its short path.
        Assert.Equal("Score: 100, enemies killed: 1, enemies missed: 1, headshots: 1", output.ToString().Trim());
    }
}
