/*
 * Drives the editor's runtime move, rotate and scale gizmos with simulated mouse drags, projected
 * through the main camera, and checks where the placed box ends up. Each test opens the editor
 * with one box through OpenWithBox, which also finds the gizmo controller. The controller or a
 * Sample component then chooses which single gizmo from GizmosManager is shown. Drag presses on
 * one frame, moves on the next and releases on a third, so a test can stop before the release and
 * look at the state mid-drag. Dispose puts the shared snap settings back so one test's snapping
 * does not carry into the next.
 */
using System.Collections.Generic;
using LE_LevelEditor.Core;
using UnityEngine;
using UnityEngine.UI;
using Wing.Gizmos;
using Wing.Utils;
using Xunit;

// Job 14: the runtime move/rotate/scale gizmos dragged with the mouse through the editor camera, and Sample's snapping.
public class EditorBGizmoTests : EditorTest
{
    /// <summary>
    /// The box placed by the current test, replaced on every OpenWithBox call.
    /// </summary>
    LE_Object box;
    RuntimeGizmoController controller;

    void OpenWithBox(Vector3 position, Quaternion rotation = default)
    {
        OpenEditor();
        box = Place("Box", position);
        box.transform.rotation = rotation == default ? Quaternion.identity : rotation;
        // The controller is found by tag rather than by type, so the scene object carrying it must
        // keep the RuntimeGizmos tag.
        controller = GameObject.FindWithTag("RuntimeGizmos").GetComponent<RuntimeGizmoController>();
    }

    // A left-button drag from one world point to another, the mouse following the editor camera's view of them.
    static void Drag(Vector3 from, Vector3 to, bool release = true)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(from);
        // Press, move and release each get a frame of their own, so the gizmo sees the button go
        // down before the cursor moves and sees it come up only after the move.
        Input.SetMouseButton(0, true);
        EngineLoop.RunFrames(1);
        Input.mousePosition = Camera.main.WorldToScreenPoint(to);
        EngineLoop.RunFrames(1);
        if (!release) return;
        Input.SetMouseButton(0, false);
        EngineLoop.RunFrames(1);
    }

    // A point of a gizmo's handle, given in the gizmo's own (scaled, turned) space.
    static Vector3 On(Component gizmo, Vector3 local) => gizmo.transform.TransformPoint(local);

    /// <summary>
    /// Turns every snap type off and sets its precision to 1 for move, 0.2 for scale and 5 for
    /// rotate. The Sample test expects exactly "1" and "5" in its precision field, so a change left
    /// over from another test would break it.
    /// </summary>
    public override void Dispose()
    {
        SnapFactory snaps = NormalSingleton<SnapFactory>.Instance;
        foreach (var (type, precision) in new[] { (ESnapType.Move, 1f), (ESnapType.Scale, 0.2f), (ESnapType.Rotate, 5f) })
        {
            snaps.Get(type).Enable = false;
            snaps.Get(type).Precision = precision;
        }
        base.Dispose();
    }

    [Fact]
    public void MoveRotateAndScaleGizmosDragTheTargetAndHideWithoutIt()
    {
        OpenWithBox(new Vector3(2, 0, 3));
        controller.moveObj(box.gameObject);
        GizmosMove move = GizmosManager.Instance.GetSingleMove();
        EngineLoop.RunFrames(1);
        Assert.Equal(box.transform.position, move.transform.position);
        // Grabs the move gizmo's X arrow 0.8 along its local x and drags it 1.5 world units along
        // x. The box goes from x 2 to 3.5, and the gizmo must follow it.
        Drag(On(move, new Vector3(0.8f, 0, 0)), On(move, new Vector3(0.8f, 0, 0)) + new Vector3(1.5f, 0, 0));
        Near(new Vector3(3.5f, 0, 3), box.transform.position);
        Near(box.transform.position, move.transform.position);

        // Switching to rotate must hide the move gizmo.
        controller.rotObj();
        GizmosRotate rotate = GizmosManager.Instance.GetSingleRotate();
        EngineLoop.RunFrames(1);
        Assert.False(move.gameObject.activeSelf);
        // A point one unit from the centre at 225 degrees round y, both components being -1/√2.
        // Dragging it 58 degrees round y should turn the box by the same 58.
        Vector3 ring = new Vector3(-0.7071068f, 0, -0.7071068f);
        Drag(On(rotate, ring), On(rotate, Quaternion.Euler(0, 58, 0) * ring));
        Assert.Equal(58f, box.transform.eulerAngles.y, 2);

        controller.scaleObj();
        GizmosScale scale = GizmosManager.Instance.GetSingleScale();
        EngineLoop.RunFrames(1);
        Assert.Equal((false, true), (rotate.gameObject.activeSelf, scale.gameObject.activeSelf));
        Vector3 cube = On(scale, new Vector3(1, 0, 0));
        // Drags half a unit along the box's right axis while keeping the button held. Mid-drag the
        // X cube sits at 1.5 on its z. After the release the box's x scale is 1.5 and the cube
        // returns to 1.
        Drag(cube, cube + box.transform.right * 0.5f, release: false);
        Assert.Equal(1.5f, scale.transform.Find("X/Cube").localPosition.z, 3);
        Input.SetMouseButton(0, false);
        EngineLoop.RunFrames(1);
        Near(new Vector3(1.5f, 1, 1), box.transform.localScale);
        Assert.Equal(1f, scale.transform.Find("X/Cube").localPosition.z, 3);

        // With no target the scale gizmo hides, and moveObj with no argument must not bring the
        // move gizmo back.
        controller.clearTarget();
        EngineLoop.RunFrames(1);
        Assert.False(scale.gameObject.activeSelf);
        controller.moveObj();
        Assert.False(move.gameObject.activeSelf);
    }

    [Fact]
    public void SampleSnapToggleAndPrecisionFieldSnapTheDragsNearAStep()
    {
        OpenWithBox(new Vector3(2, 0, 3));
        // The Sample is built inactive and wired before it is activated, so its start-up code
        // already sees the dropdown, toggle, input field and panel.
        var go = new GameObject("Sample");
        go.SetActive(false);
        Sample sample = go.AddComponent<Sample>();
        sample.Target = box.gameObject;
        sample.GizmosTypes = new GameObject("Type").AddComponent<Dropdown>();
        sample.GizmosTypes.AddOptions(new List<string> { "Move", "Scale", "Rotate" });
        sample.SpanToggle = new GameObject("Snap").AddComponent<Toggle>();
        sample.Precision = new GameObject("Precision").AddComponent<InputField>();
        sample.SnapPanel = new GameObject("SnapPanel");
        go.SetActive(true);
        EngineLoop.RunFrames(1);
        GizmosMove move = GizmosManager.Instance.GetSingleMove();
        // At start the field shows the move precision 1, the snap panel is hidden and the move
        // gizmo is shown.
        Assert.Equal(("1", false, true), (sample.Precision.text, sample.SnapPanel.activeSelf, move.gameObject.activeSelf));
        sample.SpanToggle.isOn = true;
        // Snap on with precision 0.5: a 0.98 drag takes x from 2 to 2.98, which lies close to the
        // step at 3, so the box lands on exactly 3.
        sample.Precision.text = "0.5";
        Assert.True(sample.SnapPanel.activeSelf);
        Vector3 handle = On(move, new Vector3(0.8f, 0, 0));
        Drag(handle, handle + new Vector3(0.98f, 0, 0));
        Near(new Vector3(3, 0, 3), box.transform.position);
        // The handle is read again because the gizmo moved with the box.
        handle = On(move, new Vector3(0.8f, 0, 0));
        Drag(handle, handle + new Vector3(0.7f, 0, 0));
        // The 0.7 drag gives 3.7, which sits 0.2 from the nearest step, and it stays unsnapped.
        Near(new Vector3(3.7f, 0, 3), box.transform.position);

        // Option 2 is Rotate. The field switches to the rotate precision 5, and the rotate gizmo
        // replaces the move gizmo.
        sample.GizmosTypes.value = 2;
        GizmosRotate rotate = GizmosManager.Instance.GetSingleRotate();
        EngineLoop.RunFrames(1);
        Assert.Equal(("5", false, true), (sample.Precision.text, move.gameObject.activeSelf, rotate.gameObject.activeSelf));
        Vector3 ring = new Vector3(-0.7071068f, 0, -0.7071068f);
        Drag(On(rotate, ring), On(rotate, Quaternion.Euler(0, 58, 0) * ring));
        // The same 58-degree drag as in the first test now lands on 60, the nearest multiple of 5.
        Assert.Equal(60f, box.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void PlaneHandleMovesInTheTurnedTargetsPlaneUntilReleasedAndCentreScalesUniformly()
    {
        // The box is turned 90 degrees about y, so the gizmo's local axes differ from the world
        // axes.
        OpenWithBox(new Vector3(0, 0, 4), Quaternion.Euler(0, 90, 0));
        controller.moveObj(box.gameObject);
        GizmosMove move = GizmosManager.Instance.GetSingleMove();
        EngineLoop.RunFrames(1);
        // A point inside the LockY square, a quarter unit in along both of its local axes.
        // Dragging it by (1,0,1) moves the box within its horizontal plane from (0,0,4) to
        // (1,0,5).
        Vector3 square = move.transform.Find("LockY").TransformPoint(new Vector3(0.25f, 0.25f, 0));
        Drag(square, square + new Vector3(1, 0, 1));
        Near(new Vector3(1, 0, 5), box.transform.position);
        // Moving the mouse further after the release must leave the box where it is.
        Input.mousePosition = Camera.main.WorldToScreenPoint(square + new Vector3(3, 0, 3));
        EngineLoop.RunFrames(1);
        Near(new Vector3(1, 0, 5), box.transform.position);

        controller.scaleObj();
        GizmosScale scale = GizmosManager.Instance.GetSingleScale();
        EngineLoop.RunFrames(1);
        // Press on the gizmo centre and move 30 pixels right and 40 up. The centre handle must
        // scale all three axes by one factor above 1.1, and the Y cube's offset must equal that
        // factor.
        Input.mousePosition = Camera.main.WorldToScreenPoint(scale.transform.position);
        Input.SetMouseButton(0, true);
        EngineLoop.RunFrames(1);
        Input.mousePosition += new Vector3(30, 40, 0);
        EngineLoop.RunFrames(1);
        Vector3 size = box.transform.localScale;
        Assert.True(size.x > 1.1f && size.x == size.y && size.y == size.z, size.ToString());
        Assert.Equal(size.x, scale.transform.Find("Y/Cube").localPosition.z, 3);
        // Two frames after the target is destroyed, the scale gizmo must be hidden.
        Object.Destroy(box.gameObject);
        EngineLoop.RunFrames(2);
        Assert.False(scale.gameObject.activeSelf);
    }
}
