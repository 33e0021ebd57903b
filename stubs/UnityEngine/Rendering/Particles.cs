// Stand-in for Unity's ParticleSystem (main, emission and shape modules), its MinMaxCurve/MinMaxGradient and ParticleSystemRenderer: settings and play state in game time; no particles are simulated.
namespace UnityEngine
{
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, ConeVolume = 7, Circle = 10, Rectangle = 18 }
    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }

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
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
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
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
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
        float m_Duration = 5f;
        bool m_Loop = true;
        ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        float m_Angle = 25f, m_Radius = 1f;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        // Play state in game time; a new system plays from its creation (the engine's play-on-awake default).
        [System.NonSerialized] bool playing = true;
        [System.NonSerialized] float startTime = Time.time;

        // Emission runs for duration (forever when looping) and the last particles live on for startLifetime.
        public bool isPlaying => playing && (m_Loop || Time.time - startTime < m_Duration + m_StartLifetime.constant);

        public float time
        {
            get { float e = Time.time - startTime; return !playing ? 0f : m_Loop && m_Duration > 0f ? e % m_Duration : System.Math.Min(e, m_Duration); }
            set { startTime = Time.time - value; }
        }

        public void Play() { if (!isPlaying) { playing = true; startTime = Time.time; } }
        public void Stop() { playing = false; }
        // There are no live particles to remove: the play state is untouched, as in the engine.
        public void Clear() { }
    }
}
