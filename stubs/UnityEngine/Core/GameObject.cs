// Stand-in for Unity's GameObject: components, name/tag/layer, active state with OnEnable/OnDisable, find by name, path and tag.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static List<GameObject> All = new List<GameObject>();
        [ThreadStatic] internal static GameObject constructing;

        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfRaw = true, registered, isAsset;
        internal int sceneHandle;
        Transform m_Transform;
        int m_Layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform), true) { Register(false); }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, Type transformType, bool raw)
        {
            this.name = name;
            m_Transform = (Transform)CreateRaw(transformType);
        }

        internal void Register(bool tree)
        {
            registered = true;
            isAsset = false;
            if (!All.Contains(this)) All.Add(this);
            if (m_Transform.parent == null) sceneHandle = SceneManager.CreationHandle;
            if (tree) foreach (Transform c in m_Transform.children) c.gameObject.Register(true);
        }

        internal Component CreateRaw(Type type)
        {
            GameObject prev = constructing;
            constructing = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { constructing = prev; }
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public Transform transform => m_Transform;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity logs an error when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        // A layer outside 0..31 is refused with an error and the old one kept, as the engine does.
        public int layer
        {
            get => m_Layer;
            set
            {
                if (value < 0 || value > 31) { Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); return; }
                m_Layer = value;
            }
        }

        public bool activeSelf => activeSelfRaw;
        public bool activeInHierarchy => activeSelfRaw && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            bool was = activeInHierarchy;
            activeSelfRaw = value;
            if (!registered || isAsset) return;
            bool now = activeInHierarchy;
            if (was && !now) EngineLoop.DeactivateTree(this);
            else if (!was && now) EngineLoop.ActivateTree(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            Component c = CreateRaw(type);
            Object.FillSerialized(c);
            if (registered && !isAsset && activeInHierarchy && c is MonoBehaviour mb) EngineLoop.Wake(mb);
            return c;
        }

        Transform ReplaceTransform(Type type)
        {
            Transform old = m_Transform;
            if (type.IsInstanceOfType(old)) return old;
            Transform t = (Transform)CreateRaw(type);
            components.Remove(t);
            t.TakeOver(old);
            components[components.IndexOf(old)] = t;
            old.destroyed = true;
            return m_Transform = t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => Gather<T>(new[] { this });
        public T GetComponentInChildren<T>(bool includeInactive = false) => First(GetComponentsInChildren<T>(includeInactive));
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Gather<T>(Subtree(includeInactive));
        public T GetComponentInParent<T>() => First(GetComponentsInParent<T>());
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => Gather<T>(Ancestors(includeInactive));

        static T First<T>(T[] items) => items.Length > 0 ? items[0] : default(T);
        static T[] Gather<T>(IEnumerable<GameObject> gos)
        {
            var list = new List<T>();
            foreach (GameObject g in gos) foreach (Component c in g.components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        internal List<GameObject> Subtree(bool includeInactive)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeInHierarchy) return;
                list.Add(g);
                foreach (Transform c in g.m_Transform.children) Walk(c.gameObject);
            }
            Walk(this);
            return list;
        }

        List<GameObject> Ancestors(bool includeInactive)
        {
            var list = new List<GameObject>();
            for (Transform t = m_Transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.Add(t.gameObject);
            return list;
        }

        // ---- static finds (active objects only) ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject g in All)
            {
                if (g.destroyed || !g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                Transform t = g.m_Transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.parent;
                    if (t == null || t.name != parts[i]) break;
                }
                if (i < 0 && (!rooted || t.parent == null)) return g;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined in the project gives null in this stub, unlike Unity, which
        /// throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in All) if (!g.destroyed && g.activeInHierarchy && g.tag == tag) return g;
            return null;
        }
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject g in All) if (!g.destroyed && g.activeInHierarchy && g.tag == tag) list.Add(g);
            return list.ToArray();
        }
    }
}
