// Stand-in for Unity's SceneManager: scenes registered by the start (name -> set-up), loads that replace the scene's objects at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name => SceneManager.Get(handle)?.name;
    }

    public static class SceneManager
    {
        internal sealed class Info
        {
            public int handle;
            public string name;
        }

        internal const int DontDestroyHandle = -1;
        static readonly List<(string name, Action setUp)> build = new List<(string, Action)>();
        static readonly List<Info> scenes = new List<Info>();
        static readonly List<(int index, bool outside)> pending = new List<(int, bool)>();
        static bool processing;
        static int nextHandle = 1, activeHandle, loadingHandle;

        static SceneManager() => Reset();

        internal static Info Get(int handle) => scenes.Find(s => s.handle == handle);
        internal static int CreationHandle => loadingHandle != 0 ? loadingHandle : activeHandle;

        public static Scene GetActiveScene() => new Scene(activeHandle);

        // Extra for the start and the tests: the set-up that builds the named scene.
        public static void RegisterScene(string name, Action setUp)
        {
            int i = build.FindIndex(b => b.name == name);
            if (i >= 0) build[i] = (name, setUp);
            else build.Add((name, setUp));
        }

        public static void LoadScene(string sceneName) => Queue(IndexOf(sceneName), sceneName);

        static int IndexOf(string name)
        {
            int i = build.FindIndex(b => b.name == name);
            if (i < 0 && name != null && name.Contains("/")) i = build.FindIndex(b => name.EndsWith("/" + b.name) || name.EndsWith("/" + b.name + ".unity"));
            return i;
        }

        static void Queue(int index, string name)
        {
            if (index < 0 || index >= build.Count)
            {
                if (name != null)
                    Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                else
                    Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index " + index);
                return;
            }
            pending.Add((index, !EngineLoop.InFrame && !processing));
        }

        // Runs the queued loads: before a frame only those asked for outside the loop (by the start or a test);
        // at the end of a frame all that were queued before this call (a load asked for during a set-up waits a frame).
        internal static void ProcessPending(bool frameStart)
        {
            var batch = pending.FindAll(p => p.outside || !frameStart);
            pending.RemoveAll(p => p.outside || !frameStart);
            processing = true;
            try { foreach (var p in batch) Load(p.index); }
            finally { processing = false; }
        }

        static void Load(int index)
        {
            EngineLoop.DestroyAll(g => g.sceneHandle != DontDestroyHandle);
            scenes.Clear();
            var info = new Info { handle = nextHandle++, name = build[index].name };
            scenes.Add(info);
            activeHandle = info.handle;
            loadingHandle = info.handle;
            try { build[index].setUp?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { loadingHandle = 0; }
        }

        internal static void Reset()
        {
            build.Clear();
            scenes.Clear();
            pending.Clear();
            processing = false;
            var first = new Info { handle = nextHandle++, name = "" };
            scenes.Add(first);
            activeHandle = first.handle;
            loadingHandle = 0;
        }
    }
}
