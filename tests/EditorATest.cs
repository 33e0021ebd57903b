using LapinerTools.uMyGUI;
using LE_LevelEditor;
using LE_LevelEditor.Core;
using LE_LevelEditor.Example;
using LE_LevelEditor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Base of the EditorA tests: the editor scene as the start (host/) sets it up, used through its buttons and the level-editor core.
public abstract class EditorATest : GameTest
{
    protected const string BoxScript = "obj.setDebugMode(true) obj.debugLog('box ran')";
    protected RealEditor Editor;

    protected RealEditor OpenEditor(string level, bool comingBack = false)
    {
        LevelHandler.DidLoadCMDs = true;
        LevelHandler.WasVR = false;
        LevelHandler.NextLevel = "";
        LevelHandler.EditorSaveLevel = level;
        LevelHandler.SetEditorRunLua(null);
        RealEditor.m_isComingBackFromGame = comingBack;
        Host.Scenes.Register();
        SceneManager.LoadScene("MainScene");
        EngineLoop.RunFrames(1);
        return Editor = Object.FindObjectOfType<RealEditor>();
    }

    protected static LE_Object Place(string name, Vector3 position, string script = "", string resource = "")
    {
        LE_Object o = LE_LevelEditorMain.Instance.PlaceObject(resource, position, Quaternion.identity);
        o.NameProperty = name;
        if (script != "") o.ScriptProperty = script;
        o.RunScriptProperty = script != "";
        return o;
    }

    // A level "name" saved through the Save button: the start marker and a scripted box.
    protected void SaveLevel(string name, string box = "Box", string script = BoxScript)
    {
        LevelHandler.EditorSaveLevel = name;
        Place("PlayerStartPosition", new Vector3(5, 0, 2));
        Place(box, new Vector3(0, 0, 8), script);
        EngineLoop.RunFrames(1);
        Click("Toolbar/Save");
    }

    protected static void Click(string path) => GameObject.Find("Canvas/" + path).GetComponent<Button>().onClick.Invoke();
    protected static void Select(LE_Object o) => Object.FindObjectOfType<LE_GUI3dObject>().SelectObject(o);
    protected static uMyGUI_PopupText Popup => GameObject.Find("PopupManager/text").GetComponent<uMyGUI_PopupText>();
    protected static bool Loading => GameObject.Find("PopupManager/loading").GetComponent<uMyGUI_Popup>().IsShown;
    protected T Wired<T>(string field) => (T)typeof(RealEditor).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Editor);
    protected static string ActiveScene => SceneManager.GetActiveScene().name;
    protected static GameObject Level(string name) => GameObject.Find("Objects/" + name);

    public override void Dispose()
    {
        LevelHandler.WasVR = false;
        LevelHandler.ScriptEditorOpen = false;
        LevelHandler.SetDataDir("");
        LevelHandler.EditorSaveLevel = LevelHandler.NextLevel = "";
        base.Dispose();
    }
}
