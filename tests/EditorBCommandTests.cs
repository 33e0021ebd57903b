/*
 * Checks the editor's undoable property commands on a placed object, and the default script that
 * InjectLUA puts into new objects. Each command takes a target LE_Object and a new value. Execute
 * must write that value to the object or its RunLUA, and Rollback must restore the previous value.
 * A null or destroyed target makes Execute log and return false. Injection is tested on resources
 * registered at run time and placed through the editor.
 */
using LE_LevelEditor;
using LE_LevelEditor.Commands;
using LE_LevelEditor.Core;
using UndoRedo;
using UnityEngine;
using Xunit;

// Jobs 12 and 13: the undoable property commands on a placed object, and the default script of newly placed objects.
public class EditorBCommandTests : EditorTest
{
    /// <summary>
    /// Builds one command per type name with a fixed new value; any other name yields the
    /// editor-name command.
    /// </summary>
    static UR_CommandBase Command(string type, LE_Object o)
    {
        switch (type)
        {
            case "LE_CmdChangeName": return new LE_CmdChangeName(o, "Door");
            case "LE_CmdChangeTag": return new LE_CmdChangeTag(o, "Finish");
            case "LE_CmdChangeObjectScript": return new LE_CmdChangeObjectScript(o, "x = 1");
            case "LE_CmdChangeObjectRunScript": return new LE_CmdChangeObjectRunScript(o, true);
            default: return new LE_CmdChangeEdName(o, "front door");
        }
    }

    static readonly string[] Types = { "LE_CmdChangeName", "LE_CmdChangeTag", "LE_CmdChangeObjectScript", "LE_CmdChangeObjectRunScript", "LE_CmdChangeEdName" };

    static (string, string, string, bool, string) State(LE_Object o)
    {
        RunLUA lua = o.GetComponent<RunLUA>();
        return (o.gameObject.name, o.gameObject.tag, lua.script, lua.RunScript, lua.editorName);
    }

    [Fact]
    public void PropertyCommandsReachTheObjectAndItsScriptAndUndoPutsBackThePreviousValues()
    {
        OpenEditor();
        LE_Object box = Place("Box");
        EngineLoop.RunFrames(2);
        var before = State(box);
        // Each command changes a different property, so executing and then rolling back in the
        // same order still restores every original value.
        UR_CommandBase[] commands = System.Array.ConvertAll(Types, t => Command(t, box));
        Assert.All(commands, c => Assert.True(c.Execute()));
        Assert.Equal(("Door", "Finish", "x = 1", true, "front door"), State(box));
        // Renaming the command's target also renames the scene object under Objects.
        Assert.Same(box.gameObject, GameObject.Find("Objects/Door"));
        Assert.All(commands, c => Assert.True(c.Rollback()));
        Assert.Equal(before, State(box));
        // A command whose value equals the current one still reports success both ways and leaves
        // the value as it was.
        var unchanged = new LE_CmdChangeObjectRunScript(box, before.Item4);
        Assert.True(unchanged.Execute() && unchanged.Rollback());
        Assert.Equal(before.Item4, box.RunScriptProperty);
    }

    [Theory]
    [InlineData("LE_CmdChangeName")]
    [InlineData("LE_CmdChangeTag")]
    [InlineData("LE_CmdChangeObjectScript")]
    [InlineData("LE_CmdChangeObjectRunScript")]
    [InlineData("LE_CmdChangeEdName")]
    public void CommandOnAMissingOrDeletedObjectLogsAndFails(string type)
    {
        OpenEditor();
        LE_Object box = Place("Box");
        UR_CommandBase onDeleted = Command(type, box);
        // Destroy only takes effect at the end of the frame, so one frame is run before the
        // deleted-target command executes.
        Object.Destroy(box.gameObject);
        EngineLoop.RunFrames(1);
        Assert.False(Command(type, null).Execute());
        Assert.False(onDeleted.Execute());
        // Splitting on the message and subtracting one counts its occurrences: one for the null
        // target and one for the destroyed target.
        Assert.Equal(2, Log.Split(type + ": Execute: could not execute, m_object is null!").Length - 1);
    }

    // A placeable resource carrying InjectLUA, as the editor's object set provides it.
    static void Resource(string path, string inject, string script = "")
    {
        var prefab = new GameObject(path);
        // The text set here as injectText is the default that InjectLUA places into objects whose
        // own script is empty.
        SetField(prefab.AddComponent<InjectLUA>(), "injectText", inject);
        prefab.AddComponent<RunLUA>().script = script;
        Resources.Register(path, prefab);
    }

    [Fact]
    public void DefaultScriptIsInjectedOnlyIntoObjectsWithoutOne()
    {
        OpenEditor();
        Resource("Objects/Scripted", "obj.debugLog('default')");
        Resource("Objects/Preset", "obj.debugLog('default')", "x = 2");
        LE_Object fresh = LE_LevelEditorMain.Instance.PlaceObject("Objects/Scripted", Vector3.zero, Quaternion.identity);
        LE_Object preset = LE_LevelEditorMain.Instance.PlaceObject("Objects/Preset", Vector3.one, Quaternion.identity);
        // Right after placement the script is still empty; within one frame the default is
        // injected and RunScript switches on, while the preset object keeps its own script with
        // RunScript off.
        Assert.Equal("", fresh.ScriptProperty);
        EngineLoop.RunFrames(1);
        Assert.Equal(("obj.debugLog('default')", true), (fresh.ScriptProperty, fresh.RunScriptProperty));
        Assert.Equal(("x = 2", false), (preset.ScriptProperty, preset.RunScriptProperty));
    }
}
