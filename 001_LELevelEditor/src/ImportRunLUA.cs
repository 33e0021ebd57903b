/*
 * Holds the settings and component references that go with a Lua script on an object: the kind of
 * value it returns, whether and how often it runs, the script text, line points and the components
 * it may touch. It has no methods, so all behaviour lies with code that reads these public fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

public class ImportRunLUA : MonoBehaviour
{
    /// <summary>
    /// Zero is Void, the first member of outputType.
    /// </summary>
    [SerializeField] public outputType m_DataType = 0;
    [SerializeField] public bool RunScript = false;
    [SerializeField] public bool RunEveryInterval = false;
    public float waitTime = 0;
    
    
    [Header("Components")]
    [SerializeField] public AudioSource m_AudioSource = null;
    [SerializeField] public Animator m_Animator = null;
    [SerializeField] public MeshRenderer m_Mesh = null;
    [SerializeField] public SpriteRenderer m_Sprite = null;
    [SerializeField] public Collider m_Collider = null;
    [SerializeField] public Rigidbody m_Rigidbody = null;
    [SerializeField] public ParticleSystem m_Particles = null;
    [SerializeField] public TrailRenderer m_Trail = null;
    [SerializeField] public Light m_Light = null;
    [SerializeField] public GameObject m_TextObj = null;
    [SerializeField] public TextMesh m_Text = null;
    [SerializeField] public Camera m_Camera = null;
    [SerializeField] public VideoPlayer m_Video = null;
    [SerializeField] public LineRenderer m_Line = null;

    /// <summary>
    /// Shown in the Inspector as a text box 10 to 15 lines high.
    /// </summary>
    [SerializeField] [TextArea(10,15)] public string script = "";
    [SerializeField] public bool m_RunInLevelEditor = false;
    [SerializeField] public float RunInterval = 3;
    public List<Vector3> m_LinePoints = new List<Vector3>();

    public enum outputType
    {
        Void,
        Number,
        Text,
        Bool,
        Vector3,
        Vector2
    };
}
