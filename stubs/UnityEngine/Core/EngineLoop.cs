// Stand-in for Unity's player loop and Time: frames of Start, FixedUpdate + physics step, Update, coroutines, LateUpdate, OnGUI, end of frame, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static bool QuitRequested;
        internal static bool InFrame;
        internal static int Phase;
        const int PStart = 1, PFixed = 2, PUpdate = 3, PLate = 4, PGui = 5, PEnd = 6;
        internal static readonly List<(Object obj, double due)> pendingDestroy = new List<(Object, double)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        static void Frame()
        {
            SceneManager.ProcessPending(true);
            InFrame = true;
            try
            {
                Time.BeginFrame();
                Input.BeginFrame();
                Phase = PStart;
                foreach (MonoBehaviour mb in Live())
                    if (mb.isOn && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start", null); }
                // The player window has focus from the first frame on, and the engine says so then.
                if (Time.frameCount == 1) Each("OnApplicationFocus", true);
                // Exactly one fixed step runs per frame while timeScale is above zero, whatever
                // fixedDeltaTime is. Unity instead runs as many or as few fixed steps as the
                // elapsed time needs. So here fixed time drifts away from Time.time whenever
                // fixedDeltaTime differs from 0.02 times timeScale.
                if (Time.timeScale > 0f)
                {
                    Phase = PFixed;
                    Time.inFixed = true;
                    try
                    {
                        Time.fixedTimeD += Time.fixedDeltaTime;
                        Each("FixedUpdate");
                        Physics.Step(Time.fixedDeltaTime);
                        RunCoroutines(PFixed);
                    }
                    finally { Time.inFixed = false; }
                }
                Phase = PUpdate;
                Each("Update");
                RunCoroutines(PUpdate);
                Phase = PLate;
                Each("LateUpdate");
                Camera.RenderAll();
                Phase = PGui;
                // OnGUI is called once per frame with no GUI event. Unity calls it several times a
                // frame, once for each event such as layout and repaint.
                Each("OnGUI");
                Phase = PEnd;
                RunCoroutines(PEnd);
                ProcessDestroys();
            }
            finally
            {
                InFrame = false;
                Phase = 0;
            }
            SceneManager.ProcessPending(false);
        }

        static List<MonoBehaviour> Live()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in GameObject.All)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.components) if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        static void Each(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in Live())
                if (mb.isOn && mb.started && !mb.destroyed) Call(mb, message, arg);
        }

        // ---- activation ----
        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
            if (mb.enabledRaw && !mb.isOn && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.isOn = true; Call(mb, "OnEnable", null); }
        }

        internal static void Sleep(MonoBehaviour mb, bool stopCoroutines)
        {
            if (stopCoroutines) Stop(mb);
            if (!mb.isOn) return;
            mb.isOn = false;
            Call(mb, "OnDisable", null);
        }

        internal static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb) Wake(mb);
            }
            foreach (Transform t in t0(go)) if (t.gameObject.activeSelfRaw && go.activeInHierarchy) ActivateTree(t.gameObject);
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) Sleep(mb, true);
            foreach (Transform t in t0(go)) if (t.gameObject.activeSelfRaw) DeactivateTree(t.gameObject);
        }

        static Transform[] t0(GameObject go) => go.transform.children.ToArray();

        // ---- destruction ----
        internal static void DestroyNow(Object obj)
        {
            Kill(obj);
            GameObject.All.RemoveAll(g => g.destroyed);
        }

        static void Kill(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) { KillTree(go); return; }
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (obj is Component c)
            {
                if (c is MonoBehaviour mb && c.gameObject.registered && !c.gameObject.isAsset)
                {
                    Sleep(mb, true);
                    if (mb.awoken) Call(mb, "OnDestroy", null);
                }
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        static void KillTree(GameObject go)
        {
            if (go.destroyed) return;
            bool live = go.registered && !go.isAsset;
            if (live && go.activeInHierarchy) DeactivateTree(go);
            List<GameObject> nodes = go.Subtree(true);
            if (live)
                foreach (GameObject g in nodes)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy", null);
            go.transform.AttachRaw(null);
            foreach (GameObject g in nodes)
            {
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb) Stop(mb);
                }
                g.destroyed = true;
            }
        }

        static void ProcessDestroys()
        {
            double now = Time.timeD + 1e-9;
            var due = pendingDestroy.FindAll(p => p.due <= now);
            pendingDestroy.RemoveAll(p => p.due <= now);
            foreach (var p in due) Kill(p.obj);
            GameObject.All.RemoveAll(g => g.destroyed);
        }

        internal static void DestroyAll(Predicate<GameObject> which)
        {
            foreach (GameObject g in GameObject.All.ToArray())
                if (!g.destroyed && g.transform.parent == null && which(g)) KillTree(g);
            GameObject.All.RemoveAll(g => g.destroyed);
        }

        // ---- coroutines ----
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (ReferenceEquals(c.owner, owner)) Finish(c);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static void RunCoroutines(int phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.phase != phase || Time.frameCount < co.frame) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (co.until != null && !co.until()) continue;
                Advance(co);
            }
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) Finish(co);
                    continue;
                }
                object y = top.Current;
                co.until = null;
                co.phase = PUpdate;
                co.frame = Time.frameCount + 1;
                switch (y)
                {
                    case IEnumerator e: co.stack.Push(e); continue;
                    case Coroutine c: co.until = () => c.done; break;
                    case WaitForSeconds w:
                        double end = Time.timeD + w.seconds;
                        co.until = () => Time.timeD + 1e-6 >= end;
                        break;
                    case WaitForEndOfFrame _:
                        co.phase = PEnd;
                        co.frame = InFrame && Phase < PEnd ? Time.frameCount : Time.frameCount + 1;
                        break;
                    case WaitForFixedUpdate _:
                        co.phase = PFixed;
                        co.frame = InFrame && Phase < PFixed ? Time.frameCount : Time.frameCount + 1;
                        break;
                }
                return;
            }
        }

        // ---- messages by name ----
        static readonly Dictionary<(Type, string), MethodInfo[]> messages = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo FindMessage(Type type, string name, object arg)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsAbstract && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
                messages[(type, name)] = found = list.ToArray();
            }
            if (found.Length == 0) return null;
            if (arg != null)
                foreach (MethodInfo m in found)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(arg)) return m;
                }
            foreach (MethodInfo m in found) if (m.GetParameters().Length == 0) return m;
            return null;
        }

        internal static bool Call(object target, string name, object arg)
        {
            MethodInfo m = FindMessage(target.GetType(), name, arg);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) Start(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }

        public static void Reset()
        {
            DestroyAll(g => true);
            Resources.Reset();
            GameObject.All.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            SceneManager.Reset();
            Physics.Reset();
            RenderingState.Reset();
            UIState.Reset();
            OVRInput.Reset();
            Shapes.Draw.Calls.Clear();
        }
    }

    public static class Time
    {
        /// <summary>
        /// Each frame advances a fixed 0.02 seconds times timeScale, not the measured time between
        /// frames as in Unity. realtimeSinceStartup likewise grows by 0.02 per frame rather than
        /// following the wall clock.
        /// </summary>
        const double Step = 0.02;
        internal static double timeD, unscaledTimeD, fixedTimeD;
        internal static bool inFixed;
        static float m_Delta = (float)Step;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => inFixed ? fixedDeltaTime : m_Delta;
        public static float time => inFixed ? (float)fixedTimeD : (float)timeD;
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            m_Delta = (float)(Step * timeScale);
            timeD += Step * timeScale;
            unscaledTimeD += Step;
        }

        internal static void Reset()
        {
            timeD = unscaledTimeD = fixedTimeD = 0;
            frameCount = 0;
            inFixed = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            m_Delta = (float)Step;
        }
    }
}
