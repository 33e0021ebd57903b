using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Job 9 (VR helpers with the OVR stand-in) and the VR hands' clicks of job 7, in the VR scene as the start sets it up.
public class GameVRTests : GameSceneTest
{
    /// <summary>
    /// The right grip picks up the ball it touches and lets go on release. Each index trigger
    /// clicks the sign with its own hand number. A disabled player halts the rig's movement.
    /// </summary>
    [Fact]
    public void VRHandsGrabAndClickScriptedObjectsAndTheRigHaltsWhileThePlayerIsDisabled()
    {
        // The rig stands at (0,1,0): the hands at (+-0.2, 0.7, 0.3), facing +z. The ball touches the right hand;
        // the sign is 0.3 in front of both.
        SaveLevel("vr", Obj("PlayerStartPosition", Vector3.zero), Obj("Ball", new Vector3(0.35f, 0.7f, 0.3f), script: "x = 1", scale: 0.2f),
            Obj("Sign", new Vector3(-0.2f, 0.7f, 1.1f), script: "clicks = clicks or '' function onClick(c) clicks = clicks .. c end"));
        // Two frames let the rig and the level's scripts start before any input is set.
        Play("vr", vr: true, frames: 2);
        RunLUA ball = GameObject.Find("Objects/Ball").GetComponent<RunLUA>(), sign = GameObject.Find("Objects/Sign").GetComponent<RunLUA>();
        var grip = new List<int>();
        foreach (float squeeze in new[] { 1f, 0f })
        {
            // The secondary grip is the hand the ball touches: m_VRHand reads 2 while it is
            // squeezed and 0 once it is released.
            OVRInput.Set(OVRInput.Axis1D.SecondaryHandTrigger, squeeze);
            EngineLoop.RunFrames(1);
            grip.Add(ball.m_VRHand);
        }
        Assert.Equal(new[] { 2, 0 }, grip);
        // Primary is pressed before secondary, and onClick appends its argument, so "12" pins both
        // which hand clicked and the order.
        foreach (var trigger in new[] { OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Axis1D.SecondaryIndexTrigger })
        {
            OVRInput.Set(trigger, 1f);
            // Each trigger is held for two frames and then released before the next one is
            // pressed.
            EngineLoop.RunFrames(2);
            OVRInput.Set(trigger, 0f);
        }
        Assert.Equal("12", sign.CheckVariable("clicks"));
        var rig = Object.FindObjectOfType<OVRPlayerController>();
        // The halt follows EnablePlayer within one frame, in both directions.
        LevelHandler.EnablePlayer = false;
        EngineLoop.RunFrames(1);
        Assert.True(rig.HaltUpdateMovement);
        LevelHandler.EnablePlayer = true;
        EngineLoop.RunFrames(1);
        Assert.False(rig.HaltUpdateMovement);
    }

    /// <summary>
    /// Destroying a held object must not leave the hand stuck on it. After a release, the same hand
    /// grabs the next object it touches.
    /// </summary>
    [Fact]
    public void AHeldObjectDestroyedBeforeTheReleaseLeavesTheHandFreeToGrab()
    {
        SaveLevel("vr", Obj("PlayerStartPosition", Vector3.zero), Obj("Ball", new Vector3(0.35f, 0.7f, 0.3f), script: "x = 1", scale: 0.2f),
            Obj("Cup", new Vector3(5, 0.7f, 0.3f), script: "x = 1", scale: 0.2f));
        Play("vr", vr: true, frames: 2);
        RunLUA cup = GameObject.Find("Objects/Cup").GetComponent<RunLUA>();
        OVRInput.Set(OVRInput.Axis1D.SecondaryHandTrigger, 1f);
        EngineLoop.RunFrames(1);
        // The ball is destroyed while the grip is still held. Object.Destroy only takes effect at
        // the end of the frame, so a frame runs before the release.
        Object.Destroy(GameObject.Find("Objects/Ball"));
        EngineLoop.RunFrames(1);
        OVRInput.Set(OVRInput.Axis1D.SecondaryHandTrigger, 0f);
        EngineLoop.RunFrames(1);
        // The cup goes where the ball was, so it touches the same hand.
        cup.transform.position = new Vector3(0.35f, 0.7f, 0.3f);
        EngineLoop.RunFrames(1);
        OVRInput.Set(OVRInput.Axis1D.SecondaryHandTrigger, 1f);
        EngineLoop.RunFrames(1);
        // 2 is the same hand number the ball read while held.
        Assert.Equal(2, cup.m_VRHand);
    }

    [Fact]
    public void VRLevelScriptsHideTheRigsBodyAndHandsAndTeleportItWithTheChosenButton()
    {
        SaveLevel("vr", Obj("PlayerStartPosition", Vector3.zero, script: "obj.setBodyVisible(false) obj.setHandsVisible(false) obj.setVRTeleport(true) obj.setVRTeleButton('One')"),
            Obj("Floor", new Vector3(0, -10, 0), scale: 20));
        Play("vr", vr: true, frames: 2);
        var rig = Object.FindObjectOfType<OVRPlayerController>();
        // Passing true includes inactive children, so no renderer on the rig, body or either hand
        // can stay on.
        Assert.Equal(new[] { false, false, false }, rig.GetComponentsInChildren<MeshRenderer>(true).Select(r => r.enabled));
        // The right hand, at (0.2, 0.7, 0.3), points 45 degrees down: at the floor one unit ahead of the rig.
        Rig("RightHandAnchor").transform.localRotation = Quaternion.Euler(45, 0, 0);
        // The teleport happens on release: a frame runs with the button down, then one with it up.
        OVRInput.Set(OVRInput.Button.One, true);
        EngineLoop.RunFrames(1);
        OVRInput.Set(OVRInput.Button.One, false);
        EngineLoop.RunFrames(1);
        Close(new Vector3(0.2f, 1, 1), rig.transform.position);
    }

    /// <summary>
    /// Each switch acts once when it starts. Flipping WasVR afterwards changes nothing.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void VRSwitchesSetTheirObjectsOnceAtStart(bool vr)
    {
        LevelHandler.WasVR = vr;
        var holder = new GameObject("Switches");
        // The holder stays inactive until every component has its list, so none of them start with
        // empty fields.
        holder.SetActive(false);
        string[] kinds = { "DisableIfVR", "EnableIfVR", "DisableIfNotVR", "EnableIfNotVR" };
        GameObject[] targets = kinds.Select(k => new GameObject(k + "Target")).ToArray();
        for (int i = 0; i < 4; i++)
        {
            // Enable targets start inactive and Disable targets start active, so each switch has
            // something to change.
            targets[i].SetActive(!kinds[i].StartsWith("Enable"));
            // The type is looked up by name in the Game assembly. Enable kinds fill m_Enables and
            // the others fill m_Disables.
            SetField(holder.AddComponent(System.Type.GetType(kinds[i] + ", Game")), kinds[i].StartsWith("Enable") ? "m_Enables" : "m_Disables", new List<GameObject> { targets[i] });
        }
        holder.SetActive(true);
        EngineLoop.RunFrames(1);
        // This flip must not be acted on.
        LevelHandler.WasVR = !vr;
        EngineLoop.RunFrames(1);
        // With vr true: DisableIfVR off, EnableIfVR on, DisableIfNotVR left on, EnableIfNotVR left
        // off.
        Assert.Equal(new[] { !vr, vr, vr, !vr }, targets.Select(t => t.activeSelf));
    }

    [Fact]
    public void VRBodyHideFollowsTheBodyAndHandsFlags()
    {
        var go = new GameObject("VRBody");
        // Inactive until the three renderers are assigned.
        go.SetActive(false);
        MeshRenderer[] parts = { new GameObject("Body").AddComponent<MeshRenderer>(), new GameObject("L").AddComponent<MeshRenderer>(), new GameObject("R").AddComponent<MeshRenderer>() };
        SetField(go.AddComponent<VRBodyHide>(), "Body", parts[0]);
        SetField(go.GetComponent<VRBodyHide>(), "LeftHand", parts[1]);
        SetField(go.GetComponent<VRBodyHide>(), "RightHand", parts[2]);
        go.SetActive(true);
        var seen = new List<string>();
        // The flags are read every frame: showVRBody drives parts[0], and showVRHands drives both
        // hands together.
        foreach (var (body, hands) in new[] { (false, true), (true, false), (true, true) })
        {
            LevelHandler.showVRBody = body;
            LevelHandler.showVRHands = hands;
            EngineLoop.RunFrames(1);
            seen.Add(string.Join(",", parts.Select(p => p.enabled)));
        }
        // For example, body off and hands on gives "False,True,True".
        Assert.Equal(new[] { "False,True,True", "True,False,False", "True,True,True" }, seen);
    }

    /// <summary>
    /// The rows fix which input counts. Any name with "trigger" in it, in any case, maps to the
    /// index trigger of m_Hand. flipVRHands turns MainTrigger off for hand 1. "One" counts only for
    /// hand 1. "TouchL" counts for hand 0.
    /// </summary>
    [Theory]
    [InlineData("Triggers", 1, false, true)]
    [InlineData("MainTrigger", 1, false, true)]
    [InlineData("MainTrigger", 1, true, false)]
    [InlineData("secondarytrigger", 0, false, true)]
    [InlineData("One", 1, false, true)]
    [InlineData("One", 0, false, false)]
    [InlineData("TouchL", 0, false, true)]
    public void VRTeleportShowsTheHitWhileTheChosenInputIsOnAndMovesThePlayerThereAfter(string button, int hand, bool flip, bool moves)
    {
        LevelHandler.PlayerVRTeleport = true;
        LevelHandler.vrTeleButton = button;
        LevelHandler.flipVRHands = flip;
        // The floor box is centred on the origin with height 1, so its top is at y = 0.5.
        new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
        var player = new GameObject("Player");
        var pointer = new GameObject("Hand");
        // Inactive until the fields below are set.
        pointer.SetActive(false);
        // At height 1.5 and tilted 45 degrees down, the ray drops 1 over 1 unit forward and hits
        // the floor top at (0, 0.5, 1).
        pointer.transform.SetPositionAndRotation(new Vector3(0, 1.5f, 0), Quaternion.Euler(45, 0, 0));
        GameObject line = new GameObject("Line"), spot = new GameObject("Spot");
        line.transform.SetParent(pointer.transform);
        spot.transform.SetParent(pointer.transform);
        VRTeleport tp = pointer.AddComponent<VRTeleport>();
        SetField(tp, "m_MoveObject", player);
        // The player lands at the hit point plus this offset: (0, 0.5, 1) + (0, 1, 0) = (0, 1.5,
        // 1).
        SetField(tp, "m_MoveOffset", Vector3.up);
        // A mask of -1 includes every layer.
        SetField(tp, "m_RayHitMask", (LayerMask)(-1));
        SetField(tp, "m_TeleportPointer", line);
        SetField(tp, "m_TeleportBase", spot);
        SetField(tp, "m_Hand", hand);
        pointer.SetActive(true);
        Press(button, hand, true);
        EngineLoop.RunFrames(1);
        // While the input is on, the spot is unparented from the pointer so it stays at the world
        // hit point.
        Assert.Equal((moves, moves, null), (spot.activeSelf, line.activeSelf, spot.transform.parent));
        if (moves) Close(new Vector3(0, 0.5f, 1), spot.transform.position);
        Press(button, hand, false);
        EngineLoop.RunFrames(1);
        // If the input does not count, the player never leaves the origin.
        Close(moves ? new Vector3(0, 1.5f, 1) : Vector3.zero, player.transform.position);
        Assert.Equal((false, false), (spot.activeSelf, line.activeSelf));
    }

    /// <summary>
    /// Sets the input that the given button name and hand stand for in these rows.
    /// </summary>
    static void Press(string button, int hand, bool on)
    {
        // Lower-casing lets "secondarytrigger" match as well as "MainTrigger". Hand 0 is the
        // primary trigger and hand 1 the secondary.
        if (button.ToLower().Contains("trigger"))
            OVRInput.Set(hand == 0 ? OVRInput.Axis1D.PrimaryIndexTrigger : OVRInput.Axis1D.SecondaryIndexTrigger, on ? 1f : 0f);
        else if (button == "One") OVRInput.Set(OVRInput.Button.One, on);
        else OVRInput.Set(OVRInput.Touch.PrimaryThumbRest, on);
    }
}
