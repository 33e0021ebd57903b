/*
 * Plays a saved level in the game scene with each player rig and checks how the controllers
 * respond to simulated mouse, key and axis input. PlayAs saves a level holding a start marker at
 * the origin and a floor, plays it, switches LevelHandler.PlayerType and waits 40 frames before
 * returning the rig for that type. Freeze sets three LevelHandler flags that stop the player, so
 * that at most one of them blocks; null leaves all three in their running state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 8: the player controllers and the player's look, on the rigs of the game scene as the start sets it up.
public class GameControllerTests : GameSceneTest
{
    // The level on a floor whose top is y = 0, played with the rig of the player type, settled on the floor.
    GameObject PlayAs(int type, params object[] more)
    {
        // Extra objects come first, followed by the marker and the floor, all saved as demo.
        SaveLevel("demo", more.Concat(new[] { Obj("PlayerStartPosition", Vector3.zero), Obj("Floor", new Vector3(0, -10, 0), scale: 20) }).ToArray());
        Play("demo", frames: 2);
        LevelHandler.PlayerType = type;
        EngineLoop.RunFrames(40);
        // Type 2 maps to MousePlayer and 0 to Player; every other type, such as 1 or 3, maps to
        // FPSPlayer.
        return Rig(type == 2 ? "MousePlayer" : type == 0 ? "Player" : "FPSPlayer");
    }

    static void Freeze(string flag)
    {
        // All three flags are written each time, not just the named one, so one call fully sets
        // the frozen state.
        LevelHandler.EnablePlayer = flag != "EnablePlayer";
        LevelHandler.ScriptEditorOpen = flag == "ScriptEditorOpen";
        LevelHandler.InTestModule = flag == "InTestModule";
    }

    [Theory]
    [InlineData(null)]
    [InlineData("EnablePlayer")]
    [InlineData("ScriptEditorOpen")]
    [InlineData("InTestModule")]
    public void FreeCamLooksAndFliesWithTheInputUnlessThePlayerIsFrozen(string frozen)
    {
        GameObject fps = PlayAs(1);
        Quaternion before = fps.transform.rotation;
        Freeze(frozen);
        Input.SetAxis("Mouse X", 3);
        Input.SetAxis("Analog Y", 20);
        Input.SetAxis("Vertical", 1);
        EngineLoop.RunFrames(2);
        // Two frames of this input should give 30 degrees of yaw and then 20 of pitch, with the
        // rig flying along that look at 30 units per second. When frozen, the rotation stays as it
        // was and the velocity is zero.
        Quaternion look = Quaternion.AngleAxis(30, Vector3.up) * Quaternion.AngleAxis(20, Vector3.left);
        Close(frozen == null ? look : before, fps.transform.rotation);
        Close(frozen == null ? look * Vector3.forward * 30 : Vector3.zero, fps.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void ClickNGoRunsTheMousePlayerToTheClickedPointAndStops()
    {
        GameObject body = PlayAs(2);
        // A click on the floor at (3,0,4) starts a horizontal speed of 1.
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(3, 0, 4));
        Press(KeyCode.Mouse0);
        EngineLoop.RunFrames(1);
        Vector3 v = body.GetComponent<Rigidbody>().velocity;
        Assert.Equal(1f, new Vector2(v.x, v.z).magnitude, 3);
        EngineLoop.RunFrames(39);
        Vector3 at = body.transform.position;
        Assert.InRange(Vector2.Distance(new Vector2(at.x, at.z), new Vector2(3, 4)), 0, 0.3f);
        Assert.Equal(Vector3.zero, body.GetComponent<Rigidbody>().velocity);
        // After 40 frames in all, the rig is within 0.3 of the point, stopped, and facing about
        // 36.9 degrees, which is atan(3/4).
        Assert.InRange(body.transform.eulerAngles.y, 35.9f, 37.9f);
    }

    [Theory]
    [InlineData(0.6f, 0.8f, null, 1, 0.5f)]
    [InlineData(3, 4, "Gizmo", 1, 0f)]
    [InlineData(3, 4, null, 8, 0f)]
    [InlineData(3, 4, null, 1, 0f, "InTestModule")]
    public void ClickNGoWalksNearAndIgnoresGizmosLongPressesAndAFrozenPlayer(float x, float z, string tag, int held, float speed, string frozen = null)
    {
        // A click one unit away at (0.6,0.8) gives speed 0.5. A click on a Gizmo-tagged object, a
        // press held 8 frames or a frozen player gives no motion.
        GameObject body = PlayAs(2, tag == null ? new object[0] : new[] { Obj("Handle", new Vector3(3, -0.4f, 4), tag: tag) });
        Freeze(frozen);
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, 0, z));
        Input.SetKey(KeyCode.Mouse0, true);
        EngineLoop.RunFrames(held);
        Input.SetKey(KeyCode.Mouse0, false);
        EngineLoop.RunFrames(2);
        Vector3 v = body.GetComponent<Rigidbody>().velocity;
        Assert.Equal(speed, new Vector2(v.x, v.z).magnitude, 3);
    }

    [Fact]
    public void PlayerMovementTurnsWithTheMouseAndMovesAlongItsFacing()
    {
        var go = new GameObject("Walker");
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<PlayerMovement>();
        Input.SetAxis("Mouse X", 2);
        Input.SetAxis("Vertical", 1);
        EngineLoop.RunFrames(3);
        // Each fixed step moves 5 units/s along the facing, from the second frame on; each frame then turns 10 degrees.
        Close(Quaternion.Euler(0, 30, 0), go.transform.rotation);
        Close(0.1f * (Quaternion.Euler(0, 10, 0) * Vector3.forward + Quaternion.Euler(0, 20, 0) * Vector3.forward), go.transform.position);
    }

    [Fact]
    public void PlayerBodyFollowsTheScriptsHiddenFlagAndColour()
    {
        // The script reads the colour before changing it, so it sees white rather than the blue
        // set here. It then hides the body and turns it red; clearing HidePlayer shows the body
        // again on the next frame.
        LevelHandler.playerColor = Color.blue;
        GameObject player = PlayAs(0, Obj("Box", new Vector3(0, 0, 8), script: "start = obj.getPlayerColor() obj.setPlayerHidden(true) obj.setPlayerColor('1,0,0')"));
        MeshRenderer body = player.transform.Find("Body").GetComponent<MeshRenderer>();
        Assert.Equal("1,1,1,1", GameObject.Find("Objects/Box").GetComponent<RunLUA>().CheckVariable("start"));
        Assert.Equal((false, Color.red), (body.enabled, body.material.color));
        LevelHandler.HidePlayer = false;
        EngineLoop.RunFrames(1);
        Assert.True(body.enabled);
    }
}
