// Stand-in for Unity's WWW and AssetBundle: plain paths and file:// read from disk, http(s) through HttpClient; engine bundles can't be read here.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class WebLoader
    {
        static readonly HttpClient http = new HttpClient();

        static bool IsHttp(string url) => url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);

        // file:///C:/x → C:/x, file:///tmp/x → /tmp/x; a plain path is used as it is.
        static string LocalPath(string url)
        {
            if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return url;
            string p = url.Substring(7);
            if (p.Length > 2 && p[0] == '/' && p[2] == ':') p = p.Substring(1);
            if (!File.Exists(p) && p.Contains('%')) p = Uri.UnescapeDataString(p);
            return p;
        }

        internal static (byte[] data, string error) ReadLocal(string url)
        {
            string path = LocalPath(url);
            try { return (File.ReadAllBytes(path), null); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return (new byte[0], "Cannot read " + path + ": " + e.Message);
            }
        }

        internal static async Task<(byte[] data, string error)> Fetch(string url)
        {
            try
            {
                using HttpResponseMessage r = await http.GetAsync(url);
                if (!r.IsSuccessStatusCode) return (new byte[0], "HTTP/1.1 " + (int)r.StatusCode + " " + r.ReasonPhrase);
                return (await r.Content.ReadAsByteArrayAsync(), null);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException)
            {
                return (new byte[0], e.Message);
            }
        }

        // Null when the source is there: a file on disk, or a url answering with success (only the headers are read).
        internal static async Task<string> Probe(string url)
        {
            if (string.IsNullOrEmpty(url)) return "No url given";
            if (!IsHttp(url)) return File.Exists(LocalPath(url)) ? null : "file not found: " + LocalPath(url);
            try
            {
                using HttpResponseMessage r = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                return r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException)
            {
                return e.Message;
            }
        }

        internal static bool IsRemote(string url) => url != null && IsHttp(url);
    }

    // Files are read at once; a web download runs on a task and the coroutine waits until it is done.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        byte[] data = new byte[0];
        string failure;

        public WWW(string url)
        {
            this.url = url;
            if (!WebLoader.IsRemote(url)) Finish(WebLoader.ReadLocal(url ?? ""));
            else Task.Run(async () => Finish(await WebLoader.Fetch(url)));
        }

        void Finish((byte[] data, string error) result)
        {
            data = result.data;
            failure = result.error;
            done = true;
        }

        readonly string url;
        public override bool keepWaiting => !done;
        public string error => done ? failure : null;
        public byte[] bytes => done ? data : new byte[0];

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        // A new texture on every read, as the engine makes.
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

        public AudioClip GetAudioClip() => AudioClip.FromFile(bytes, Path.GetFileNameWithoutExtension(url ?? ""));

        public void Dispose() { }
    }

    public sealed class AssetBundle : Object
    {
        AssetBundle() { }

        // The engine's bundle format can't be read here, so every file answers as an unreadable bundle (null), with the engine's error.
        public static AssetBundle LoadFromFile(string path)
        {
            Debug.LogError(File.Exists(path) ? "Unable to read header from archive file: " + path : "Unable to open archive file: " + path);
            return null;
        }

        public bool isStreamedSceneAssetBundle => false;
        public string[] GetAllScenePaths() => new string[0];
        public T LoadAsset<T>(string name) where T : Object => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
