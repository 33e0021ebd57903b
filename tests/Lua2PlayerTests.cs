/*
 * Tests the player-setup and VR script calls: shadows, the teleport button, the player type,
 * switching to the VR scene, hand positions, parenting to a hand and grabbing. Without a headset,
 * the VR queries answer false or zero and give no hand position. The VR tests save and play a
 * level through the base helpers, then create scripted objects with Lua and read back both
 * LevelHandler state and scene objects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class Lua2PlayerTests : Lua2bTest
{
    [Fact]
    public void ScriptSetsThePlayerTypeAndShadowsAndGetsNoHeadsetAnswers()
    {
        // The second setVRTeleButton with 'nope' is rejected, so the button stays 'MainTrigger'.
        // Of the three numeric answers, only '0' shows in the result.
        var lua = Lua(@"obj.enableShadows(false) obj.setVRTeleButton('MainTrigger') obj.setVRTeleButton('nope')
            vr = tostring(obj.isVR()) .. tostring(obj.buttonVR('one')) .. obj.triggerVR('r', 'trig') .. obj.thumbstickVR('m') .. obj.getHandPos('m')");
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        Assert.Equal("MainTrigger", LevelHandler.vrTeleButton);
        Assert.Equal("falsefalse0", lua.CheckVariable("vr"));
        // The expected codes are firstPerson 3, thirdPersonMouse 2, firstPersonFly 1 and
        // thirdPerson 0. The loop ends on thirdPerson.
        foreach (var (call, type) in new[] { ("firstPerson", 3), ("thirdPersonMouse", 2), ("firstPersonFly", 1), ("thirdPerson", 0) })
        {
            lua.RunFunction("obj." + call + "()");
            Assert.Equal(type, LevelHandler.PlayerType);
        }
    }

    [Fact]
    public void ForcingVRSwitchesToTheVRSceneWithTheChosenHandAndTurning()
    {
        SaveLevel("vr", LevelObj("PlayerStartPosition", Vector3.zero));
        Play("vr");
        LevelHandler.NextLevel = "vr";
        Lua("obj.setVRLeftHanded(true) obj.smoothTurnVR() obj.forceVR(true) obj.firstPerson()", "switcher", frames: 4);
        Assert.Equal("VRScene", SceneManager.GetActiveScene().name);
        Assert.True(LevelHandler.WasVR);
        var rig = Object.FindObjectOfType<OVRPlayerController>();
        // Left-handed sets flipHands, and smooth turning enables rotation with snap rotation off.
        Assert.Equal((true, true, false), (rig.flipHands, rig.EnableRotation, rig.SnapRotation));
        // With flipped hands, the main hand 'm' is the left hand and 's' the right. In VR,
        // thirdPersonMouse leaves the player type at 0 rather than 2.
        var lua = Lua("main = obj.getHandPos('m') other = obj.getHandPos('s') b = obj.buttonVR('one') p = obj.isVR() obj.thirdPersonMouse()");
        Assert.Equal(GameObject.FindWithTag("VR_Hand_Left").transform.position, ToVector(lua.CheckVariable("main")));
        Assert.Equal(GameObject.FindWithTag("VR_Hand_Right").transform.position, ToVector(lua.CheckVariable("other")));
        Assert.Equal("false,true", lua.CheckVariable("tostring(b) .. ',' .. tostring(p)"));
        Assert.Equal(0, LevelHandler.PlayerType);
    }

    [Fact]
    public void InVRAScriptParentsOrGrabsWithAHandAndLetsGo()
    {
        SaveLevel("vr", LevelObj("PlayerStartPosition", Vector3.zero));
        Play("vr", 2, vr: true);
        Transform left = GameObject.FindWithTag("VR_Hand_Left").transform, right = GameObject.FindWithTag("VR_Hand_Right").transform;
        // The right hand becomes the parent, and the position argument becomes the local offset
        // 0,0,0.1.
        var held = Lua("obj.parentToHand('r', '0,0,0.1', '0,90,0')", "held");
        Assert.Same(right, held.transform.parent);
        Assert.Equal(new Vector3(0, 0, 0.1f), held.transform.localPosition);
        // setGrabbed before setGrabbable has no effect, so a reads false. The later grab with 's'
        // parents the ball to the left hand.
        var ball = Lua("obj.setGrabbed('l', true) a = obj.isGrabbed() obj.setGrabbable(true) obj.setGrabbed('s', true)", "ball", frames: 2);
        Assert.Same(left, ball.transform.parent);
        Assert.Equal("false,true,1", ball.CheckVariable("tostring(a) .. ',' .. tostring(obj.isGrabbed()) .. ',' .. obj.grabHand()"));
        // Letting go clears the parent and resets grabHand from 1 to 0.
        Rerun(ball, "obj.setGrabbed('s', false)");
        Assert.Null(ball.transform.parent);
        Assert.Equal("false,0", ball.CheckVariable("tostring(obj.isGrabbed()) .. ',' .. obj.grabHand()"));
    }

    /// <summary>
    /// Turns the comma-separated "x,y,z" text from getHandPos into a Vector3, so it can be compared
    /// with the hand transforms.
    /// </summary>
    static Vector3 ToVector(string csv)
    {
        string[] v = csv.Split(',');
        return new Vector3(float.Parse(v[0]), float.Parse(v[1]), float.Parse(v[2]));
    }
}
