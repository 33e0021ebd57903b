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

    static bool Active(string name) => GameObject.Find(name) != null;

    [Fact]
    public void ScriptSetsThePlayerUpAndGetsNoHeadsetAnswers()
    {
        PlayWith(@"
            obj.thirdPersonMouse()
            obj.setPlayerEnabled(false) obj.setPlayerHidden(true) obj.setPlayerFly(false)
            obj.setPlayerColor('1,0,0') obj.switchLookButton(true) obj.enableShadows(false)
            obj.setVRTeleport(true) obj.setVRTeleButton('MainTrigger') obj.setVRTeleButton('nope')
            obj.setHandsVisible(false) obj.setBodyVisible(false) obj.enableDefaultVRGrab(false)
            vr = tostring(obj.isVR()) .. tostring(obj.buttonVR('one')) .. obj.triggerVR('r', 'trig') .. obj.thumbstickVR('m') .. obj.getHandPos('m')
            color = obj.getPlayerColor()");
        Assert.True(Active("MousePlayer"));
        Assert.False(Active("Player"));
        Assert.Equal(new Vector3(5, 1, 2), GameObject.Find("MousePlayer").transform.position);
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
        PlayWith("obj." + call + "()");
        foreach (string name in new[] { "Player", "FPSPlayer", "MousePlayer" })
            Assert.Equal(name == rig, Active(name));
        FreeCam cam = GameObject.Find(rig).GetComponent<FreeCam>();
        if (cam != null)
            Assert.Equal(fly, (bool)typeof(FreeCam).GetField("freeFly", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cam));
    }
}
