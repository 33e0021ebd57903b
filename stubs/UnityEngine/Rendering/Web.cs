// Stand-in for Unity's WWW, UnityWebRequest (+download handlers) and AssetBundle: plain paths and file:// read from disk, http(s) through HttpClient; engine bundles can't be read here.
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

        // code: the HTTP status for a web answer, 0 for a file; -1 when nothing answered.
        internal static (byte[] data, string error, long code) ReadLocal(string url)
        {
            string path = LocalPath(url);
            try { return (File.ReadAllBytes(path), null, 0); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return (new byte[0], "Cannot read " + path + ": " + e.Message, -1);
            }
        }

        internal static async Task<(byte[] data, string error, long code)> Fetch(string url, int timeoutSeconds = 0)
        {
            if (url == null) return (new byte[0], "No url given", -1);
            if (!IsHttp(url)) return ReadLocal(url);
            try
            {
                using var cts = new System.Threading.CancellationTokenSource();
                if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                using HttpResponseMessage r = await http.GetAsync(url, cts.Token);
                if (!r.IsSuccessStatusCode) return (new byte[0], "HTTP/1.1 " + (int)r.StatusCode + " " + r.ReasonPhrase, (long)r.StatusCode);
                return (await r.Content.ReadAsByteArrayAsync(), null, (long)r.StatusCode);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException)
            {
                return (new byte[0], e is TaskCanceledException ? "Request timeout" : e.Message, -1);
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

        void Finish((byte[] data, string error, long code) result)
        {
            data = result.data;
            failure = result.error;
            done = true;
        }

        public string url { get; }
        public bool isDone => done;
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

namespace UnityEngine.Networking
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    // The download runs on a task from SendWebRequest(); the returned operation is done when it has finished.
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        volatile bool done;
        string failure;

        public UnityWebRequest(string url) { this.url = url; method = "GET"; }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => done;
        public string error => done ? failure : null;
        public long responseCode { get; private set; }
        public Result result { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation(this);
            Task.Run(async () =>
            {
                var (data, error, code) = await WebLoader.Fetch(url, timeout);
                responseCode = Math.Max(code, 0);
                result = error == null ? Result.Success : code > 0 ? Result.ProtocolError : Result.ConnectionError;
                failure = error;
                downloadHandler?.Receive(data);
                done = true;
            });
            return op;
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
        public override bool isDone => webRequest.isDone;
    }

    public abstract class DownloadHandler : IDisposable
    {
        byte[] received = new byte[0];
        public byte[] data => received;
        public string text => Encoding.UTF8.GetString(received);
        internal void Receive(byte[] bytes) { received = bytes; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    // Texture and clip objects are made on first read (the caller's thread), not on the download task.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D made;
        public Texture2D texture
        {
            get
            {
                if (made != null || data.Length == 0) return made;
                var tex = new Texture2D(2, 2);
                return made = tex.LoadImage(data) ? tex : null;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string clipName;
        AudioClip made;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { clipName = Path.GetFileNameWithoutExtension(url ?? ""); }
        public AudioClip audioClip => made != null || data.Length == 0 ? made : made = AudioClip.FromFile(data, clipName);
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}
