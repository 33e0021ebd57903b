// Stand-in for Unity's VideoPlayer: routing settings and play state; Prepare() checks that the url can be reached, no frame is decoded.
namespace UnityEngine.Video
{
    public enum VideoSource { Url = 1 }
    public enum VideoRenderMode { MaterialOverride = 3 }
    public enum VideoAudioOutputMode { AudioSource = 1 }

    public sealed class VideoPlayer : Behaviour
    {
        public VideoSource source { get; set; }
        public string url { get; set; } = "";
        public VideoRenderMode renderMode { get; set; }
        public Renderer targetMaterialRenderer { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public ushort controlledAudioTrackCount { get; set; }
        bool[] trackEnabled = new bool[0];
        AudioSource[] trackTargets = new AudioSource[0];

        [System.NonSerialized] volatile bool prepared;
        [System.NonSerialized] volatile string failure;
        [System.NonSerialized] bool preparing, playing;
        [System.NonSerialized] int prepareId;

        // A failed preparation is reported (once) when the player is next asked, on the caller's thread.
        public bool isPrepared
        {
            get
            {
                string f = failure;
                if (f != null) { failure = null; preparing = false; Debug.LogError("VideoPlayer cannot play url " + url + ": " + f); }
                return prepared;
            }
        }
        public bool isPlaying => playing && isPrepared;

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { Grow(trackIndex); trackEnabled[trackIndex] = enabled; }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { Grow(trackIndex); trackTargets[trackIndex] = source; }
        public AudioSource GetTargetAudioSource(ushort trackIndex) => trackIndex < trackTargets.Length ? trackTargets[trackIndex] : null;
        void Grow(int index)
        {
            if (index < trackEnabled.Length) return;
            System.Array.Resize(ref trackEnabled, index + 1);
            System.Array.Resize(ref trackTargets, index + 1);
        }

        // Prepared once the source is found (a file on disk or a url that answers); a failure is logged and it stays unprepared.
        public void Prepare()
        {
            if (prepared || preparing) return;
            preparing = true;
            int id = ++prepareId;
            string target = url;
            System.Threading.Tasks.Task.Run(async () =>
            {
                string error = await WebLoader.Probe(target);
                if (id != prepareId) return;
                if (error == null) { prepared = true; preparing = false; }
                else failure = error;
            });
        }

        public void Play()
        {
            Prepare();
            playing = true;
        }

        // Stopping releases what Prepare() set up, as the engine does.
        public void Stop()
        {
            playing = false;
            prepared = preparing = false;
            failure = null;
            prepareId++;
        }
    }
}
