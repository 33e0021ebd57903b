using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class Lua2PlayerTests : Lua2bTest
{
    void PlayWith(string script, int frames = 3)
    {
        SaveLevel("game", LevelObj("PlayerStartPosition", new Vector3(5, 0, 2)), LevelObj("Ctl", Vector3.zero, lua: new { Script = script, RunScript = true }));
        Play("game", frames);
    }

    static void Run(string script)
    {
        RunLUA ctl = GameObject.Find("Objects/Ctl").GetComponent<RunLUA>();
        ctl.script = script;
        ctl.RunScript = true;
        EngineLoop.RunFrames(2);
    }

    static bool Active(string name) => GameObject.Find(name) != null;

    [Fact]
    public void ScriptSetsThePlayerUpAndGetsNoHeadsetAnswers()
    {
        PlayWith(@"
            obj.setPlayerEnabled(false) obj.setPlayerHidden(true) obj.setPlayerFly(false)
            obj.setPlayerColor('1,0,0') obj.switchLookButton(true) obj.enableShadows(false)
            obj.setVRTeleport(true) obj.setVRTeleButton('MainTrigger') obj.setVRTeleButton('nope')
            obj.setHandsVisible(false) obj.setBodyVisible(false) obj.enableDefaultVRGrab(false)
            vr = tostring(obj.isVR()) .. tostring(obj.buttonVR('one')) .. obj.triggerVR('r', 'trig') .. obj.thumbstickVR('m') .. obj.getHandPos('m')
            color = obj.getPlayerColor()", 3);
        MeshRenderer body = GameObject.Find("Player/Body").GetComponent<MeshRenderer>();
        Assert.Equal((Color.red, false), (body.material.color, body.enabled));
        Run("obj.thirdPersonMouse()");
        Assert.True(Active("MousePlayer"));
        Assert.False(Active("Player"));
        Vector3 mouse = GameObject.Find("MousePlayer").transform.position;
        Assert.Equal((5f, 2f), (mouse.x, mouse.z));
        Assert.Equal((false, true, false, true), (LevelHandler.EnablePlayer, LevelHandler.HidePlayer, LevelHandler.FlyPlayer, LevelHandler.LookButtonSwitch));
        Assert.Equal("1,0,0,1", GameObject.Find("Objects/Ctl").GetComponent<RunLUA>().CheckVariable("color"));
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        Assert.Equal((true, "MainTrigger"), (LevelHandler.PlayerVRTeleport, LevelHandler.vrTeleButton));
        Assert.Equal((false, false, false), (LevelHandler.showVRHands, LevelHandler.showVRBody, LevelHandler.defaultVRGrab));
        Assert.Equal("falsefalse0", GameObject.Find("Objects/Ctl").GetComponent<RunLUA>().CheckVariable("vr"));
    }

    [Theory]
    [InlineData("thirdPerson", "Player", false)]
    [InlineData("firstPersonFly", "FPSPlayer", true)]
    [InlineData("thirdPersonMouse", "MousePlayer", false)]
    [InlineData("firstPerson", "FPSPlayer", false)]
    public void EachPlayerTypeLeavesOnlyItsRigActive(string call, string rig, bool fly)
    {
        PlayWith(call == "firstPersonFly" ? "obj.thirdPersonMouse()" : "obj.firstPersonFly()");
        Run("obj." + call + "()");
        foreach (string name in new[] { "Player", "FPSPlayer", "MousePlayer" })
            Assert.Equal(name == rig, Active(name));
        FreeCam cam = GameObject.Find(rig).GetComponent<FreeCam>();
        if (cam != null)
            Assert.Equal(fly, (bool)typeof(FreeCam).GetField("freeFly", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cam));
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
        Assert.Equal((true, true, false), (rig.flipHands, rig.EnableRotation, rig.SnapRotation));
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
        LevelHandler.DidLoadCMDs = LevelHandler.WasVR = true;
        Host.Scenes.Register();
        LevelHandler.NextLevel = "vr";
        SceneManager.LoadScene("VRScene");
        EngineLoop.RunFrames(2);
        Transform left = GameObject.FindWithTag("VR_Hand_Left").transform, right = GameObject.FindWithTag("VR_Hand_Right").transform;
        var held = Lua("obj.parentToHand('r', '0,0,0.1', '0,90,0')", "held");
        Assert.Same(right, held.transform.parent);
        Assert.Equal(new Vector3(0, 0, 0.1f), held.transform.localPosition);
        var ball = Lua("obj.setGrabbed('l', true) a = obj.isGrabbed() obj.setGrabbable(true) obj.setGrabbed('s', true)", "ball", frames: 2);
        Assert.Same(left, ball.transform.parent);
        Assert.Equal("false,true,1", ball.CheckVariable("tostring(a) .. ',' .. tostring(obj.isGrabbed()) .. ',' .. obj.grabHand()"));
        ball.script = "obj.setGrabbed('s', false)";
        ball.RunScript = true;
        EngineLoop.RunFrames(1);
        Assert.Null(ball.transform.parent);
        Assert.Equal("false,0", ball.CheckVariable("tostring(obj.isGrabbed()) .. ',' .. obj.grabHand()"));
    }

    static Vector3 ToVector(string csv)
    {
        string[] v = csv.Split(',');
        return new Vector3(float.Parse(v[0]), float.Parse(v[1]), float.Parse(v[2]));
    }
}
