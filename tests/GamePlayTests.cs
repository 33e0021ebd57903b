/*
 * Saves small levels, plays them in the game scene and checks how the game handles the start
 * marker, the rigs, scripts, merged levels, the return to the editor, the debug window and script
 * click handlers. Each test builds its level with GameSceneTest's SaveLevel and Obj, runs a few
 * frames with Play and reads the outcome from Log, Rig and the objects under Objects. StartRot
 * tilts the marker, so the expected rig position StartPos + StartRot * up checks that the lift
 * above the marker follows the marker's rotation.
 */
using System.Linq;
using LapinerTools.uMyGUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 2 to 7 in the game scene as the start sets it up.
public class GamePlayTests : GameSceneTest
{
    static readonly Vector3 StartPos = new Vector3(5, 0, 2);
    static readonly Quaternion StartRot = Quaternion.Euler(30, 90, 0);

    [Fact]
    public void PlayingCopiesTheMarkerScriptToThePlayerAndPlacesItsRigAboveTheMarker()
    {
        const string script = "obj.setDebugMode(true) obj.debugLog('player script') obj.thirdPersonMouse()";
        SaveLevel("demo", Obj("PlayerStartPosition", StartPos, StartRot, script), Obj("Box", new Vector3(0, 0, 8)));
        Play("demo", frames: 2);
        // The marker's script must be copied to every RunLUA with a Rigidbody and run with the
        // [Player] prefix. Its thirdPersonMouse call leaves only MousePlayer active.
        Assert.All(Object.FindObjectsOfType<RunLUA>(true).Where(l => l.GetComponent<Rigidbody>() != null), l => Assert.Equal(script, l.script));
        Assert.Contains("[Player] player script", Log);
        GameObject mouse = Rig("MousePlayer");
        Assert.Equal((true, false, false), (mouse.activeSelf, Rig("Player").activeSelf, Rig("FPSPlayer").activeSelf));
        Placed(StartPos + StartRot * Vector3.up, mouse.transform.position);
        Close(StartRot, mouse.transform.rotation);
        // The marker itself is removed, while the other saved objects stay.
        Assert.Null(GameObject.Find("Objects/PlayerStartPosition"));
        Assert.NotNull(GameObject.Find("Objects/Box"));
    }

    [Fact]
    public void ARigPlacedWithItsFeetInTheGroundIsLiftedOutNotPushedAside()
    {
        SaveLevel("demo", Obj("PlayerStartPosition", StartPos), Obj("Ground", new Vector3(0, -7.5f, 0), scale: 20));
        Play("demo", frames: 8);
        // After 8 frames the rig sits straight above the marker, x and z unchanged at 5 and 2, at
        // y 2.5.
        Placed(new Vector3(StartPos.x, 2.5f, StartPos.z), Rig("Player").transform.position);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PlayingWithoutALevelOrAMarkerLogsTheErrorAndLeavesThePlayerAtTheOrigin(bool saved)
    {
        if (saved) SaveLevel("demo", Obj("Box", new Vector3(0, 0, 8)));
        Play("demo");
        // With no save, both errors are logged; with a save that has no marker, only the marker
        // error. In both cases the Player rig is active at the origin.
        Assert.Equal(!saved, Log.Contains("Error: RealGame: No saved level found!"));
        Assert.Contains("Error: RealGame: could not find a PlayerStartPosition GameObject!", Log);
        Assert.True(Rig("Player").activeSelf);
        Close(Vector3.zero, Rig("Player").transform.position);
    }

    [Fact]
    public void EachPlayerTypeTakesTheLastRigsPoseAndTheFPSRigFliesOrWalks()
    {
        SaveLevel("demo", Obj("PlayerStartPosition", Vector3.zero));
        Play("demo", frames: 2);
        // Indexed by player type: 0 is Player, 1 and 3 are FPSPlayer, and 2 is MousePlayer. The
        // loop order 1, 3, 2, 0 includes a switch from 1 to 3 that keeps the same FPS rig.
        string[] rigs = { "Player", "FPSPlayer", "MousePlayer", "FPSPlayer" };
        GameObject last = Rig("Player");
        foreach (int type in new[] { 1, 3, 2, 0 })
        {
            // The current rig is posed at (type,5,2), facing 40·type+10 degrees (130 for type 3),
            // and the next rig must start at that position.
            last.transform.SetPositionAndRotation(new Vector3(type, 5, 2), Quaternion.Euler(0, 40 * type + 10, 0));
            LevelHandler.PlayerType = type;
            EngineLoop.RunFrames(1);
            GameObject rig = Rig(rigs[type]);
            Assert.All(rigs, r => Assert.Equal(r == rigs[type], Rig(r).activeSelf));
            Close(last.transform.position, rig.transform.position);
            EngineLoop.RunFrames(2);
            // FreeCam carries on from the rotation its rig took; the FPS rig flies (1) or falls (3).
            if (rig != last) Close(last.transform.rotation, rig.transform.rotation);
            // Type 1 flies with zero vertical velocity, and type 3 is expected to have gravity's y
            // after the two frames.
            if (rig.name == "FPSPlayer") Assert.Equal(type == 1 ? 0 : Physics.gravity.y, rig.GetComponent<Rigidbody>().velocity.y);
            last = rig;
        }
    }

    [Fact]
    public void ScriptStacksAnotherLevelIntoTheRunningGameWithoutMovingThePlayer()
    {
        SaveLevel("extra", Obj("Lamp", new Vector3(3, 0, 3), script: "obj.setDebugMode(true) obj.debugLog('lamp lit')"), Obj("PlayerStartPosition", new Vector3(9, 0, 9)));
        // demo's box merges extra, which adds the lamp and extra's marker without moving the
        // player from above demo's marker. It then merges missing, which logs the no-saved-level
        // error. NextLevel stays demo.
        SaveLevel("demo", Obj("PlayerStartPosition", Vector3.zero), Obj("Box", new Vector3(0, 0, 8), script: "obj.mergeLevel('extra') obj.mergeLevel('missing')"));
        Play("demo", frames: 4);
        Assert.NotNull(GameObject.Find("Objects/Box"));
        Assert.Contains("[Lamp] lamp lit", Log);
        Assert.Equal((new Vector3(3, 0, 3), "demo"), (GameObject.Find("Objects/Lamp").transform.position, LevelHandler.NextLevel));
        Assert.NotNull(GameObject.Find("Objects/PlayerStartPosition"));
        Placed(Vector3.up, Rig("Player").transform.position);
        Assert.Contains("Error: RealGame: No saved level found!", Log);
    }

    [Theory]
    [InlineData("escape", true)]
    [InlineData("escape", false)]
    [InlineData("button", true)]
    [InlineData("button", false)]
    [InlineData("script", true)]
    public void ReturningToTheEditorShowsLoadingThenOpensThePlayedLevelInTheEditor(string how, bool on)
    {
        SaveLevel("demo", Obj("PlayerStartPosition", Vector3.zero), Obj("Box", new Vector3(0, 0, 8), script: how == "script" ? "obj.GoToEditor()" : "x = 1"));
        // EditorShortcut is off only for escape with on false, and ShowBackBtn is on only for
        // button with on true.
        LevelHandler.EditorShortcut = how != "escape" || on;
        LevelHandler.ShowBackBtn = how == "button" && on;
        Play("demo", frames: 2);
        if (how == "escape") Press(KeyCode.Escape);
        if (how == "button") GUI.SetClicked("Open Editor");
        EngineLoop.RunFrames(40);
        // When the return is allowed, the loading popup shows after 40 frames while RunScene is
        // still active. Thirty frames later MainScene is open with the box still there.
        Assert.Equal(on, Rig("loading").GetComponent<uMyGUI_Popup>().IsShown);
        Assert.Equal("RunScene", Scene);
        EngineLoop.RunFrames(30);
        Assert.Equal(on ? "MainScene" : "RunScene", Scene);
        Assert.NotNull(GameObject.Find("Objects/Box"));
    }

    [Fact]
    public void ShiftRightClickInDebugModeShowsTheScriptedObjectsMemoryUntilClosed()
    {
        SaveLevel("demo", Obj("PlayerStartPosition", Vector3.zero), Obj("Door", new Vector3(3, 1, 6), script: "x = 1", tag: "Finish", uid: 7, edName: "Main Door"));
        LevelHandler.DoDebug = true;
        Play("demo", frames: 2);
        RunLUA door = GameObject.Find("Objects/Door").GetComponent<RunLUA>();
        // The door's stored, collided and trigger lists are filled by hand, so the window can list
        // each one as index:name pairs.
        door.storedObjs.Add(new GameObject("Key"));
        door.collideObjects.Add(new GameObject("Wall"));
        door.triggerObjects.AddRange(new[] { new GameObject("Zone"), new GameObject("Gate") });
        GameObject window = Rig("DebugWindow");
        Input.mousePosition = Camera.main.WorldToScreenPoint(door.transform.position);
        // A right click alone does nothing; only Shift with a right click over the door opens the
        // window.
        Press(KeyCode.Mouse1);
        Assert.False(window.activeSelf);
        Input.SetKey(KeyCode.LeftShift, true);
        Press(KeyCode.Mouse1);
        Assert.True(window.activeSelf);
        string[] texts = { "Data", "StoredObjs", "StoredColliders", "StoredTriggers" };
        Assert.Equal(new[] { "Door (Main Door)\nID: 7 Tag: Finish\nPosition: (3.0, 1.0, 6.0)\nRotation: (0.0, 0.0, 0.0)\nScale: (1.0, 1.0, 1.0)", "0:Key", "0:Wall", "0:Zone, 1:Gate" },
            texts.Select(t => window.transform.Find(t).GetComponent<Text>().text));
        // Close must hide the window and empty all four texts.
        window.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
        Assert.False(window.activeSelf);
        Assert.All(texts, t => Assert.Equal("", window.transform.Find(t).GetComponent<Text>().text));
    }

    [Fact]
    public void MouseButtonsCallTheClickedScriptsOnClickWithTheirCodes()
    {
        SaveLevel("demo", Obj("PlayerStartPosition", Vector3.zero), Obj("Button", new Vector3(3, 1, 6), script: "clicks = clicks or '' function onClick(c) clicks = clicks .. c end"));
        Play("demo", frames: 2);
        RunLUA button = GameObject.Find("Objects/Button").GetComponent<RunLUA>();
        Input.mousePosition = Camera.main.WorldToScreenPoint(button.transform.position);
        // Left, right and middle clicks over the button pass codes 0, 3 and 4. The left click at
        // the screen corner hits nothing.
        foreach (KeyCode k in new[] { KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2 }) Press(k);
        Input.mousePosition = Vector3.zero;
        Press(KeyCode.Mouse0);
        // With the mouse rig, its own camera (the one tagged MainCamera still active) takes over the rays.
        LevelHandler.PlayerType = 2;
        EngineLoop.RunFrames(2);
        Input.mousePosition = Camera.main.WorldToScreenPoint(button.transform.position);
        Press(KeyCode.Mouse1);
        Assert.Equal("MouseCam", Camera.main.name);
        // The last right click, through MouseCam, adds another 3, so the clicks add up to 0343.
        Assert.Equal("0343", button.CheckVariable("clicks"));
    }
}
