using LapinerTools.uMyGUI;
using LE_LevelEditor;
using LE_LevelEditor.Core;
using LE_LevelEditor.Example;
using LE_LevelEditor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Base of the Editor tests: the editor scene as the start (host/) sets it up, used through its UI and the level-editor core.
public abstract class EditorTest : GameTest
{
    protected const string BoxScript = "obj.setDebugMode(true) obj.debugLog('box ran')";
    protected RealEditor Editor;

    protected RealEditor OpenEditor(string level = "", bool comingBack = false)
    {
        LevelHandler.EditorSaveLevel = level;
        RealEditor.m_isComingBackFromGame = comingBack;
        Host.Scenes.Register();
        SceneManager.LoadScene("MainScene");
        EngineLoop.RunFrames(1);
        return Editor = Object.FindObjectOfType<RealEditor>();
    }

    protected static LE_Object Place(string name, Vector3 position = default, string script = "", string resource = "")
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

    // Inactive parts too (Find skips those), by path under the canvas.
    protected static T Ui<T>(string path) where T : Component => GameObject.Find("Canvas").transform.Find(path).GetComponent<T>();
    protected static void Click(string path) => Ui<Button>(path).onClick.Invoke();
    protected static void Select(LE_Object o) => Object.FindObjectOfType<LE_GUI3dObject>().SelectObject(o);
    protected static LE_Object Selected => Object.FindObjectOfType<LE_GUI3dObject>().SelectedObject;
    protected static uMyGUI_PopupText Popup => GameObject.Find("PopupManager/text").GetComponent<uMyGUI_PopupText>();
    protected static bool Loading => GameObject.Find("PopupManager/loading").GetComponent<uMyGUI_Popup>().IsShown;
    protected T Wired<T>(string field) => GetField<T>(Editor, field);
    protected static string ActiveScene => SceneManager.GetActiveScene().name;
    protected static GameObject Level(string name) => GameObject.Find("Objects/" + name);
}
