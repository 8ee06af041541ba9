/*
 * Checks the orc and the pegator through GameScene: spawning, body hits, headshots, special hits,
 * escaping at the path's end, and the Invulnerable and Moving switches. It reads the score text,
 * the Logger's counts, the agent's speed and the body renderer's material and properties. Each
 * test sends messages and runs frames, then asserts.
 */
using UnityEngine;
using UnityEngine.AI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EnemyTests
{
    static readonly Vector3[] FarPath = { new Vector3(0f, 0f, 20f), new Vector3(0f, 0f, 40f) };
    static readonly Vector3[] ShortPath = { new Vector3(0f, 0f, 3f), new Vector3(0f, 0f, 6f) };
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets a freshly cleared scene. Engine's
    /// objects and Time are static, which is why the assembly runs tests one at a time.
    /// </summary>
    readonly GameScene scene = new GameScene();

    /// <summary>
    /// Copies the body's property block into a new block; a name never set reads 0.
    /// </summary>
    static float Property(Renderer body, string name)
    {
        var block = new MaterialPropertyBlock();
        body.GetPropertyBlock(block);
        return block.GetFloat(name);
    }

    /// <summary>
    /// Child 1 is the body, the child that GameScene's Spawn gives the Renderer.
    /// </summary>
    static Renderer Body(MonoBehaviour enemy) => enemy.transform.GetChild(1).GetComponent<Renderer>();

    [Fact]
    public void OrcTeleportsInAndDiesOfAHeadshotAtFullHealth()
    {
        var orc = scene.SpawnOrc(FarPath);
        var body = Body(orc);
        scene.Run(1);
        Assert.Same(scene.TeleportMaterial, body.material);
        Assert.Equal(0.7f, Property(body, "_DissolveAmount"), 3);
        scene.Run(20);
        Assert.Same(scene.DissolveMaterial, body.material);
        Assert.True(orc.GetComponent<CapsuleCollider>().enabled && orc.GetComponentInChildren<SphereCollider>().enabled);

        var arrow = scene.Hit(orc, headshot: true);
        // The arrow's GameObject is gone straight after the hit, so it went during ApplyDamage.
        Assert.True(GameScene.Gone(arrow.name));
        Assert.Equal("250", scene.ScoreText.text);
        scene.Run(300);
        Assert.True(GameScene.Gone("Orc"));
        Assert.False(body.enabled);
        Assert.True(Property(body, "_SliceAmount") >= 0.55f);
        Assert.True(scene.LeftHand.hapticPulses.Count > 100 && scene.LeftHand.hapticPulses[^1] > scene.LeftHand.hapticPulses[0]);
        Assert.Equal((1, 1, 0), (scene.Logger.EnemiesKilled, scene.Logger.Headshots, scene.Logger.EnemiesMissed));
    }

    [Fact]
    public void OrcBodyHitSlowsItAndMakesItsHeadshotWorthHalf()
    {
        var orc = scene.SpawnOrc(FarPath);
        scene.Run(30);
        scene.Hit(orc);
        Assert.Equal("75", scene.ScoreText.text);
        // The default speed 3.5 divided by 1.5 is 2.3333, compared to 4 decimals.
        Assert.Equal(3.5f / 1.5f, orc.GetComponent<NavMeshAgent>().speed, 4);
        scene.Run(100);
        // 100 frames are about 1.11 s.
        Assert.InRange(Property(Body(orc), "_SliceAmount"), 0.1f, 0.11f);
        scene.Hit(orc, headshot: true);
        // 200 − 75 = 125, half the 250 that a full-health headshot scores.
        Assert.Equal("200", scene.ScoreText.text);
        scene.Run(300);
        Assert.True(GameScene.Gone("Orc"));
    }

    [Fact]
    public void SpecialHitTeleportsTheOrcOutAndCountsAKill()
    {
        var orc = scene.SpawnOrc(FarPath);
        var body = Body(orc);
        scene.Run(30);
        scene.Hit(orc, special: true);
        scene.Run(10);
        Assert.Same(scene.TeleportMaterial, body.material);
        Assert.InRange(Property(body, "_DissolveAmount"), 0.31f, 0.4f);
        scene.Run(300);
        Assert.True(GameScene.Gone("Orc"));
        // The special hit scores 75, as a body hit does, and still counts as a kill.
        Assert.Equal("75", scene.ScoreText.text);
        Assert.Equal((1, 0), (scene.Logger.EnemiesKilled, scene.Logger.EnemiesMissed));
    }

    [Fact]
    public void OrcEscapingAtTheEndOfItsPathCostsPointsAndAMiss()
    {
        scene.SpawnOrc(ShortPath);
        scene.Run(60);
        Assert.False(GameScene.Gone("Orc"));
        scene.Run(300);
        Assert.True(GameScene.Gone("Orc"));
        Assert.Equal("-300", scene.ScoreText.text);
        Assert.Equal(1, scene.Logger.EnemiesMissed);
    }

    [Fact]
    public void InvulnerableOrcNeitherScoresNorCountsAMiss()
    {
        var orc = scene.SpawnOrc(ShortPath);
        orc.Invulnerable = true;
        scene.Run(30);
        var arrow = scene.Hit(orc, headshot: true);
        scene.Run(300);
        Assert.True(GameScene.Gone(arrow.name) && GameScene.Gone("Orc"));
        // Null because nothing wrote the score text in this test.
        Assert.Null(scene.ScoreText.text);
        Assert.Equal((0, 0, 0), (scene.Logger.EnemiesKilled, scene.Logger.Headshots, scene.Logger.EnemiesMissed));
    }

    [Fact]
    public void OrcThatIsNotMovingNeverEscapes()
    {
        var orc = scene.SpawnOrc(ShortPath);
        orc.Moving = false;
        scene.Run(400);
        Assert.False(GameScene.Gone("Orc"));
        // The orc stays at the origin, where every new GameObject's transform starts.
        Assert.Equal(0f, orc.transform.position.z);
        Assert.Equal(0, scene.Logger.EnemiesMissed);
    }

    [Fact]
    public void PegatorBodyHitDissolvesItPartlyAndItsHeadshotAtHp2Scores500()
    {
        var pegator = scene.SpawnPegator(FarPath);
        scene.Run(30);
        scene.Hit(pegator);
        Assert.Equal("25", scene.ScoreText.text);
        scene.Run(100);
        Assert.InRange(Property(Body(pegator), "_SliceAmount"), 0.2f, 0.21f);
        // Unlike the orc's speed, which drops to 2.3333 after a body hit, the pegator's stays at
        // the default 3.5.
        Assert.Equal(3.5f, pegator.GetComponent<NavMeshAgent>().speed);
        scene.Hit(pegator, headshot: true);
        // 525 − 25 = 500 for the headshot at hp 2, double the 250 of one at full health.
        Assert.Equal("525", scene.ScoreText.text);
        scene.Run(300);
        Assert.True(GameScene.Gone("Pegator"));
        Assert.Equal((1, 1), (scene.Logger.EnemiesKilled, scene.Logger.Headshots));
    }

    [Fact]
    public void PegatorHeadshotAtFullHealthScores250AndKillsIt()
    {
        var pegator = scene.SpawnPegator(FarPath);
        scene.Run(30);
        scene.Hit(pegator, headshot: true);
        Assert.Equal("250", scene.ScoreText.text);
        scene.Run(300);
        Assert.True(GameScene.Gone("Pegator"));
    }

    [Fact]
    public void PegatorEscapingCosts150AndAMiss()
    {
        scene.SpawnPegator(ShortPath);
        // 360 frames are 4 s of game time.
        scene.Run(360);
        Assert.True(GameScene.Gone("Pegator"));
        Assert.Equal("-150", scene.ScoreText.text);
        Assert.Equal(1, scene.Logger.EnemiesMissed);
    }
}
