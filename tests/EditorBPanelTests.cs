/*
 * Exercises the editor's toolbar, the object hierarchy panel, the tag and scale-mode inputs, Tab
 * focus, the loading overlay, preview lighting and the debug log, all through canvas paths reached
 * with EditorTest's Ui and Click helpers. Rows and Row read the hierarchy panel's Content children
 * back as text, position and colour, leaving out the shared Highlight child. This lets the tests
 * check the layout by local position. Rows sit 16 apart from y -20 and are indented 10 per parent
 * level, and rows hidden by the filter are parked at y 2000. Frames are run before most checks
 * because the panel and inputs are expected to show changes only after a frame.
 */
using System.Collections.Generic;
using System.Linq;
using LE_LevelEditor.Core;
using LE_LevelEditor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 9, 10, 11 and 15: the toolbar switches, the object hierarchy panel, tag/tab/scale inputs, and the scene's overlays.
public class EditorBPanelTests : EditorTest
{
    [Fact]
    public void ToolbarSwitchesFoldersDocumentationExitAndClickOther()
    {
        OpenEditor();
        Click("Toolbar/Debug");
        Click("Toolbar/VR");
        EngineLoop.RunFrames(1);
        // The Debug and VR buttons must set both LevelHandler flags and load the Oculus device.
        Assert.True(LevelHandler.DoDebug && LevelHandler.WasVR);
        Assert.Equal("Oculus", UnityEngine.XR.XRSettings.loadedDeviceName);
        // Calling ClickOther first with the Debug button and then with null must end with debug
        // mode off. The log keeps both the True and the False lines.
        Editor.ClickOther(Ui<Button>("Toolbar/Debug"));
        Editor.ClickOther(null);
        Assert.False(LevelHandler.DoDebug);
        Click("Toolbar/LevelsFolder");
        Click("Toolbar/StreamingAssets");
        Click("Toolbar/Documentation");
        Assert.Contains("Debug mode: True", Log);
        Assert.Contains("VR enabled: True", Log);
        Assert.Contains("Debug mode: False", Log);
        // LevelsFolder and StreamingAssets each open the data directory, so the same OpenURL line
        // appears exactly twice.
        Assert.Equal(2, Log.Split('\n').Count(l => l.Trim() == "OpenURL: file://" + DataDir));
        Assert.Contains("OpenURL: https://docs.example/index.php/docs/", Log);
        // Checked before and after, so only the Exit click requests quit.
        Assert.False(EngineLoop.QuitRequested);
        Click("Toolbar/Exit");
        Assert.True(EngineLoop.QuitRequested);
    }

    // The hierarchy panel's rows: (text, local position, colour), top to bottom as laid out.
    static List<(string text, Vector3 pos, Color color)> Rows() => Ui<Transform>("HierarchyPanel/Scroll/Content").Cast<Transform>()
        .Where(t => t.name != "Highlight" && t.gameObject.activeSelf).Select(t => t.GetComponent<Text>())
        .Select(t => (t.text, t.transform.localPosition, t.color)).OrderByDescending(r => r.localPosition.y).ToList();

    /// <summary>
    /// Matches on the first space-separated word of a row's text, so the row labelled "Lamp - desk
    /// lamp - 7 - Finish" is found as Lamp. Unlike Rows, it also searches inactive rows.
    /// </summary>
    static GameObject Row(string name) => Ui<Transform>("HierarchyPanel/Scroll/Content").Cast<Transform>()
        .First(t => t.name != "Highlight" && t.GetComponent<Text>().text.Split(' ')[0] == name).gameObject;

    [Fact]
    public void HierarchyPanelListsSelectsReparentsFiltersAndUnparents()
    {
        OpenEditor();
        LE_Object lamp = Place("Lamp", new Vector3(1, 2, 3)), box = Place("Box"), crate = Place("Crate");
        lamp.EditorNameProperty = "desk lamp";
        lamp.TagProperty = "Finish";
        // A row's text joins the name, editor name, UID and tag with " - ". Rows are sorted by
        // name: Box, Crate and Lamp at y -20, -36 and -52.
        lamp.GetComponent<ObjUID>().myUID = 7;
        Ui<Toggle>("Hierarchy").isOn = true;
        EngineLoop.RunFrames(1);
        Assert.True(Ui<Transform>("HierarchyPanel").gameObject.activeSelf);
        Assert.Equal(new[] { ("Box", 5f, -20f), ("Crate", 5f, -36f), ("Lamp - desk lamp - 7 - Finish", 5f, -52f) },
            Rows().Select(r => (r.text, r.pos.x, r.pos.y)));

        UIObjectHierarchy tree = Ui<UIObjectHierarchy>("Hierarchy");
        // Selecting the Lamp row must select the lamp, make its RunLUA the editor's script target,
        // move Highlight to y -52 and fill the inspector X field with 1.000.
        tree.selectObj(Row("Lamp"));
        EngineLoop.RunFrames(1);
        Assert.Same(lamp, Selected);
        Assert.Same(lamp.GetComponent<RunLUA>(), LevelHandler.GetEditorRunLua());
        Assert.Equal(-52f, Ui<Transform>("HierarchyPanel/Scroll/Content/Highlight").localPosition.y);
        Assert.Equal("1.000", Ui<InputField>("Inspector/X").text);

        // Dropping Box on Lamp makes Box a child of Lamp. The child row follows its parent,
        // indented to x 15, and shares the parent's colour, while the unrelated Crate row has a
        // different colour.
        tree.startDrag(Row("Box"));
        tree.drop(Row("Lamp"));
        EngineLoop.RunFrames(1);
        Assert.Same(lamp.transform, box.transform.parent);
        var rows = Rows();
        Assert.Equal(new[] { ("Crate", 5f, -20f), ("Lamp - desk lamp - 7 - Finish", 5f, -36f), ("Box", 15f, -52f) },
            rows.Select(r => (r.text, r.pos.x, r.pos.y)));
        Assert.Equal(rows[1].color, rows[2].color);
        Assert.NotEqual(rows[0].color, rows[1].color);

        // The filter "lamp" keeps only the Lamp row and moves it to the top, parking Crate and Box
        // at 2000.
        Ui<InputField>("HierarchyPanel/Filter").text = "lamp";
        EngineLoop.RunFrames(1);
        Assert.Equal(new Dictionary<string, float> { ["Lamp - desk lamp - 7 - Finish"] = -20, ["Crate"] = 2000, ["Box"] = 2000 },
            Rows().ToDictionary(r => r.text, r => r.pos.y));
        // Clearing the filter and pressing Unparent returns Box to the top level. The renamed and
        // retagged lamp only shows in its row after the 250-frame wait.
        Ui<InputField>("HierarchyPanel/Filter").text = "";
        Click("HierarchyPanel/Unparent");
        lamp.NameProperty = "Lantern";
        lamp.TagProperty = "Respawn";
        EngineLoop.RunFrames(250);
        Assert.Equal(new[] { ("Box", 5f), ("Crate", 5f), ("Lantern - desk lamp - 7 - Respawn", 5f) }, Rows().Select(r => (r.text, r.pos.x)));
        // Close must both hide the panel and clear the Hierarchy toggle.
        Click("HierarchyPanel/Close");
        EngineLoop.RunFrames(1);
        Assert.False(Ui<Transform>("HierarchyPanel").gameObject.activeSelf);
        Assert.False(Ui<Toggle>("Hierarchy").isOn);
    }

    [Fact]
    public void HierarchyDetachesOnSelfOrDescendantDropDropsDeletedRowsAndFollowsTheSelection()
    {
        OpenEditor();
        LE_Object a = Place("A"), b = Place("B"), c = Place("Props/C");
        // B becomes A's child through its transform alone, not through the panel. C was placed as
        // "Props/C" but its row shows just C.
        b.transform.parent = a.transform;
        UIObjectHierarchy tree = Ui<UIObjectHierarchy>("Hierarchy");
        tree.togglePanel();
        EngineLoop.RunFrames(1);
        Assert.Equal(new[] { ("A", 5f), ("B", 15f), ("C", 5f) }, Rows().Select(r => (r.text, r.pos.x)));
        // Dropping A on its own child B must detach both rather than form a loop, and dropping C
        // on itself leaves it without a parent.
        tree.startDrag(Row("A"));
        tree.drop(Row("B"));
        Assert.Null(a.transform.parent);
        Assert.Null(b.transform.parent);
        tree.startDrag(Row("C"));
        tree.drop(Row("C"));
        Assert.Null(c.transform.parent);
        // Three frames after B is destroyed its row is gone and C moves up into the gap at -36.
        Object.Destroy(b.gameObject);
        EngineLoop.RunFrames(3);
        Assert.Equal(new[] { ("A", -20f), ("C", -36f) }, Rows().Select(r => (r.text, r.pos.y)));

        // A bare RunLUA object with no LE_Object still gets a row, but selecting that row must
        // leave the editor selection on C.
        new GameObject("Spawned").AddComponent<RunLUA>();
        Object.FindObjectOfType<LE_GUI3dObject>().SelectObject(c);
        EngineLoop.RunFrames(1);
        tree.selectObj(Row("Spawned"));
        EngineLoop.RunFrames(250);
        Transform highlight = Ui<Transform>("HierarchyPanel/Scroll/Content/Highlight");
        Assert.Same(c, Selected);
        // The highlight stays on C's row, and the scroll rests at 0.5.
        Assert.Equal((-36f, 0.5f), (highlight.localPosition.y, Ui<ScrollRect>("HierarchyPanel/Scroll").verticalNormalizedPosition));
        // Clearing the selection moves the highlight away to y 1000.
        Object.FindObjectOfType<LE_GUI3dObject>().SelectObject(null);
        EngineLoop.RunFrames(250);
        Assert.Equal(1000f, highlight.localPosition.y);
    }

    [Fact]
    public void HierarchyOfOneRowKeepsItsScrollWhenSelectedAndItsHeightWhenReopened()
    {
        OpenEditor();
        LE_Object a = Place("A");
        UIObjectHierarchy tree = Ui<UIObjectHierarchy>("Hierarchy");
        // Sets the private field addAfterContentY to -10 before the panel first opens.
        SetField(tree, "addAfterContentY", -10f);
        ScrollRect scroll = Ui<ScrollRect>("HierarchyPanel/Scroll");
        float top = scroll.verticalNormalizedPosition;
        tree.togglePanel();
        EngineLoop.RunFrames(1);
        Object.FindObjectOfType<LE_GUI3dObject>().SelectObject(a);
        EngineLoop.RunFrames(250);
        tree.togglePanel();
        tree.togglePanel();
        EngineLoop.RunFrames(1);
        // With a single row, selecting must not move the scroll from where it started, and closing
        // and reopening must keep the content height at 316.
        Assert.Equal((top, 316f), (scroll.verticalNormalizedPosition, scroll.content.sizeDelta.y));
    }

    [Fact]
    public void TagPickerTabKeysAndScaleModeDropdown()
    {
        OpenEditor();
        Dropdown tags = Ui<Dropdown>("Tags/TagDropdown"), mode = Ui<Dropdown>("ScaleType/Mode");
        InputField tag = Ui<InputField>("Tags/TagField"), x = Ui<InputField>("Inspector/X"), y = Ui<InputField>("Inspector/Y");
        EngineLoop.RunFrames(1);
        // The dropdown lists validTags in order.
        Assert.Equal(LevelHandler.validTags, tags.options.Select(o => o.text));
        // Index 3 writes Finish into the field. Typing Player then moves the dropdown to 1, and an
        // unknown tag leaves the dropdown at 1 and the text as typed. Untagged selects 0 and
        // empties the field.
        tags.value = 3;
        EngineLoop.RunFrames(1);
        Assert.Equal("Finish", tag.text);
        tag.text = "Player";
        EngineLoop.RunFrames(1);
        Assert.Equal(1, tags.value);
        tag.text = "Nonsense";
        EngineLoop.RunFrames(1);
        Assert.Equal((1, "Nonsense"), (tags.value, tag.text));
        tag.text = "Untagged";
        EngineLoop.RunFrames(1);
        Assert.Equal((0, ""), (tags.value, tag.text));
        // Going to 2 and back to 0 within one frame still leaves the field empty.
        tags.value = 2;
        tags.value = 0;
        EngineLoop.RunFrames(1);
        Assert.Equal("", tag.text);

        // Tab moves focus from X to Y. With LeftShift held, releasing Tab and pressing it again
        // moves focus back to X.
        x.Select();
        EngineLoop.RunFrames(1);
        Input.SetKey(KeyCode.Tab, true);
        EngineLoop.RunFrames(1);
        Assert.Equal((false, true), (x.isFocused, y.isFocused));
        Input.SetKey(KeyCode.LeftShift, true);
        EngineLoop.RunFrames(1);
        Input.SetKey(KeyCode.Tab, false);
        EngineLoop.RunFrames(1);
        Input.SetKey(KeyCode.Tab, true);
        EngineLoop.RunFrames(2);
        Assert.Equal((true, false), (x.isFocused, y.isFocused));

        // Scale mode 0 forces uniform scaling, 1 forces non-uniform scaling and 2 forces neither.
        Assert.Equal((true, false), (LevelHandler.ForceUniform, LevelHandler.ForceNonUniform));
        mode.value = 1;
        EngineLoop.RunFrames(1);
        Assert.Equal((false, true), (LevelHandler.ForceUniform, LevelHandler.ForceNonUniform));
        mode.value = 2;
        EngineLoop.RunFrames(1);
        Assert.Equal((false, false), (LevelHandler.ForceUniform, LevelHandler.ForceNonUniform));
    }

    [Fact]
    public void LoadingOverlayEditorOnlyPanelPreviewLightingAndDebugLog()
    {
        // With sceneLoaded false the loading overlay is still up after 45 frames. By 55 frames it
        // is gone, sceneLoaded is true and the inspector is visible.
        LevelHandler.sceneLoaded = false;
        OpenEditor();
        // FindObjectsOfType with true also returns the inactive preview light, which
        // GameObject.Find would miss.
        GameObject overlay = Ui<Transform>("LoadScreen").gameObject, editorLight = GameObject.Find("EditorLight"),
            previewLight = Object.FindObjectsOfType<Light>(true).Single(l => l.name == "PreviewLight").gameObject;
        EngineLoop.RunFrames(45);
        Assert.True(overlay.activeSelf);
        Assert.False(LevelHandler.sceneLoaded);
        EngineLoop.RunFrames(10);
        Assert.False(overlay.activeSelf);
        Assert.True(LevelHandler.sceneLoaded);
        Assert.True(Ui<Transform>("Inspector").gameObject.activeInHierarchy);

        Assert.Equal((true, false), (editorLight.activeSelf, previewLight.activeSelf));
        // The toggle swaps the two lights at once. While preview is on, re-enabling the editor
        // light by hand is undone within a frame.
        Ui<Toggle>("PreviewLighting").isOn = true;
        Assert.Equal((false, true), (editorLight.activeSelf, previewLight.activeSelf));
        editorLight.SetActive(true);
        EngineLoop.RunFrames(1);
        Assert.False(editorLight.activeSelf);
        Ui<Toggle>("PreviewLighting").isOn = false;
        Assert.Equal((true, false), (editorLight.activeSelf, previewLight.activeSelf));

        GameObject log = Ui<Transform>("DebugLog").gameObject, close = Ui<Transform>("CloseLog").gameObject;
        Assert.False(log.activeSelf || close.activeSelf);
        // The toggle opens the log and its close button, then reads as off again, so it works as a
        // button. CloseLog hides both.
        Ui<Toggle>("DebugLogToggle").isOn = true;
        Assert.True(log.activeSelf && close.activeSelf);
        Assert.False(Ui<Toggle>("DebugLogToggle").isOn);
        Click("CloseLog");
        Assert.False(log.activeSelf || close.activeSelf);
    }
}
