// Stand-in for Unity's Object: instance ids, names, destroyed-equals-null, Instantiate (tree copy with field remapping), Destroy and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string m_Name = "";
        internal bool destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            EngineLoop.pendingDestroy.Add((obj, Time.timeD + Math.Max(0f, t)));
        }
        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            GameObject root = go.transform.root.gameObject;
            // Called on a child, this stub marks the child's whole root tree; Unity acts only on
            // root objects and just logs a warning for a child.
            root.sceneHandle = SceneManagement.SceneManager.DontDestroyHandle;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => (T[])FindObjectsOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            List<Object> found = Collect(type, GameObject.All, includeInactive);
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        internal static List<Object> Collect(Type type, IEnumerable<GameObject> gos, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (GameObject go in new List<GameObject>(gos))
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);

        static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // An object that is not a GameObject or component gets a shallow copy of every
                // field, so its arrays, lists and referenced objects are shared with the original;
                // Unity's Instantiate copies its serialized data instead.
                var o = (Object)original.MemberwiseClone();
                o.id = ++nextId;
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(src, map);
            foreach (var pair in map)
                if (pair.Key is Component sc) CopyFields(sc, (Component)pair.Value, map);
            copy.name = src.name + "(Clone)";
            Transform t = copy.transform;
            if (parent != null) t.AttachRaw(parent);
            else if (src.transform.parent != null)
            {
                t.localPosition = src.transform.position;
                t.localRotation = src.transform.rotation;
            }
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            copy.Register(true);
            if (copy.activeInHierarchy) EngineLoop.ActivateTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType(), true);
            map[src] = go;
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfRaw = src.activeSelf;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                map[c] = go.CreateRaw(c.GetType());
            }
            foreach (Transform child in st.children) CopyTree(child.gameObject, map).transform.AttachRaw(t);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly object Skip = new object();
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
            var list = new List<FieldInfo>();
            Assembly engine = typeof(Object).Assembly;
            for (Type x = type; x != null && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(Transform); x = x.BaseType)
                foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (x.Assembly != engine && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))) continue;
                    list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabledRaw = sb.enabled;
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                object v = CopyValue(f.GetValue(src), map, true);
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
        }

        // As Unity's serializer does for a new component: null serialized strings, arrays, lists and [Serializable]
        // classes (UnityEvents among them) of the project's components become empty values.
        internal static void FillSerialized(Component c)
        {
            if (c.GetType().Assembly == typeof(Object).Assembly) return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
                else if (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !IsFramework(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(c, Activator.CreateInstance(t));
            }
        }

        static bool IsFramework(Type t) => t.Assembly == typeof(object).Assembly || t.Assembly.GetName().Name.StartsWith("System");

        // Unity copies serialized values: objects inside the copied tree are remapped, arrays, lists and [Serializable]
        // classes are copied by value (10 levels deep); other references are left to the new component's initialiser.
        static object CopyValue(object v, Dictionary<Object, Object> map, bool field, int depth = 0)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case ValueType _: return v;
                case Array a:
                    {
                        Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, false, depth + 1), i);
                        return n;
                    }
            }
            Type t = v.GetType();
            if (depth > 10) return field ? Skip : v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(CopyValue(e, map, false, depth + 1));
                return n;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !IsFramework(t) && !(v is Delegate))
            {
                object clone = memberwise.Invoke(v, null);
                for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
                    foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object fv = CopyValue(f.GetValue(clone), map, true, depth + 1);
                        if (!ReferenceEquals(fv, Skip)) f.SetValue(clone, fv);
                    }
                return clone;
            }
            return field ? Skip : v;
        }
    }
}
