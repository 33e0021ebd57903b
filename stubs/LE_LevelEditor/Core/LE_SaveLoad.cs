// Replacement for the level-editor core's save/load: builds a level's objects under "Objects" from its own plain format.
using System.Collections.Generic;
using LE_LevelEditor.SaveProcessor;
using LE_LevelEditor.UI;
using UnityEngine;

namespace LE_LevelEditor.Core
{
    public static class LE_SaveLoad
    {
        public const string ROOT_NAME = "Objects";

        public class LevelData
        {
            public GameObject Root;
            public LE_Object[] Objects = new LE_Object[0];
        }

        // This format holds no terrain, so the terrain arguments are accepted and not needed.
        // p_isStack false: the level replaces the level objects present; true: it is added to them.
        public static LevelData LoadLevelDataFromByteArray(byte[] p_byteArray, int p_terrainLayer, Texture2D[] p_terrainTextures,
            Vector2[] p_terrainTextureSizes, Vector2[] p_terrainTextureOffsets, bool p_isStack)
        {
            return Build(p_byteArray, p_isStack);
        }

        // Makes the loaded objects plain game objects: their LE_Object parts go, the rest stays.
        public static void DisableLevelEditing(LevelData p_level)
        {
            if (p_level == null) return;
            foreach (LE_Object obj in p_level.Objects)
            {
                if (obj != null) Object.Destroy(obj);
            }
        }

        internal static LevelData Build(byte[] p_data, bool p_isStack)
        {
            LevelData result = new LevelData();
            LE_LevelFormat.Level level = p_data != null ? LE_LevelFormat.Read(p_data) : null;
            if (level == null) return result;
            if (!p_isStack) RemoveLevelObjects();

            result.Root = GetRoot();
            List<LE_Object> created = new List<LE_Object>();
            foreach (LE_LevelFormat.Obj r in level.Objects)
            {
                bool local = r.Parent >= 0 && r.Parent < created.Count;
                LE_Object obj = CreateObject(r.Resource, r.Name, local ? created[r.Parent].transform : result.Root.transform);
                Apply(obj, r, local);
                created.Add(obj);
            }
            foreach (LE_Object obj in created) obj.gameObject.SetActive(true);
            result.Objects = created.ToArray();
            LE_LevelEditorMain.MarkChanged();
            return result;
        }

        internal static GameObject GetRoot()
        {
            GameObject root = GameObject.Find(ROOT_NAME);
            return root != null ? root : new GameObject(ROOT_NAME);
        }

        // A placed object: the resource's copy (or a blank placeholder with a collider and renderer), with an ObjUID,
        // a RunLUA and an LE_Object. It is left inactive for the caller to set up and activate.
        internal static LE_Object CreateObject(string p_resource, string p_name, Transform p_parent)
        {
            GameObject prefab = string.IsNullOrEmpty(p_resource) ? null : Resources.Load(p_resource) as GameObject;
            GameObject go;
            if (prefab != null)
            {
                go = Object.Instantiate(prefab);
            }
            else
            {
                if (!string.IsNullOrEmpty(p_resource)) Debug.LogWarning("LE_SaveLoad: no resource '" + p_resource + "', placing a blank object.");
                go = new GameObject(p_name);
                go.SetActive(false);
                go.AddComponent<BoxCollider>();
                go.AddComponent<MeshRenderer>();
            }
            go.name = p_name;
            go.transform.SetParent(p_parent, false);
            if (go.GetComponent<ObjUID>() == null) go.AddComponent<ObjUID>();
            if (go.GetComponent<RunLUA>() == null) go.AddComponent<RunLUA>();
            LE_Object obj = go.GetComponent<LE_Object>();
            if (obj == null) obj = go.AddComponent<LE_Object>();
            obj.ResourcePath = p_resource;
            return obj;
        }

        internal static void RemoveLevelObjects()
        {
            foreach (LE_Object obj in Object.FindObjectsOfType<LE_Object>())
            {
                if (!obj.IsRemoved && obj.gameObject.activeInHierarchy) obj.Remove();
            }
            LE_GUI3dObject gui = Object.FindObjectOfType<LE_GUI3dObject>();
            if (gui != null && gui.SelectedObject == null) gui.SelectObject(null);
        }

        private static void Apply(LE_Object p_obj, LE_LevelFormat.Obj p_rec, bool p_local)
        {
            GameObject go = p_obj.gameObject;
            Transform t = go.transform;
            Vector3 pos = Vec(p_rec.Position, 0);
            Quaternion rot = p_rec.Rotation != null && p_rec.Rotation.Length == 4
                ? new Quaternion(p_rec.Rotation[0], p_rec.Rotation[1], p_rec.Rotation[2], p_rec.Rotation[3]) : Quaternion.identity;
            if (p_local)
            {
                t.localPosition = pos;
                t.localRotation = rot;
            }
            else
            {
                t.position = pos;
                t.rotation = rot;
            }
            t.localScale = Vec(p_rec.Scale, 1);
            go.tag = string.IsNullOrEmpty(p_rec.Tag) ? "Untagged" : p_rec.Tag;
            go.layer = p_rec.Layer;
            go.GetComponent<ObjUID>().myUID = p_rec.UID;

            LE_LevelFormat.Lua l = p_rec.Lua;
            RunLUA lua = go.GetComponent<RunLUA>();
            if (l == null)
            {
                p_obj.SetRunFlags(lua.RunScript, lua.RunEveryInterval);
                return;
            }
            lua.script = l.Script ?? "";
            lua.RunScript = l.RunScript;
            lua.RunEveryInterval = l.RunEveryInterval;
            lua.RunInterval = l.RunInterval;
            lua.editorName = l.EditorName ?? "";
            lua.m_RunInLevelEditor = l.RunInEditor;
            RunLUA.outputType type;
            lua.m_DataType = System.Enum.TryParse(l.DataType, out type) ? type : RunLUA.outputType.Void;
            lua.m_Waypoint = l.Waypoint ?? new WaypointData();
            if (l.Follower != null)
            {
                if (lua.m_Follower == null) lua.m_Follower = new PathFollower();
                PathFollower f = lua.m_Follower;
                f.isActive = l.Follower.isActive; f.pathNo = l.Follower.pathNo; f.currPoint = l.Follower.currPoint;
                f.waitTime = l.Follower.waitTime; f.moveSpd = l.Follower.moveSpd; f.forceAng = l.Follower.forceAng;
                f.moveForward = l.Follower.moveForward; f.moveRandom = l.Follower.moveRandom;
            }
            p_obj.SetRunFlags(l.RunScript, l.RunEveryInterval);
        }

        private static Vector3 Vec(float[] p_values, float p_default)
        {
            if (p_values == null || p_values.Length != 3) return new Vector3(p_default, p_default, p_default);
            return new Vector3(p_values[0], p_values[1], p_values[2]);
        }
    }
}
