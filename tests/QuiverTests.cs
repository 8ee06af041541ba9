/*
 * Checks the right hand at the quiver: the pulse while the hand is inside, taking an arrow with
 * both buttons, and the cases that give no arrow.
 */
using Xunit;

public class QuiverTests
{
    readonly GameScene scene = new GameScene();

    [Fact]
    public void HandBuzzesInTheQuiverAndTakesAnArrowWithBothButtons()
    {
        scene.ReachIntoQuiver();
        scene.Run(5);
        // Six pulses, one for each message: the OnTriggerEnter and an OnTriggerStay in each of the
        // five frames.
        Assert.Equal(new ushort[] { 250, 250, 250, 250, 250, 250 }, scene.RightHand.hapticPulses);
        scene.LeaveQuiver();
        scene.Run(5);
        // Once the hand is out, no OnTriggerStay is sent, so the count stays at six.
        Assert.Equal(6, scene.RightHand.hapticPulses.Count);

        scene.RightHand.hapticPulses.Clear();
        scene.ReachIntoQuiver();
        scene.Press(true, true);
        scene.Run(5);
        Assert.True(scene.ArrowHand.HasArrow);
        Assert.Equal(new ushort[] { 250, 10000, 5000, 2500 }, scene.RightHand.hapticPulses);
    }

    [Fact]
    public void NoArrowWhileTheHandHoldsOne()
    {
        scene.ArrowHand.HasArrow = true;
        scene.ReachIntoQuiver();
        scene.Press(true, true);
        scene.Run(5);
        Assert.Empty(scene.RightHand.hapticPulses);
    }

    [Fact]
    public void NoArrowWithoutBothButtons()
    {
        scene.ReachIntoQuiver();
        scene.Press(true, false);
        scene.Run(5);
        Assert.False(scene.ArrowHand.HasArrow);
    }

    [Fact]
    public void NoArrowAgainBeforeTheHandReentersAndTheRechargePasses()
    {
        scene.ReachIntoQuiver();
        scene.Press(true, true);
        scene.Run(1);
        scene.ArrowHand.HasArrow = false;
        scene.LeaveQuiver();
        scene.ReachIntoQuiver();
        // 80 frames are about 0.89 s and 100 frames about 1.11 s, so the recharge ends in between.
        scene.Run(80);
        Assert.False(scene.ArrowHand.HasArrow);
        scene.Run(20);
        Assert.True(scene.ArrowHand.HasArrow);

        scene.ArrowHand.HasArrow = false;
        // The hand has stayed inside since it re-entered, so no arrow comes however long it waits.
        scene.Run(100);
        Assert.False(scene.ArrowHand.HasArrow);
    }
}
