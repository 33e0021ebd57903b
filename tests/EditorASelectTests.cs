/*
 * Exercises the editor's selection tools. The inspector label and X/Y/Z fields mirror the selected
 * object's position, rotation or scale, depending on the toolbar mode, and write edits back.
 * Toolbar buttons move a child onto its parent or run its script. A selected scripted camera
 * renders into a shared preview texture. Script text is edited in an embedded browser, whose save
 * or cancel goes back to the field or object it was opened for. While a field has focus or the
 * script editor is open, camera movement input is ignored. Most checks wait a frame so that
 * per-frame updates refresh the fields and the preview.
 */
using System;
using LE_LevelEditor.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

// Editor jobs 6-8: the selection's transform fields, move to parent, running scripts, camera preview, script editors, camera lock.
public class EditorASelectTests : EditorTest
{
    static InputField Field(string axis) => GameObject.Find("Canvas/Inspector/" + axis).GetComponent<InputField>();
    /// <summary>
    /// Concatenates the label text directly with the three field texts; the expected strings show
    /// the label ending in a line break.
    /// </summary>
    static string Shown => GameObject.Find("Canvas/Inspector/Position").GetComponent<Text>().text + Field("X").text + "," + Field("Y").text + "," + Field("Z").text;

    static void Edit(string axis, string text)
    {
        Field(axis).text = text;
        // Setting text alone does not raise onEndEdit, so the event is raised by hand to mimic
        // finishing an edit.
        Field(axis).onEndEdit.Invoke(text);
    }

    [Fact]
    public void SelectedObjectsPositionRotationAndScaleAreShownAndEditedInTheFields()
    {
        OpenEditor("s");
        EngineLoop.RunFrames(1);
        // With nothing selected, the label asks for a selection and the fields read 0,0,0 without
        // decimals.
        Assert.Equal("Select Object" + Environment.NewLine + "0,0,0", Shown);
        LE_Object box = Place("Box", new Vector3(1, 2, 3));
        Select(box);
        EngineLoop.RunFrames(1);
        // The selection's values are shown with three decimals.
        Assert.Equal("Position" + Environment.NewLine + "1.000,2.000,3.000", Shown);
        Edit("X", "5");
        Assert.Equal(new Vector3(5, 2, 3), box.transform.position);
        Click("Toolbar/RotationMode");
        EngineLoop.RunFrames(1);
        Assert.Equal("Rotation" + Environment.NewLine + "0.000,0.000,0.000", Shown);
        Edit("Y", "90");
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), box.transform.rotation) < 0.01f);
        Click("Toolbar/ScaleMode");
        EngineLoop.RunFrames(1);
        Edit("Z", "2");
        Assert.Equal(new Vector3(1, 1, 2), box.transform.localScale);
        EngineLoop.RunFrames(1);
        // After the scale edit, X and Y are shown reformatted, while Z keeps the typed text 2.
        Assert.Equal("Scale" + Environment.NewLine + "1.000,1.000,2", Shown);
        Select(null);
        EngineLoop.RunFrames(1);
        Assert.Equal("Select Object" + Environment.NewLine + "0,0,0", Shown);
    }

    [Fact]
    public void SelectedObjectMovesToItsParentAndRunsItsScriptAndTheToggleRunsAllScripts()
    {
        OpenEditor("s");
        LE_Object parent = Place("Parent", new Vector3(4, 0, 0), "obj.setDebugMode(true) obj.debugLog('parent ran')");
        LE_Object child = Place("Child", new Vector3(0, 0, 9), "obj.setDebugMode(true) obj.debugLog('child ran')");
        // Passing true keeps the child's world position (0,0,9), so MoveToParent must move it to
        // the parent's (4,0,0).
        child.transform.SetParent(parent.transform, true);
        EngineLoop.RunFrames(1);
        Select(child);
        Click("Toolbar/MoveToParent");
        Assert.Equal(new Vector3(4, 0, 0), child.transform.position);
        // Only the selected object's script runs here; the parent's runs once the toggle is set.
        Click("Toolbar/TestScript");
        Assert.Contains("[Child] child ran", Log);
        Assert.DoesNotContain("parent ran", Log);
        Toggle all = GameObject.Find("Canvas/ScaleType/TestAllScripts").GetComponent<Toggle>();
        // Setting isOn raises its change event at once, so every script runs before any frame
        // passes; a frame later the toggle is off again.
        all.isOn = true;
        Assert.Contains("[Parent] parent ran", Log);
        EngineLoop.RunFrames(1);
        Assert.False(all.isOn);
    }

    [Fact]
    public void SelectedScriptedCameraRendersIntoThePreviewUntilTheSelectionChangesOrIsCleared()
    {
        var prefab = new GameObject("Cam");
        prefab.AddComponent<Camera>();
        Resources.Register("Cams/Cam", prefab);
        OpenEditor("c");
        Camera a = Place("A", Vector3.zero, resource: "Cams/Cam").GetComponent<Camera>(), b = Place("B", Vector3.one, resource: "Cams/Cam").GetComponent<Camera>();
        LE_Object mirror = Place("Mirror", Vector3.up, resource: "Cams/Cam");
        // A camera flagged as mirror is not previewed: selecting it releases the previous camera
        // and hides the preview panel.
        mirror.GetComponent<RunLUA>().isMirror = true;
        RenderTexture preview = Wired<RenderTexture>("CamPreviewTexture");
        Select(a.GetComponent<LE_Object>());
        EngineLoop.RunFrames(1);
        // The previewed camera renders into the wired texture, with the UI and Ignore Raycast
        // layers masked out of its culling mask.
        Assert.Equal((preview, true, 0), (a.targetTexture, a.enabled, a.cullingMask & (1 << LayerMask.NameToLayer("UI") | 1 << LayerMask.NameToLayer("Ignore Raycast"))));
        Assert.NotNull(GameObject.Find("Canvas/CamPreview"));
        Select(b.GetComponent<LE_Object>());
        EngineLoop.RunFrames(1);
        // Switching the selection gives the texture to the new camera and disables the old one.
        Assert.Equal((null, false, preview), (a.targetTexture, a.enabled, b.targetTexture));
        Select(mirror);
        EngineLoop.RunFrames(1);
        Assert.Equal((null, false, null), (b.targetTexture, b.enabled, mirror.GetComponent<Camera>().targetTexture));
        Assert.Null(GameObject.Find("Canvas/CamPreview"));
        Select(a.GetComponent<LE_Object>());
        EngineLoop.RunFrames(1);
        Click("Toolbar/ClearPreview");
        // Clearing the preview also drops the editor's current RunLUA.
        Assert.Equal((null, false, null), (a.targetTexture, a.enabled, LevelHandler.GetEditorRunLua()));
        EngineLoop.RunFrames(1);
        Assert.Null(GameObject.Find("Canvas/CamPreview"));
    }
}

public class EditorAScriptEditorTests : EditorTest
{
    [Fact]
    public void BrowserEditorOpensWithTheFieldsScriptSavesItBackOrCancels()
    {
        OpenEditor("e");
        Browser browser = Wired<Browser>("webBrowser");
        InputField field = new GameObject("ScriptField").AddComponent<InputField>();
        field.text = "x = 1";
        Editor.OpenBrowser(field);
        // Opening copies the field's script into the browser page and marks the script editor
        // open; GetBrowserText copies the page back and closes it, while cancel discards the page
        // text.
        Assert.Equal((true, "x = 1", true), (browser.gameObject.activeInHierarchy, browser.PageText, LevelHandler.ScriptEditorOpen));
        browser.PageText = "x = 2";
        Editor.GetBrowserText(field);
        Assert.Equal(("x = 2", false, false), (field.text, browser.gameObject.activeInHierarchy, LevelHandler.ScriptEditorOpen));
        Editor.OpenBrowser(field);
        browser.PageText = "lost";
        Editor.CancelBrowser();
        Assert.Equal(("x = 2", false), (field.text, browser.gameObject.activeInHierarchy));
    }

    [Fact]
    public void ObjectsScriptEditorSavesThroughTheSharedButtonsIntoTheLastOpenedObjectOnly()
    {
        OpenEditor("e");
        Browser browser = Wired<Browser>("webBrowser");
        RunLUA a = Place("A", Vector3.zero, "a = 1").GetComponent<RunLUA>(), b = Place("B", Vector3.one, "b = 1").GetComponent<RunLUA>();
        EngineLoop.RunFrames(1);
        a.OpenScript();
        Assert.Equal((true, "a = 1"), (browser.gameObject.activeInHierarchy, browser.PageText));
        browser.PageText = "lost";
        // The shared buttons act on the object whose editor was opened last; cancel leaves A's
        // script unchanged.
        Click("ScriptEditor/Browser/Cancel");
        Assert.Equal(("a = 1", false), (a.script, browser.gameObject.activeInHierarchy));
        b.OpenScript();
        browser.PageText = "obj.setDebugMode(true) obj.debugLog('b saved')";
        Click("ScriptEditor/Browser/Save");
        // Saving writes the page into B only and turns on B's RunScript.
        Assert.Equal(("a = 1", browser.PageText, true, false), (a.script, b.script, b.RunScript, browser.gameObject.activeInHierarchy));
    }

    [Fact]
    public void EditorCameraStaysPutWhileAFieldHasFocusOrTheScriptEditorIsOpen()
    {
        OpenEditor("e");
        Transform cam = Camera.main.transform;
        InputField x = GameObject.Find("Canvas/Inspector/X").GetComponent<InputField>();
        x.ActivateInputField();
        // While a field has focus the editor counts as script editing, so forward input leaves the
        // camera in place; once focus is dropped, z grows.
        EngineLoop.RunFrames(2);
        Input.SetAxis("Vertical", 1);
        Vector3 start = cam.position;
        EngineLoop.RunFrames(3);
        Assert.Equal((start, true), (cam.position, LevelHandler.ScriptEditorOpen));
        x.DeactivateInputField();
        EngineLoop.RunFrames(3);
        Assert.True(cam.position.z > start.z);
        Assert.False(LevelHandler.ScriptEditorOpen);
        // Opening an object's script editor freezes the camera the same way.
        Place("A", Vector3.zero, "a = 1").GetComponent<RunLUA>().OpenScript();
        EngineLoop.RunFrames(1);
        start = cam.position;
        EngineLoop.RunFrames(3);
        Assert.Equal((start, true), (cam.position, LevelHandler.ScriptEditorOpen));
    }
}
