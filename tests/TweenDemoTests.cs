/*
 * Drives the path-following demos through keyboard input and GUI text on a straight two-point
 * path, and spins a RotationHelper. Each test advances fixed frames and reads positions, facing,
 * Animator speed and the strings GUI has drawn.
 */
using SWS;
using UnityEngine;
using Xunit;

public class TweenDemoTests : GameTest
{
    // A mover on a straight 10-unit path along +X at 5 units/s (2 s of tween).
    static splineMove Mover()
    {
        // The waypoints are children of the path object, at x = 0 and x = 10.
        var path = Add<PathManager>("path");
        foreach (float x in new[] { 0f, 10f })
        {
            var point = new GameObject("wp" + x);
            point.transform.SetParent(path.transform);
            point.transform.position = new Vector3(x, 0, 0);
        }
        var move = Add<splineMove>("mover");
        move.pathContainer = path;
        return move;
    }

    [Fact]
    public void CameraInputDemoWaitsWithItsInfoBoxUntilTheUpArrow()
    {
        var demo = Mover().gameObject.AddComponent<CameraInputDemo>();
        // Without input the mover stays at the start and draws its info box.
        EngineLoop.RunFrames(10);
        Assert.Equal(Vector3.zero, demo.transform.position);
        Assert.Contains(demo.infoText, GUI.Drawn);
        GUI.Drawn.Clear();
        Input.SetKey(KeyCode.UpArrow, true);
        // About 0.22 s at 5 units/s is roughly 1.1 units, hence the 0.8–1.2 range.
        EngineLoop.RunFrames(11);
        Assert.InRange(demo.transform.position.x, 0.8f, 1.2f);
        Assert.DoesNotContain(demo.infoText, GUI.Drawn);
        // While paused, a new message is drawn.
        demo.ShowInformation("Second stop");
        demo.GetComponent<splineMove>().Pause();
        EngineLoop.RunFrames(1);
        Assert.Contains("Second stop", GUI.Drawn);
    }

    [Fact]
    public void PathInputDemoScrubsTheTweenWithTheArrowKeys()
    {
        var move = Mover();
        var animator = move.gameObject.AddComponent<Animator>();
        move.gameObject.AddComponent<PathInputDemo>();
        EngineLoop.RunFrames(1);
        Input.SetKey(KeyCode.RightArrow, true);
        // Ten frames of 0.02 s at 5 units/s move 1 unit, and the mover faces +x.
        EngineLoop.RunFrames(10);
        Assert.Equal(1f, move.transform.position.x, 3);
        Assert.Equal(5f, animator.GetFloat("Speed"));
        Assert.True(Vector3.Distance(Vector3.right, move.transform.forward) < 1e-3f);
        Input.SetKey(KeyCode.RightArrow, false);
        Input.SetKey(KeyCode.LeftArrow, true);
        // Left scrubs back: five frames return 0.5 units, and the mover faces −x.
        EngineLoop.RunFrames(5);
        Assert.Equal(0.5f, move.transform.position.x, 3);
        Assert.True(Vector3.Distance(Vector3.left, move.transform.forward) < 1e-3f);
        // Six more frames would pass the start, but the position stops at 0 and the speed drops to
        // 0.
        EngineLoop.RunFrames(6);
        Assert.Equal(0f, move.transform.position.x, 3);
        Assert.Equal(0f, animator.GetFloat("Speed"));
        Assert.True(Vector3.Distance(Vector3.left, move.transform.forward) < 1e-3f);
    }

    // 1.5 turns of 360 degrees a second: half a turn about X, whether a loop restarts or adds on.
    [Fact]
    public void RotationHelperSpinsEndlesslyAboutLocalX()
    {
        var spinner = Add<RotationHelper>("spinner");
        spinner.rotation = 360;
        spinner.duration = 1;
        // The 2-degree tolerance allows for where the frame steps fall on the 1.5 s mark.
        EngineLoop.RunFrames(76);
        Assert.True(Quaternion.Angle(Quaternion.Euler(180, 0, 0), spinner.transform.localRotation) < 2f);
    }
}
