// Replacement for the level-editor core's level serialiser: the placed objects as plain JSON (UTF-8), and back.
using System;
using System.Collections.Generic;
using System.Text;
using LE_LevelEditor.Core;
using Newtonsoft.Json;
using UnityEngine;

namespace LE_LevelEditor.SaveProcessor
{
    internal static class LE_LevelFormat
    {
        public const string FORMAT = "LE_Plain";
        public const int VERSION = 1;

        internal class Level
        {
            public string Format = FORMAT;
            public int Version = VERSION;
            public List<Obj> Objects = new List<Obj>();
        }

        // Parent: index of an earlier object (pose local to it), or -1 (world pose, placed under "Objects").
        internal class Obj
        {
            public string Resource = "";
            public string Name = "";
            public string Tag = "Untagged";
            public int Layer;
            public int Parent = -1;
            public float[] Position = { 0, 0, 0 };
            public float[] Rotation = { 0, 0, 0, 1 };
            public float[] Scale = { 1, 1, 1 };
            public int UID = -1;
            public Lua Lua;
        }

        internal class Lua
        {
            public string Script = "";
            public bool RunScript;
            public bool RunEveryInterval;
            public float RunInterval = 3;
            public string EditorName = "";
            public bool RunInEditor;
            public string DataType = "Void";
            public WaypointData Waypoint;
            public Follower Follower;
        }

        internal class Follower
        {
            public bool isActive;
            public int pathNo = -1;
            public int currPoint = -1;
            public float waitTime;
            public float moveSpd;
            public float forceAng = -1;
            public bool moveForward = true;
            public bool moveRandom;
        }

        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        // The level's objects, parents before children, with the records that describe them.
        internal static List<LE_Object> Collect(out List<Obj> o_records)
        {
            List<LE_Object> found = new List<LE_Object>();
            foreach (LE_Object o in UnityEngine.Object.FindObjectsOfType<LE_Object>())
            {
                if (!o.IsRemoved && o.gameObject.activeInHierarchy) found.Add(o);
            }
            Dictionary<LE_Object, int> foundIndex = new Dictionary<LE_Object, int>();
            for (int i = 0; i < found.Count; i++) foundIndex[found[i]] = i;
            Dictionary<LE_Object, LE_Object> levelParent = new Dictionary<LE_Object, LE_Object>();
            Dictionary<LE_Object, int> depth = new Dictionary<LE_Object, int>();
            foreach (LE_Object o in found)
            {
                levelParent[o] = null;
                int d = 0;
                for (Transform t = o.transform.parent; t != null; t = t.parent)
                {
                    LE_Object p = t.GetComponent<LE_Object>();
                    if (p == null || !foundIndex.ContainsKey(p)) continue;
                    if (d == 0) levelParent[o] = p;
                    d++;
                }
                depth[o] = d;
            }
            List<LE_Object> ordered = new List<LE_Object>(found);
            ordered.Sort((a, b) => depth[a] != depth[b] ? depth[a].CompareTo(depth[b]) : foundIndex[a].CompareTo(foundIndex[b]));
            Dictionary<LE_Object, int> orderIndex = new Dictionary<LE_Object, int>();
            for (int i = 0; i < ordered.Count; i++) orderIndex[ordered[i]] = i;

            o_records = new List<Obj>();
            foreach (LE_Object o in ordered)
            {
                LE_Object p = levelParent[o];
                o_records.Add(Describe(o, p, p != null ? orderIndex[p] : -1));
            }
            return ordered;
        }

        private static Obj Describe(LE_Object p_obj, LE_Object p_parent, int p_parentIndex)
        {
            Transform t = p_obj.transform;
            Vector3 pos = t.position;
            Quaternion rot = t.rotation;
            if (p_parent != null && t.parent == p_parent.transform)
            {
                pos = t.localPosition;
                rot = t.localRotation;
            }
            else if (p_parent != null)
            {
                pos = p_parent.transform.InverseTransformPoint(t.position);
                rot = Quaternion.Inverse(p_parent.transform.rotation) * t.rotation;
            }
            Vector3 scale = t.localScale;
            ObjUID uid = p_obj.GetComponent<ObjUID>();
            Obj r = new Obj
            {
                Resource = p_obj.ResourcePath,
                Name = p_obj.gameObject.name,
                Tag = p_obj.gameObject.tag,
                Layer = p_obj.gameObject.layer,
                Parent = p_parentIndex,
                Position = new[] { pos.x, pos.y, pos.z },
                Rotation = new[] { rot.x, rot.y, rot.z, rot.w },
                Scale = new[] { scale.x, scale.y, scale.z },
                UID = uid != null ? uid.myUID : -1
            };
            RunLUA lua = p_obj.GetComponent<RunLUA>();
            if (lua != null)
            {
                PathFollower f = lua.m_Follower ?? new PathFollower();
                r.Lua = new Lua
                {
                    Script = lua.script ?? "",
                    RunScript = p_obj.RunScriptProperty,
                    RunEveryInterval = p_obj.RunEveryInterval,
                    RunInterval = lua.RunInterval,
                    EditorName = lua.editorName ?? "",
                    RunInEditor = lua.m_RunInLevelEditor,
                    DataType = lua.m_DataType.ToString(),
                    Waypoint = lua.m_Waypoint,
                    Follower = new Follower
                    {
                        isActive = f.isActive, pathNo = f.pathNo, currPoint = f.currPoint, waitTime = f.waitTime,
                        moveSpd = f.moveSpd, forceAng = f.forceAng, moveForward = f.moveForward, moveRandom = f.moveRandom
                    }
                };
            }
            return r;
        }

        // Serialises the level. Exact duplicates of an earlier object (same record, no level children) are removed.
        internal static byte[] Write(out int o_removedDuplicates, out int o_objectCount, out int o_signature)
        {
            List<Obj> records;
            List<LE_Object> objs = Collect(out records);
            HashSet<string> seen = new HashSet<string>();
            o_removedDuplicates = 0;
            for (int i = 0; i < objs.Count; i++)
            {
                bool hasChildren = records.Exists(r => r.Parent == i);
                if (!seen.Add(JsonConvert.SerializeObject(records[i], s_settings)) && !hasChildren)
                {
                    objs[i].Remove();
                    o_removedDuplicates++;
                }
            }
            if (o_removedDuplicates > 0) objs = Collect(out records);
            Level level = new Level { Objects = records };
            o_objectCount = records.Count;
            o_signature = Signature(records);
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(level, s_settings));
        }

        internal static Level Read(byte[] p_data)
        {
            try
            {
                Level level = JsonConvert.DeserializeObject<Level>(Encoding.UTF8.GetString(p_data), s_settings);
                if (level != null && level.Format == FORMAT && level.Objects != null) return level;
                Debug.LogError("LE_SaveLoad: the level data is not in the " + FORMAT + " format.");
            }
            catch (Exception e)
            {
                Debug.LogError("LE_SaveLoad: could not read the level data: " + e.Message);
            }
            return null;
        }

        internal static byte[] WriteMeta(int p_objectCount)
        {
            Dictionary<string, object> meta = new Dictionary<string, object> { { "Format", FORMAT }, { "Version", VERSION }, { "Objects", p_objectCount } };
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(meta));
        }

        internal static Dictionary<string, string> ReadMeta(byte[] p_meta)
        {
            try
            {
                Dictionary<string, string> meta = JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.UTF8.GetString(p_meta ?? new byte[0]));
                if (meta != null && meta.ContainsKey("Format") && meta["Format"] == FORMAT) return meta;
            }
            catch (Exception)
            {
            }
            Debug.LogWarning("LE_SaveLoad: the level meta data is not in the " + FORMAT + " format.");
            return null;
        }

        // Changes to any saved value change the signature (used to notice edits made outside the editor core).
        internal static int Signature(List<Obj> p_records)
        {
            return JsonConvert.SerializeObject(p_records, s_settings).GetHashCode();
        }
    }
}
