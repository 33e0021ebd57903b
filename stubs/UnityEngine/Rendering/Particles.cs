// Stand-in for Unity's ParticleSystem (main, emission and shape modules), its MinMaxCurve/MinMaxGradient and ParticleSystemRenderer: settings and play state; no particles are simulated.
namespace UnityEngine
{
    public enum ParticleSystemShapeType { Cone = 4 }
    public enum ParticleSystemRenderMode { Mesh = 4 }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }

        // The modules are views: a copy held by the caller writes straight through to its system.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startLifetime { get => ps.m_StartLifetime; set => ps.m_StartLifetime = value; }
            public MinMaxCurve startSpeed { get => ps.m_StartSpeed; set => ps.m_StartSpeed = value; }
            public MinMaxCurve startSize { get => ps.m_StartSize; set => ps.m_StartSize = value; }
            public MinMaxCurve startRotation { get => ps.m_StartRotation; set => ps.m_StartRotation = value; }
            public MinMaxCurve gravityModifier { get => ps.m_GravityModifier; set => ps.m_GravityModifier = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.m_RateOverTime; set => ps.m_RateOverTime = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public ParticleSystemShapeType shapeType { get => ps.m_ShapeType; set => ps.m_ShapeType = value; }
            public float angle { get => ps.m_Angle; set => ps.m_Angle = value; }
            public float radius { get => ps.m_Radius; set => ps.m_Radius = value; }
        }

        MinMaxCurve m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f, m_StartRotation = 0f, m_GravityModifier = 0f, m_RateOverTime = 10f;
        MinMaxGradient m_StartColor = Color.white;
        ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        float m_Angle = 25f, m_Radius = 1f;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        // A new system plays from its creation (the engine's play-on-awake default) and loops (the engine's default) until stopped.
        [System.NonSerialized] bool playing = true;
        public bool isPlaying => playing;

        // No particles are simulated, so a looping system's playback position changes nothing here.
        public float time { set { } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        // There are no live particles to remove: the play state is untouched, as in the engine.
        public void Clear() { }
    }
}
