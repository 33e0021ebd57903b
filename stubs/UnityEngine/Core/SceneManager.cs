// Stand-in for Unity's SceneManager: scenes registered by the start (name -> set-up), loads that replace the scene's objects at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        SceneManager.Info Info => SceneManager.Get(handle);
        public string name => Info?.name;
        public int buildIndex => Info?.buildIndex ?? -1;
        public bool isLoaded => Info != null && Info.loaded;
        public string path => Info == null ? "" : "Assets/Scenes/" + Info.name + ".unity";
        public bool IsValid() => Info != null;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return GameObject.All.FindAll(g => !g.destroyed && g.transform.parent == null && g.sceneHandle == h).ToArray();
        }
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    }

    public static class SceneManager
    {
        internal sealed class Info
        {
            public int handle, buildIndex;
            public string name;
            public bool loaded;
        }

        internal const int DontDestroyHandle = -1;
        static readonly List<(string name, Action setUp)> build = new List<(string, Action)>();
        static readonly List<Info> scenes = new List<Info>();
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op, bool outside)> pending = new List<(int, LoadSceneMode, AsyncOperation, bool)>();
        static bool processing;
        static int nextHandle = 1, activeHandle, loadingHandle;

        static SceneManager() => Reset();

        internal static Info Get(int handle) => scenes.Find(s => s.handle == handle);
        internal static int CreationHandle => loadingHandle != 0 ? loadingHandle : activeHandle;

        public static int sceneCount => scenes.FindAll(s => s.loaded && s.handle != DontDestroyHandle).Count;
        public static int sceneCountInBuildSettings => build.Count;
        public static Scene GetActiveScene() => new Scene(activeHandle);
        public static Scene GetSceneByName(string name) => new Scene(scenes.Find(s => s.loaded && s.name == name)?.handle ?? 0);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            activeHandle = scene.handle;
            return true;
        }

        // Extra for the start and the tests: the scene's build index is its registration order.
        public static void RegisterScene(string name, Action setUp)
        {
            int i = build.FindIndex(b => b.name == name);
            if (i >= 0) build[i] = (name, setUp);
            else build.Add((name, setUp));
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(IndexOf(sceneName), sceneName, mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(sceneBuildIndex, null, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(IndexOf(sceneName), sceneName, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneBuildIndex, null, mode);

        static int IndexOf(string name)
        {
            int i = build.FindIndex(b => b.name == name);
            if (i < 0 && name != null && name.Contains("/")) i = build.FindIndex(b => name.EndsWith("/" + b.name) || name.EndsWith("/" + b.name + ".unity"));
            return i;
        }

        static AsyncOperation Queue(int index, string name, LoadSceneMode mode)
        {
            if (index < 0 || index >= build.Count)
            {
                if (name != null)
                    Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                else
                    Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index " + index);
                return null;
            }
            var op = new AsyncOperation();
            pending.Add((index, mode, op, !EngineLoop.InFrame && !processing));
            return op;
        }

        // Runs the queued loads: before a frame only those asked for outside the loop (by the start or a test);
        // at the end of a frame all that were queued before this call (a load asked for during a set-up waits a frame).
        internal static void ProcessPending(bool frameStart)
        {
            var batch = pending.FindAll(p => p.outside || !frameStart);
            pending.RemoveAll(p => p.outside || !frameStart);
            processing = true;
            try { foreach (var p in batch) Load(p.index, p.mode, p.op); }
            finally { processing = false; }
        }

        static void Load(int index, LoadSceneMode mode, AsyncOperation op)
        {
            if (mode == LoadSceneMode.Single)
            {
                EngineLoop.DestroyAll(g => g.sceneHandle != DontDestroyHandle);
                scenes.RemoveAll(s => s.handle != DontDestroyHandle);
            }
            var info = new Info { handle = nextHandle++, buildIndex = index, name = build[index].name, loaded = true };
            scenes.Add(info);
            if (mode == LoadSceneMode.Single) { activeHandle = info.handle; Time.levelLoadD = Time.timeD; }
            loadingHandle = info.handle;
            try { build[index].setUp?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { loadingHandle = 0; }
            op.Complete();
        }

        internal static void Reset()
        {
            build.Clear();
            scenes.Clear();
            pending.Clear();
            processing = false;
            scenes.Add(new Info { handle = DontDestroyHandle, buildIndex = -1, name = "DontDestroyOnLoad", loaded = true });
            var first = new Info { handle = nextHandle++, buildIndex = -1, name = "", loaded = true };
            scenes.Add(first);
            activeHandle = first.handle;
            loadingHandle = 0;
        }
    }
}
