// Replacement for the level-editor core's placed object: its properties write through to the GameObject and its RunLUA.
using UnityEngine;

namespace LE_LevelEditor.Core
{
    public class LE_Object : MonoBehaviour
    {
        // The resource the object was placed from ("" = blank placeholder); a load places it again from there.
        [SerializeField] private string m_resourcePath = "";
        // The editor's RunLUA clears RunScript/RunEveryInterval every frame, so the level keeps its own copy.
        [SerializeField] private bool m_runScript;
        [SerializeField] private bool m_runEveryInterval;
        private bool m_isRemoved;

        public string NameProperty
        {
            get { return gameObject.name; }
            set { gameObject.name = value ?? ""; LE_LevelEditorMain.MarkChanged(); }
        }

        public string TagProperty
        {
            get { return gameObject.tag; }
            set { gameObject.tag = string.IsNullOrEmpty(value) ? "Untagged" : value; LE_LevelEditorMain.MarkChanged(); }
        }

        public string ScriptProperty
        {
            get { RunLUA lua = GetComponent<RunLUA>(); return lua != null && lua.script != null ? lua.script : ""; }
            set { Lua().script = value ?? ""; LE_LevelEditorMain.MarkChanged(); }
        }

        public bool RunScriptProperty
        {
            get { return m_runScript; }
            set { m_runScript = value; Lua().RunScript = value; LE_LevelEditorMain.MarkChanged(); }
        }

        public string EditorNameProperty
        {
            get { RunLUA lua = GetComponent<RunLUA>(); return lua != null && lua.editorName != null ? lua.editorName : ""; }
            set { Lua().editorName = value ?? ""; LE_LevelEditorMain.MarkChanged(); }
        }

        internal string ResourcePath { get { return m_resourcePath; } set { m_resourcePath = value ?? ""; } }
        internal bool RunEveryInterval { get { return m_runEveryInterval; } set { m_runEveryInterval = value; } }
        internal bool IsRemoved { get { return m_isRemoved || this == null; } }

        private void Awake()
        {
            RunLUA lua = GetComponent<RunLUA>();
            if (lua != null)
            {
                m_runScript = lua.RunScript;
                m_runEveryInterval = lua.RunEveryInterval;
            }
        }

        internal void SetRunFlags(bool p_runScript, bool p_runEveryInterval)
        {
            m_runScript = p_runScript;
            m_runEveryInterval = p_runEveryInterval;
        }

        // Takes the object out of the level now (saves and change checks skip it) and destroys it at the end of the frame.
        internal void Remove()
        {
            m_isRemoved = true;
            Destroy(gameObject);
        }

        private RunLUA Lua()
        {
            RunLUA lua = GetComponent<RunLUA>();
            return lua != null ? lua : gameObject.AddComponent<RunLUA>();
        }
    }
}
