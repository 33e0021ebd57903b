using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    // The start: data folders, the scenes, then frames at the engine's fixed step until Application.Quit() or the
    // frame limit in HOST_FRAMES (run as fast as possible; without it, frames keep real time). The command-line
    // arguments are left to RealGame, which reads them itself.
    public static class Program
    {
        public static int Main()
        {
            Application.streamingAssetsPath = Folder("HOST_DATA", "StreamingAssets");
            Application.persistentDataPath = Folder("HOST_PERSISTENT", "PersistentData");
            int.TryParse(Environment.GetEnvironmentVariable("HOST_FRAMES"), out int limit);

            Scenes.Register();
            SceneManager.LoadScene("RunScene");
            var clock = Stopwatch.StartNew();
            for (int frame = 1; !EngineLoop.QuitRequested && (limit <= 0 || frame <= limit); frame++)
            {
                EngineLoop.RunFrames(1);
                if (limit > 0) continue;
                long wait = (long)(Time.realtimeSinceStartup * 1000) - clock.ElapsedMilliseconds;
                if (wait > 0) Thread.Sleep((int)wait);
            }
            return 0;
        }

        // The folder named by the environment variable, else one in the current directory; created if missing.
        static string Folder(string variable, string name)
        {
            string path = Path.GetFullPath(Environment.GetEnvironmentVariable(variable) ?? name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
