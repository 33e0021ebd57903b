// Stand-in for Unity's Application, Screen, Display and Debug: data folders set by the start, Quit ends the loop, one console line per log call.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "engine-standin");
        /// <summary>
        /// Both paths can be set here, unlike Unity, where they are read-only.
        /// </summary>
        public static string streamingAssetsPath { get; set; } = Path.Combine(root, "StreamingAssets");
        public static string persistentDataPath { get; set; } = Path.Combine(root, "persistent");
        public static void Quit() => EngineLoop.QuitRequested = true;
        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        /// <summary>
        /// The size changes at once and fullscreen is ignored; Unity applies the switch only after
        /// the current frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public class Display
    {
        public static Display[] displays = { new Display { active = true } };
        public bool active { get; private set; }
        public void Activate() => active = true;
    }

    public static class Debug
    {
        static void Write(string prefix, object message) => Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception)
        {
            string at = exception.StackTrace?.Split('\n')[0].Trim();
            Write("Exception: ", exception.GetType().Name + ": " + exception.Message + (string.IsNullOrEmpty(at) ? "" : " (" + at + ")"));
        }
    }
}
