// Replacement for the level-editor core's main component: readiness, change tracking, and the Save/Load/place actions of its UI.
using System;
using System.Collections.Generic;
using LE_LevelEditor.Core;
using LE_LevelEditor.Events;
using LE_LevelEditor.SaveProcessor;
using UnityEngine;

namespace LE_LevelEditor
{
    public class LE_LevelEditorMain : MonoBehaviour
    {
        private static LE_LevelEditorMain s_instance;
        private readonly List<Action> m_whenReady = new List<Action>();
        private int m_signature;
        private bool m_rebase = true;

        public static LE_LevelEditorMain Instance
        {
            get
            {
                if (s_instance == null) s_instance = FindObjectOfType<LE_LevelEditorMain>();
                return s_instance;
            }
        }

        public bool IsReady { get; private set; }

        // The frame of the last change to the level: made through the core now, others when the next LateUpdate sees them.
        public int LastChangeFrame { get; private set; }

        public void ExecuteWhenReady(Action p_action)
        {
            if (p_action == null) return;
            if (IsReady) p_action();
            else m_whenReady.Add(p_action);
        }

        // true: the loaded level replaces the current one; false: it is added to it.
        public LE_LoadEvent GetLoadEvent(bool p_isReplace)
        {
            return new LE_LoadEvent(
                p_data => LE_SaveLoad.Build(p_data, !p_isReplace),
                p_meta => LE_LevelFormat.ReadMeta(p_meta));
        }

        // The editor UI's actions.
        public LE_Object PlaceObject(string p_resourcePath, Vector3 p_position, Quaternion p_rotation)
        {
            string path = p_resourcePath ?? "";
            LE_Object obj = LE_SaveLoad.CreateObject(path, path.Substring(path.LastIndexOf('/') + 1), LE_SaveLoad.GetRoot().transform);
            obj.transform.position = p_position;
            obj.transform.rotation = p_rotation;
            obj.gameObject.SetActive(true);
            MarkChanged();
            return obj;
        }

        public void Save()
        {
            int removed, count, signature;
            byte[] data = LE_LevelFormat.Write(out removed, out count, out signature);
            m_signature = signature;
            m_rebase = false;
            LE_EventInterface.RaiseSave(this, new LE_SaveEvent(data, LE_LevelFormat.WriteMeta(count), removed));
        }

        public void Load()
        {
            LE_EventInterface.RaiseLoad(this, GetLoadEvent(true));
        }

        internal static void MarkChanged()
        {
            LE_LevelEditorMain main = s_instance;
            if (main == null) return;
            main.LastChangeFrame = Time.frameCount;
            main.m_rebase = true;
        }

        private void Awake()
        {
            s_instance = this;
        }

        private void Start()
        {
            IsReady = true;
            List<Action> pending = new List<Action>(m_whenReady);
            m_whenReady.Clear();
            foreach (Action a in pending) a();
        }

        private void LateUpdate()
        {
            List<LE_LevelFormat.Obj> records;
            // Level objects detached to the scene root (the hierarchy panel's unparent) go back under the level's root.
            foreach (LE_Object o in LE_LevelFormat.Collect(out records))
            {
                if (o.transform.parent == null) o.transform.SetParent(LE_SaveLoad.GetRoot().transform, true);
            }
            int signature = LE_LevelFormat.Signature(records);
            if (!m_rebase && signature != m_signature) LastChangeFrame = Time.frameCount;
            m_signature = signature;
            m_rebase = false;
        }

        private void OnDestroy()
        {
            if (s_instance == this) s_instance = null;
        }
    }
}
