/*
 * Attaches a MoonSharp Lua script to a scene object and drives it from Unity's lifecycle. Awake
 * builds one Lua state with the global obj, fills missing component references and finds shared
 * browsers by tag. Start, Update and LateUpdate then run the script text once per request,
 * according to its --!FIRST or --!LAST marker. Physics, click, render and message callbacks are
 * forwarded to Lua functions such as onTriggerEnter or onFrameTick when the script text names
 * them. Update also moves the object along tagged waypoints and carries it in a VR hand. The
 * remaining methods load images, audio, video, glTF models, archives, skies and materials from a
 * URL, the current save folder or the data folder through coroutines.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.Networking;
using MoonSharp.Interpreter;
using LightBuzz.Archiver;

using UnityEngine.SceneManagement;
using UnityEngine.XR;

using ZenFulcrum.EmbeddedBrowser;
using LE_LevelEditor.Example;
using PolyToolkit;
using Siccity.GLTFUtility;

public class RunLUA : MonoBehaviour {

    /// <summary>
    /// Name passed to other objects' Lua onDrawShapes as the camera name when this object carries
    /// the camera being rendered; see customPostRender.
    /// </summary>
    [SerializeField] public string editorName = "";

    /// <summary>
    /// Chooses how ExecuteScript converts the script's return value when inspector results are
    /// requested; SetType changes it and clears every stored result.
    /// </summary>
    [SerializeField] public outputType m_DataType;
    public enum outputType
    {
        Void,
        Number,
        Text,
        Bool,
        Vector3,
        Vector2
    }

    /// <summary>
    /// Lua source run by ExecuteScript. Its text is also searched with Contains for the --!FIRST
    /// and --!LAST markers and for event names such as onClick( before each event is dispatched, so
    /// a handler written with a space before the bracket is not called.
    /// </summary>
    [SerializeField] [TextArea(10,15)] public string script = "";
    /// <summary>
    /// Text form of the last inspector result; for vectors it keeps the raw returned string even
    /// when that string has too few comma parts to parse.
    /// </summary>
    [SerializeField] [TextArea(3, 5)] private string debugOuput = "";

    /// <summary>
    /// Run request flag. It is set here in the inspector, by TriggerRun, by the interval timer or
    /// by GetScriptText, and set back to false by Start, Update or LateUpdate once the script has
    /// been executed.
    /// </summary>
    [SerializeField] public bool RunScript;

    /// <summary>
    /// When true, Update raises RunScript every RunInterval seconds; Update switches it off for
    /// good when running in the level editor without m_RunInLevelEditor.
    /// </summary>
    [SerializeField] public bool RunEveryInterval;
    [SerializeField] public float RunInterval = 3;
    /// <summary>
    /// Seconds accumulated toward RunInterval; reset to 0 each time the interval fires.
    /// </summary>
    public float waitTime;

    /// <summary>
    /// Single Lua state for this component. Every run of the script, every waypoint arrival script
    /// and every event call share its globals, so values set by one run persist into the next.
    /// </summary>
    private Script actScript;

    [SerializeField] public bool m_RunInLevelEditor;

    private string helpArea = "";

    /// <summary>
    /// Results of the last inspector-mode ExecuteScript, read through the GetResult methods;
    /// ClearResults and SetType reset them all to zero, empty or false.
    /// </summary>
    private float result;
    private int resultInt;
    private string resultText = "";
    private bool resultBool;
    private Vector3 resultVec3 = new Vector3(0, 0, 0);
    private Vector2 resultVec2 = new Vector2(0, 0);

    [SerializeField] [HideInInspector] public Dictionary<string, string> storedStrings = new Dictionary<string, string>();
    [SerializeField] [HideInInspector] public Dictionary<string, float> storedNumbers = new Dictionary<string, float>();
    [SerializeField] [HideInInspector] public Dictionary<string, bool> storedBools = new Dictionary<string, bool>();
    /// <summary>
    /// Timers advanced once per frame in Update through LuaTimer.increment, which receives this
    /// component.
    /// </summary>
    [SerializeField] [HideInInspector] public Dictionary<string, LuaTimer> storedTimers = new Dictionary<string, LuaTimer>();
    /// <summary>
    /// Tag handlers checked on contact: entries with onTrigger true react to trigger entries, the
    /// others to collision entries.
    /// </summary>
    [SerializeField] [HideInInspector] public Dictionary<string, IfTagDo> tagScripts = new Dictionary<string, IfTagDo>();
    [SerializeField] public List<GameObject> storedObjs = new List<GameObject>();
    [SerializeField] public List<int> storedIndexes = new List<int>();

    /// <summary>
    /// Objects currently touching, in arrival order; entries are appended on enter and removed on
    /// exit. Destroyed objects become null entries that are skipped when matching but still occupy
    /// an index.
    /// </summary>
    [SerializeField] public List<GameObject> collideObjects = new List<GameObject>();
    [SerializeField] public List<GameObject> triggerObjects = new List<GameObject>();

    /// <summary>
    /// Index into collideObjects of the object from the latest collision enter, or -1 after any
    /// collision exit; lastTriggerObj does the same for triggerObjects.
    /// </summary>
    public int lastCollideObj = -1;
    public int lastTriggerObj = -1;

    [Header("Components")]
    [SerializeField] public AudioSource m_AudioSource;
    [SerializeField] public Animator m_Animator;
    [SerializeField] public MeshRenderer m_Mesh;
    [SerializeField] public SpriteRenderer m_Sprite;
    [SerializeField] public Collider m_Collider;
    [SerializeField] public Rigidbody m_Rigidbody;
    [SerializeField] public ParticleSystem m_Particles;
    [SerializeField] public TrailRenderer m_Trail;
    [SerializeField] public Light m_Light;
    [SerializeField] public GameObject m_TextObj;
    [SerializeField] public TextMesh m_Text;
    /// <summary>
    /// Browsers shared across the scene, located in Awake by tag on a holder object's child named
    /// Browser rather than on this object.
    /// </summary>
    [SerializeField] public Browser m_WebBrowser2D;
    [SerializeField] public Browser m_WebBrowser3D;
    [SerializeField] public Browser m_WebBrowserVR;
    [SerializeField] public Browser m_WebBrowserHidden;
    [SerializeField] public Browser scriptEditor;
    [SerializeField] public Camera m_Camera;
    [SerializeField] public VideoPlayer m_Video;
    [SerializeField] public LineRenderer m_Line;
    /// <summary>
    /// Accessories among this object's descendants, keyed by lower-cased accessoryName; the first
    /// one registered under a name is kept.
    /// </summary>
    [SerializeField] public Dictionary<string, Accessory> myAccessories = new Dictionary<string, Accessory>();

    /// <summary>
    /// Filled when this object is itself a waypoint; followers read it through
    /// GetComponent&lt;RunLUA&gt;() on objects tagged Waypoint.
    /// </summary>
    [SerializeField] public WaypointData m_Waypoint = new WaypointData();
    /// <summary>
    /// Path-following state; Update moves the object only while isActive is set.
    /// </summary>
    [SerializeField] public PathFollower m_Follower = new PathFollower();
    public List<Vector3> m_LinePoints = new List<Vector3>();

    /// <summary>
    /// While m_VRGrab is true, m_VRHand selects the holding hand: 1 for the left, 2 for the right,
    /// and any other value releases the object.
    /// </summary>
    public bool m_VRGrab;
    public int m_VRHand;
    private GameObject leftHand;
    private GameObject rightHand;
    /// <summary>
    /// True while parented to a hand; wasKinematic holds the Rigidbody setting to restore on
    /// release.
    /// </summary>
    private bool inGrab;
    private bool wasKinematic;
    /// <summary>
    /// Hand velocity from the latest held frame in units per second, applied to the Rigidbody on
    /// release so the object keeps the hand's motion.
    /// </summary>
    private Vector3 handVelocity = new Vector3(0, 0, 0);
    private Vector3 handLastPos = new Vector3(0, 0, 0);

    /// <summary>
    /// Started in Awake and stopped in OnDisable and OnDestroy when assigned.
    /// </summary>
    public WebCamTexture webcamTexture;

    /// <summary>
    /// True until the script has been run once by Start, Update or LateUpdate.
    /// </summary>
    public bool firstRun = true;

    [SerializeField] public List<AnimationClip> m_LegacyClips = new List<AnimationClip>();
    public AnimatorStateInfo m_A;
    /// <summary>
    /// Keeps an editor camera enabled even without a target texture; see LateUpdate.
    /// </summary>
    [SerializeField] public bool isMirror;
    [SerializeField] public Animation m_LegacyAnim;

    public RuntimeGizmoController runtimeGizmos;
    /// <summary>
    /// Markers found by tag in OnEnable; a non-null isEditor means the level editor scene is
    /// loaded, and isGame supplies theGame.
    /// </summary>
    private GameObject isEditor;
    private GameObject isGame;
    public RealGame theGame;
    /// <summary>
    /// Copy of the current target waypoint's wait times, junction flag, arrival script and exit
    /// paths, taken when the target is chosen so the arrival and junction logic read only this copy
    /// afterwards.
    /// </summary>
    private WaypointData copyData = new WaypointData();
    /// <summary>
    /// Object exposed to Lua as the global obj; it holds a reference back to this component.
    /// </summary>
    private InData myData;
    /// <summary>
    /// Seconds left before the next waypoint search after a search that found no target; searches
    /// repeat at most every 3 seconds.
    /// </summary>
    private float pathCooldown;

    /* START HELPER FUNCTIONS */
    public void destroySelf()
    {
        // Destroying the GameObject runs OnDisable and OnDestroy below for this component.
        Destroy(gameObject);
    }

    /// <summary>
    /// Undoes OnEnable: gives Lua onDestroy a chance to run, hides the separate text object, stops
    /// the webcam, leaves every variable group and unsubscribes customPostRender so a disabled
    /// object is not called for each camera render.
    /// </summary>
    void OnDisable()
    {
        // Any exception from the Lua call is swallowed by the empty catch, so the rest of the
        // teardown always runs.
        try
        {
            if (script != "" && script.Contains("onDestroy()"))
            {
                actScript.Call(actScript.Globals["onDestroy"]); //special event here
            }
        }
        catch { }

        if (m_TextObj != null)
        {
            // The label is a separate root object, so it is not disabled with this one and must be
            // hidden here.
            if (m_TextObj.activeSelf) m_TextObj.SetActive(false);
        }

        if (webcamTexture != null)
        {
            webcamTexture.Stop();
        }

        LevelHandler.removeFromAllGroups(this);

        Camera.onPostRender -= customPostRender;
    }

    /// <summary>
    /// Same sequence as OnDisable, except the text object is destroyed rather than hidden, since
    /// nothing else in this class removes it.
    /// </summary>
    void OnDestroy()
    {
        try
        {
            if (script != "" && script.Contains("onDestroy()"))
            {
                actScript.Call(actScript.Globals["onDestroy"]); //special event here
            }
        }
        catch { }

        if (m_TextObj != null)
        {
            Destroy(m_TextObj);
        }

        if (webcamTexture != null)
        {
            webcamTexture.Stop();
        }

        LevelHandler.removeFromAllGroups(this);
    }

    private void Awake()
    {
        // Registers the assembly's MoonSharp user-data types so objects of those types can be
        // passed into Lua, such as the obj global set below.
        UserData.RegisterAssembly();

        // Every instance starts released from any hand.
        m_VRHand = 0;
        inGrab = false;
        handVelocity = new Vector3(0, 0, 0);
        handLastPos = new Vector3(0, 0, 0);
        leftHand = null;
        rightHand = null;

        if (webcamTexture != null)
        {
            webcamTexture.Play();
        }

        // Each component owns its own Lua state, so script globals are not shared between objects
        // through it.
        actScript = new Script(); //set LUA script handler
        myData = new InData();
        myData.myScript = this;
        actScript.Globals["obj"] = myData; //Lua can reference itself

        // Shapes drawing settings are static, so every instance sets the same modes for all Shapes
        // drawing in the scene.
        Shapes.Draw.BlendMode = Shapes.ShapesBlendMode.Opaque;
        Shapes.Draw.LineGeometry = Shapes.LineGeometry.Volumetric3D;
        Shapes.Draw.DiscGeometry = Shapes.DiscGeometry.Flat2D;

        /*register components if missing*/
        if (m_AudioSource == null)
        {
            m_AudioSource = GetComponent<AudioSource>();
        }
        if (m_Animator == null)
        {
            m_Animator = GetComponent<Animator>();
        }
        if (m_Mesh == null)
        {
            m_Mesh = GetComponent<MeshRenderer>();
        }
        if (m_Collider == null)
        {
            m_Collider = GetComponent<Collider>();
        }
        if (m_Rigidbody == null)
        {
            m_Rigidbody = GetComponent<Rigidbody>();
        }
        if (m_Sprite == null)
        {
            m_Sprite = GetComponent<SpriteRenderer>();
        }
        if (m_Particles == null)
        {
            m_Particles = GetComponent<ParticleSystem>();
        }
        if (m_Trail == null)
        {
            m_Trail = GetComponent<TrailRenderer>();
        }
        if (m_Light == null)
        {
            m_Light = GetComponent<Light>();
        }
        if (m_Line == null)
        {
            m_Line = GetComponent<LineRenderer>();
        }
        if (paintDecal == null)
        {
            // Placeholder decal until LoadDecal replaces it; customPaintDecal stays false, so
            // LoadDecal does not destroy this placeholder.
            paintDecal = new Texture2D(32, 32);
        }
        if (m_TextObj == null)
        {
            // The label is a root object placed 2 units above this one; CopyPosition is pointed at
            // this object with the same 2-unit offset, and without a parent the label does not
            // take on this object's rotation or scale.
            m_TextObj = new GameObject();
            m_TextObj.name = gameObject.name + " (Text)";
            m_TextObj.transform.position = transform.position + new Vector3(0, 2, 0);
            m_TextObj.transform.parent = null;
            FaceTo txtFaceto = m_TextObj.AddComponent<FaceTo>();
            txtFaceto.flipYaw(true);
            txtFaceto.lateUpdate(true);
            CopyPosition txtCopy = m_TextObj.AddComponent<CopyPosition>();
            txtCopy.setTarget(gameObject);
            txtCopy.setOffset(new Vector3(0, 2, 0));
            txtCopy.setLateUpdate(false);
            m_Text = m_TextObj.AddComponent<TextMesh>();
            if (m_Text != null)
            {
                m_Text.fontSize = 32;
                m_Text.characterSize = 0.1f;
                m_Text.anchor = TextAnchor.MiddleCenter;
                m_Text.alignment = TextAlignment.Center;

                // If the shader is not found the font keeps its own shader. The change is made on
                // the font's material, which every TextMesh using that font renders with.
                Shader textShader = Shader.Find("GUI/3D Text Shader - Cull Back");
                if (textShader != null)
                {
                    m_Text.font.material.shader = textShader;
                }

                m_TextObj.AddComponent<CopyTextColor>();
            }
        }
        else
        {
            // An assigned text object is reused; only a missing TextMesh is added and set up the
            // same way as above.
            m_Text = m_TextObj.GetComponent<TextMesh>();
            if (m_Text == null)
            {
                /*add text component if missing*/
                m_Text = m_TextObj.AddComponent<TextMesh>();
                if (m_Text != null)
                {
                    m_Text.fontSize = 32;
                    m_Text.characterSize = 0.1f;
                    m_Text.anchor = TextAnchor.MiddleCenter;
                    m_Text.alignment = TextAlignment.Center;

                    Shader textShader = Shader.Find("GUI/3D Text Shader - Cull Back");
                    if (textShader != null)
                    {
                        m_Text.font.material.shader = textShader;
                    }

                    m_TextObj.AddComponent<CopyTextColor>();
                }
            }
        }
        if (m_WebBrowser2D == null)
        {
            // Each browser is looked up only while unassigned: the tagged holder must have a
            // direct child named Browser carrying the Browser component, otherwise the reference
            // stays null.
            GameObject obj = GameObject.FindWithTag("Web2D");

            if (obj != null)
            {
                Transform tr = obj.transform.Find("Browser");
                if (tr != null)
                {
                    m_WebBrowser2D = tr.gameObject.GetComponent<Browser>();
                }
            }
        }
        if (m_WebBrowser3D == null)
        {
            GameObject obj = GameObject.FindWithTag("Web3D");

            if (obj != null)
            {
                Transform tr = obj.transform.Find("Browser");
                if (tr != null)
                {
                    m_WebBrowser3D = tr.gameObject.GetComponent<Browser>();
                }
            }
        }
        if (m_WebBrowserVR == null)
        {
            GameObject obj = GameObject.FindWithTag("WebVR");

            if (obj != null)
            {
                Transform tr = obj.transform.Find("Browser");
                if (tr != null)
                {
                    m_WebBrowserVR = tr.gameObject.GetComponent<Browser>();
                }
            }
        }
        if (m_WebBrowserHidden == null)
        {
            GameObject obj = GameObject.FindWithTag("WebEmbed");

            if (obj != null)
            {
                Transform tr = obj.transform.Find("Browser");
                if (tr != null)
                {
                    m_WebBrowserHidden = tr.gameObject.GetComponent<Browser>();
                }
            }
        }
        if (scriptEditor == null)
        {
            GameObject obj = GameObject.FindWithTag("WebScript");

            if (obj != null)
            {
                Transform tr = obj.transform.Find("Browser");
                if (tr != null)
                {
                    scriptEditor = tr.gameObject.GetComponent<Browser>();
                }
            }
        }
        if (m_Camera == null)
        {
            m_Camera = GetComponent<Camera>();
        }
        if (m_Video == null)
        {
            m_Video = GetComponent<VideoPlayer>();
        }
        if (GetComponent<ObjUID>() == null)
        {
            /*if no uid, add it*/
            ObjUID uidTag = gameObject.AddComponent<ObjUID>();
            // -1 marks an object without an assigned id, the same value the trigger and collision
            // events report when no ObjUID is found.
            uidTag.myUID = -1;
        }
        if (runtimeGizmos == null)
        {
            GameObject obj = GameObject.FindWithTag("RuntimeGizmos");

            if (obj != null)
            {
                runtimeGizmos = obj.GetComponent<RuntimeGizmoController>();
            }
        }
        // Instance IDs differ when the assigned collider lives on another object, such as a child;
        // an existing PointToRunLua there is reused and repointed at this instance.
        if (m_Collider != null && m_Collider.gameObject.GetInstanceID() != gameObject.GetInstanceID())
        {
            /*if registered collider isn't an object, then you have to apply collision events to that collider gameobject instead*/
            /*if parent exists, pass to parent*/
            PointToRunLua passScript = m_Collider.gameObject.GetComponent<PointToRunLua>();
            if (passScript == null)
            {
                passScript = m_Collider.gameObject.AddComponent<PointToRunLua>();
            }
            if (passScript != null)
            {
                passScript.myRunLua = this;
            }
        }

        //new handling for variable groups, auto add to All
        LevelHandler.addToGroup("ALL", this);
    }
    /// <summary>
    /// Runs a pending script early only if it carries --!FIRST; other pending scripts wait for
    /// Update or LateUpdate. Start comes before this object's first Update, so a --!FIRST script
    /// runs before any frame logic of its own object.
    /// </summary>
    private void Start()
    {
        // Accessories are collected once here; children added later are not registered by this
        // call.
        checkChildren(transform);

        //always run "--!FIRST" scripts before anything else!
        if (RunScript)
        {
            if (script != "")
            {
                if (script.Contains("--!FIRST"))
                {
                    // theGame is resolved here because Update has not run yet and a --!FIRST
                    // script may need it; isGame was already set by OnEnable, which runs before
                    // Start.
                    if (theGame == null)
                    {
                        /*store game via tag*/
                        if (isGame != null)
                        {
                            theGame = isGame.GetComponent<RealGame>();
                        }
                    }

                    ExecuteScript(script);
                    firstRun = false;
                    RunScript = false;
                }
            }
        }
    }

    /// <summary>
    /// Walks all descendants depth first; only children tagged Accessory with an Accessory
    /// component are registered, and the children of every child are searched as well.
    /// </summary>
    void checkChildren(Transform t)
    {
        /*register accessories and other childrenbull shit*/
        foreach (Transform child in t)
        {
            if (child.tag == "Accessory")
            {
                Accessory acc = child.gameObject.GetComponent<Accessory>();
                if (acc != null) registerAccessory(acc);
            }

            if (child.childCount > 0) checkChildren(child);
        }
    }

    /// <summary>
    /// Keys are lower-cased, so Hat and hat collide and the later one is ignored.
    /// </summary>
    private void registerAccessory(Accessory acc)
    {
        if (!myAccessories.ContainsKey(acc.accessoryName.ToLower()))
        {
            myAccessories.Add(acc.accessoryName.ToLower(), acc);
        }
    }

    void OnEnable()
    {
        // Particles restart from an empty state each time the object is enabled.
        if (m_Particles != null)
        {
            m_Particles.Clear();
            m_Particles.time = 0;
            m_Particles.Play();
        }

        // Tag lookups are cached and retried only while still null, because FindWithTag only
        // returns active objects.
        if (isEditor == null)
        {
            /*get tag*/
            GameObject obj = GameObject.FindWithTag("IsEditor");
            if (obj != null)
            {
                isEditor = obj;
            }
        }

        if (isGame == null)
        {
            /*get tag*/
            GameObject obj = GameObject.FindWithTag("RealGame");
            if (obj != null)
            {
                isGame = obj;
            }
        }

        if (m_TextObj != null)
        {
            // Shows the label again after OnDisable hid it.
            if (!m_TextObj.activeInHierarchy) m_TextObj.SetActive(true);
        }

        //new handling for variable groups, auto add to All
        LevelHandler.addToGroup("ALL", this);

        // Added here and removed in OnDisable, so each enable and disable pair adds and removes
        // exactly one handler.
        Camera.onPostRender += customPostRender;
    }

    /// <summary>
    /// Called after each camera renders, for every camera in the scene. Lua onDrawShapes receives
    /// the rendering camera's editorName when that camera has a RunLUA and the string Camera
    /// otherwise, so a script can choose what to draw for each camera.
    /// </summary>
    void customPostRender(Camera cam)
    {
        try
        {
            if (script != null && script.Contains("onDrawShapes("))
            {
                string curCam = "Camera";
                RunLUA camCheck = cam.gameObject.GetComponent<RunLUA>();
                if (camCheck != null) curCam = camCheck.editorName;
                actScript.Call(actScript.Globals["onDrawShapes"], curCam); //special event here
            }
        }
        catch { }
    }

    // Update is called once per frame
    void Update()
    {
        // Retried every frame until a RealGame component is found on the tagged object.
        if (theGame == null)
        {
            /*check now just in case*/
            if (isGame != null)
            {
                theGame = isGame.GetComponent<RealGame>();
            }
        }

        // waitTime counts seconds, and the frame that reaches RunInterval resets it without adding
        // that frame's time. With RunInterval 3 at 60 frames per second a run is requested about
        // every 180 frames; a RunInterval of 0 or less never triggers.
        if (RunEveryInterval)
        {
            //if RunInterval is greater than waitTime, then waitTime++
            if (waitTime >= RunInterval && RunInterval > 0)
            {
                waitTime = 0;
                RunScript = true;
            }
            else
            {
                waitTime += 1 * Time.deltaTime;
            }
        }

        // Placed after the interval block, so a request raised this frame is cancelled at once in
        // the editor; RunEveryInterval stays off even if m_RunInLevelEditor is set later.
        if (isEditor != null && !m_RunInLevelEditor)
        {
            RunScript = false;
            if (RunEveryInterval) RunEveryInterval = false;
        }

        // Scripts marked "--!LAST" are held for LateUpdate, which clears RunScript and firstRun
        // for them.
        if (RunScript && !script.Contains("--!LAST"))
        {
            if (script != "")
            {
                if (!script.Contains("--!LAST"))
                {
                    ExecuteScript(script);
                }
            }
            // Cleared even when the script is empty, so a request with no text is simply dropped.
            firstRun = false;
            RunScript = false;
        }

        //increment any timers in scripts
        foreach (KeyValuePair<string, LuaTimer> timer in storedTimers)
        {
            // Every timer advances each frame, including in the level editor. The dictionary is
            // being enumerated here, so adding or removing timers from inside increment would
            // throw.
            timer.Value.increment(this);
        }

        if (myData != null)
        {
            myData.clearNullStored();
        }

        if (m_Follower != null)
        {
            // Waypoint following in three phases per frame: find a target when there is none, move
            // toward it, then wait and choose the next point number. A waypoint is an object
            // tagged Waypoint whose RunLUA has an active m_Waypoint with the follower's pathNo.
            if (m_Follower.isActive)
            {
                /*subfunction for path following*/
                if (m_Follower.targetPoint == null)
                {
                    // A search that finds nothing waits 3 seconds before retrying; after a target
                    // is reached pathCooldown is 0, so the next search runs on the following
                    // frame.
                    if (pathCooldown <= 0)
                    {
                        GameObject[] pts = GameObject.FindGameObjectsWithTag("Waypoint");
                        // Random mode picks uniformly among the path's active points other than
                        // currPoint and adopts the chosen point's number as currPoint, so the
                        // later step of plus or minus one only changes which number the next pick
                        // excludes and what the junction checks see.
                        if (m_Follower.moveRandom)
                        {
                            /*if we prefer to move randomly, then run this code*/
                            List<GameObject> possibleTargets = new List<GameObject>();
                            foreach (GameObject pt in pts)
                            {
                                RunLUA script = pt.GetComponent<RunLUA>();
                                if (script != null)
                                {
                                    WaypointData waypoint = script.m_Waypoint;
                                    if (waypoint != null)
                                    {
                                        if (waypoint.isActive && waypoint.pathNo == m_Follower.pathNo && waypoint.pointNo != m_Follower.currPoint)
                                        {
                                            possibleTargets.Add(pt);
                                        }
                                    }
                                }
                            }

                            if (possibleTargets.Count > 0)
                            {
                                // The int overload of Random.Range excludes its upper bound, so
                                // the index runs from 0 to Count-1.
                                GameObject pickTarget = possibleTargets[UnityEngine.Random.Range(0, possibleTargets.Count)];
                                RunLUA script = pickTarget.GetComponent<RunLUA>();
                                if (script != null)
                                {
                                    WaypointData waypoint = script.m_Waypoint;
                                    if (waypoint != null && waypoint.isActive)
                                    {
                                        m_Follower.currPoint = waypoint.pointNo;
                                        m_Follower.targetPoint = pickTarget;
                                        copyData.minWait = waypoint.minWait;
                                        copyData.maxWait = waypoint.maxWait;
                                        copyData.isJunction = waypoint.isJunction;
                                        copyData.arriveScript = waypoint.arriveScript;
                                        copyData.endPathsFwd.Clear();
                                        copyData.endPathsBak.Clear();
                                        foreach (int num in waypoint.endPathsFwd)
                                        {
                                            copyData.endPathsFwd.Add(num);
                                        }
                                        foreach (int num in waypoint.endPathsBak)
                                        {
                                            copyData.endPathsBak.Add(num);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            /*just get the next one in line*/
                            foreach (GameObject pt in pts)
                            {
                                RunLUA script = pt.GetComponent<RunLUA>();
                                if (script != null)
                                {
                                    WaypointData waypoint = script.m_Waypoint;
                                    if (waypoint != null)
                                    {
                                        // Sequential mode needs an active waypoint whose pointNo
                                        // equals currPoint; when none exists, as past the end of a
                                        // path, the follower stays still and the search repeats
                                        // every 3 seconds.
                                        if (waypoint.isActive && waypoint.pathNo == m_Follower.pathNo && waypoint.pointNo == m_Follower.currPoint)
                                        {
                                            m_Follower.targetPoint = pt;
                                            copyData.minWait = waypoint.minWait;
                                            copyData.maxWait = waypoint.maxWait;
                                            copyData.isJunction = waypoint.isJunction;
                                            copyData.arriveScript = waypoint.arriveScript;
                                            copyData.endPathsFwd.Clear();
                                            copyData.endPathsBak.Clear();
                                            foreach (int num in waypoint.endPathsFwd)
                                            {
                                                copyData.endPathsFwd.Add(num);
                                            }
                                            foreach (int num in waypoint.endPathsBak)
                                            {
                                                copyData.endPathsBak.Add(num);
                                            }
                                            // Stops at the first match, so duplicate point numbers
                                            // on one path resolve to whichever the tag search
                                            // returns first.
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        pathCooldown = 3;
                    }
                    else
                    {
                        pathCooldown -= 1 * Time.deltaTime;
                    }
                }
                else
                {
                    pathCooldown = 0; //if you got a target point, you don't need to wait
                }
                if (m_Follower.targetPoint != null)
                {
                    /*reset any remaining wait times*/
                    pathCooldown = 0;

                    Vector3 thisLoc = transform.position;
                    Vector3 thatLoc = m_Follower.targetPoint.transform.position;

                    // Moves only once any wait has run out and the target is more than 0.1 units
                    // away; otherwise the wait branch below runs.
                    if (Vector3.Distance(thisLoc, thatLoc) > 0.1f && m_Follower.waitTime <= 0)
                    {
                        /*move towards at speed*/
                        transform.position = Vector3.MoveTowards(thisLoc, thatLoc, m_Follower.moveSpd);
                        thisLoc = transform.position;
                        Vector3 lastAngle = transform.eulerAngles;

                        // A forceAng of -1 means face the target; any other value fixes the yaw at
                        // that many degrees.
                        if (m_Follower.forceAng != -1)
                        {
                            transform.eulerAngles = new Vector3(lastAngle.x, m_Follower.forceAng, lastAngle.z);
                        }
                        else
                        {
                            /*keep looking at the next point as long as forceAngle isn't checked*/
                            transform.LookAt(m_Follower.targetPoint.transform);
                            // LookAt would also tilt toward targets above or below, so only its
                            // yaw is kept and the previous pitch and roll are restored.
                            transform.eulerAngles = new Vector3(lastAngle.x, transform.eulerAngles.y, lastAngle.z);
                        }

                        /*if close, set wait time and increment currPoint and targetPoint*/
                        if (Vector3.Distance(thisLoc, thatLoc) <= 0.1f)
                        {
                            /*do arrive script here*/

                            if (copyData.minWait <= -1)
                            {
                                // Arrival is checked in the same frame as the move. Wait rules:
                                // minWait of -1 or less means no wait; otherwise maxWait of -1 or
                                // less means exactly minWait; otherwise a random float between the
                                // two, so minWait 2 and maxWait 5 give a wait of 2 to 5 seconds.
                                m_Follower.waitTime = 0;
                            }
                            else if (copyData.maxWait <= -1)
                            {
                                m_Follower.waitTime = copyData.minWait;
                            }
                            else
                            {
                                m_Follower.waitTime = UnityEngine.Random.Range(copyData.minWait, copyData.maxWait);
                            }

                            /*run the arrival script*/
                            if (copyData.arriveScript != "")
                            {
                                // Runs in this object's own Lua state, so the arrival script reads
                                // and changes the same globals as the main script; errors from it
                                // are not caught here.
                                actScript.DoString(copyData.arriveScript);
                            }
                        }
                    }
                    else
                    {
                        /*wait a bit*/
                        if (m_Follower.waitTime > 0)
                        {
                            // Counts down in seconds; the next point number is chosen on the first
                            // frame after the wait reaches 0.
                            m_Follower.waitTime -= 1 * Time.deltaTime;
                        }
                        else
                        {
                            m_Follower.waitTime = 0;

                            /*move on*/
                            if (copyData.isJunction)
                            {
                                /*move onto a new path*/
                                if (m_Follower.moveForward && m_Follower.currPoint > 0 && copyData.endPathsFwd.Count > 0)
                                {
                                    /*randomize destination based on potential paths*/
                                    m_Follower.pathNo = copyData.endPathsFwd[UnityEngine.Random.Range(0, copyData.endPathsFwd.Count)];
                                    // Exit entries are signed: the sign sets the direction and the
                                    // magnitude the path number, and currPoint restarts at 0. For
                                    // example endPathsFwd {3, -5} picking -5 gives pathNo 5,
                                    // moveForward false, currPoint 0; an entry of 0 leaves
                                    // moveForward unchanged. Forward exits apply only past point
                                    // 0, backward exits only at point 0.
                                    if (m_Follower.pathNo > 0) m_Follower.moveForward = true;
                                    if (m_Follower.pathNo < 0) m_Follower.moveForward = false;
                                    m_Follower.pathNo = Mathf.Abs(m_Follower.pathNo);
                                    m_Follower.currPoint = 0;
                                }
                                else if (!m_Follower.moveForward && m_Follower.currPoint == 0 && copyData.endPathsBak.Count > 0)
                                {
                                    /*randomize destination based on potential paths*/
                                    m_Follower.pathNo = copyData.endPathsBak[UnityEngine.Random.Range(0, copyData.endPathsBak.Count)];
                                    if (m_Follower.pathNo > 0) m_Follower.moveForward = true;
                                    if (m_Follower.pathNo < 0) m_Follower.moveForward = false;
                                    m_Follower.pathNo = Mathf.Abs(m_Follower.pathNo);
                                    m_Follower.currPoint = 0;
                                }
                                else if (m_Follower.moveForward)
                                {
                                    // A junction whose exit list does not apply falls back to
                                    // stepping along the current path.
                                    m_Follower.currPoint += 1;
                                }
                                else
                                {
                                    m_Follower.currPoint -= 1;
                                }
                                m_Follower.targetPoint = null;
                            }
                            else if (m_Follower.moveForward)
                            {
                                /*don't do anything special, just move forward*/
                                m_Follower.currPoint += 1;
                            }
                            else
                            {
                                /*don't do anything special, just move backward*/
                                m_Follower.currPoint -= 1;
                            }
                            // Clearing targetPoint makes the next frame search for the waypoint
                            // numbered currPoint.
                            m_Follower.targetPoint = null;
                        }
                    }
                }
            }
        }

        try
        {
            // Scripts marked --!LAST get onFrameTick from LateUpdate instead, so each script
            // receives it once per frame, with the frame time in seconds.
            if (script != null && script.Contains("onFrameTick(") && !script.Contains("--!LAST"))
            {
                actScript.Call(actScript.Globals["onFrameTick"], Time.deltaTime); //special event here
            }
        }
        catch { }

        // Hand objects are found by tag once and cached. On the first held frame the Rigidbody is
        // made kinematic and stopped and the object is parented to the hand, so it follows the
        // hand without the physics simulation moving it.
        if (m_VRGrab)
        {
            if (m_VRHand == 1)
            {
                if (leftHand == null)
                {
                    leftHand = GameObject.FindWithTag("VR_Hand_Left");
                }

                if (leftHand != null)
                {
                    if (!inGrab)
                    {
                        //get location of the hands, set my parent to them when close
                        if (m_Rigidbody != null)
                        {
                            wasKinematic = m_Rigidbody.isKinematic;
                            m_Rigidbody.isKinematic = true;
                            m_Rigidbody.velocity = Vector3.zero;
                        }
                        transform.parent = leftHand.transform;
                        inGrab = true;
                    }

                    //calculate velocity
                    handVelocity = calcHandVel(leftHand.transform.position, handLastPos);
                    handLastPos = leftHand.transform.position;
                }
            }
            else if (m_VRHand == 2)
            {
                if (rightHand == null)
                {
                    rightHand = GameObject.FindWithTag("VR_Hand_Right");
                }

                if (rightHand != null)
                {
                    if (!inGrab)
                    {
                        //get location of the hands, set my parent to them when close
                        if (m_Rigidbody != null)
                        {
                            wasKinematic = m_Rigidbody.isKinematic;
                            m_Rigidbody.isKinematic = true;
                            m_Rigidbody.velocity = Vector3.zero;
                        }
                        transform.parent = rightHand.transform;
                        inGrab = true;
                    }

                    //calculate velocity
                    handVelocity = calcHandVel(rightHand.transform.position, handLastPos);
                    handLastPos = rightHand.transform.position;
                }
            }
            else
            {
                // Release restores the saved kinematic flag, gives the Rigidbody the last hand
                // velocity so the object carries on with the hand's motion, and moves the object
                // to the scene root.
                if (inGrab)
                {
                    //remove hands and set to velocity
                    if (m_Rigidbody != null)
                    {
                        m_Rigidbody.isKinematic = wasKinematic;
                        m_Rigidbody.velocity = handVelocity;
                    }

                    transform.parent = null;
                    handVelocity = new Vector3(0, 0, 0);
                    handLastPos = new Vector3(0, 0, 0);
                    inGrab = false;
                }
            }
        }
        else
        {
            // Turning m_VRGrab off while the object is held releases it the same way.
            if (inGrab)
            {
                //remove hands
                if (m_Rigidbody != null)
                {
                    m_Rigidbody.isKinematic = wasKinematic;
                    m_Rigidbody.velocity = handVelocity;
                }

                transform.parent = null;
                handVelocity = new Vector3(0, 0, 0);
                handLastPos = new Vector3(0, 0, 0);
                inGrab = false;
            }
        }
    }

    /// <summary>
    /// Per-axis difference divided by the frame time: moving 0.02 units in x over a 0.01 s frame
    /// gives 2 units per second. A frame time of 0 would give infinite or NaN components.
    /// </summary>
    Vector3 calcHandVel(Vector3 currentPos, Vector3 lastPos)
    {
        return new Vector3((currentPos.x - lastPos.x) / Time.deltaTime, (currentPos.y - lastPos.y) / Time.deltaTime, (currentPos.z - lastPos.z) / Time.deltaTime);
    }

    /// <summary>
    /// Runs after every object's Update, so --!LAST scripts and their onFrameTick see the state
    /// other objects set during Update.
    /// </summary>
    public void LateUpdate()
    {
        if (m_Text != null)
        {
            //internal handling for TEXT_COLOR variables
            //will be overridden by script if necessary in the later ExecuteScript
            try
            {
                // Copies the TextMesh colour into the font material's _Color each frame;
                // exceptions, such as from a missing font, are swallowed.
                if (m_Text.font.material != null)
                {
                    if (m_Text.font.material.HasProperty("_Color"))
                    {
                        m_Text.font.material.color = m_Text.color;
                    }
                }
            }
            catch { }
        }

        // In the editor scene, an enabled camera that draws straight to the screen and is not a
        // mirror is switched off every frame, so only render-texture cameras and mirrors stay
        // active there.
        if (m_Camera != null)
        {
            //check if editor or game, make sure renderer is disabled if an editor camera but we are not in the editor, OR if a disabled game camera and in-game
            if (isEditor != null)
            {
                //we are in the editor
                if (m_Camera.targetTexture == null && m_Camera.enabled && !isMirror)
                {
                    //if we are NOT rendering from this camera, then the camera shouldn't be active
                    m_Camera.enabled = false;
                }
            }
        }

        /*run any scripts on update in standard order*/
        if (RunScript)
        {
            if (script != "")
            {
                // Only --!LAST scripts run here; Update left RunScript set for them.
                if (script.Contains("--!LAST"))
                {
                    ExecuteScript(script);
                    firstRun = false;
                    RunScript = false;
                }
            }
        }

        try
        {
            if (script != null && script.Contains("onFrameTick(") && script.Contains("--!LAST"))
            {
                actScript.Call(actScript.Globals["onFrameTick"], Time.deltaTime); //special event here
            }
        }
        catch { }
    }

    /// <summary>
    /// Executes any Lua text in this object's state, not just a function name, so onClick(1) calls
    /// that function with 1. Errors propagate to the caller.
    /// </summary>
    public void RunFunction(string function)
    {
        //run a LUA function
        actScript.DoString(function, null, null);
    }

    /// <summary>
    /// Prefixes return, so expressions work as well as names: score * 2 runs return score * 2 and
    /// comes back as text.
    /// </summary>
    public string CheckVariable(string variable)
    {
        //check what something is set to, typically called from interface
        DynValue result = actScript.DoString("return " + variable, null, null);

        if (result != null)
        {
            return result.CastToString();
        }
        return "";
    }

    /// <summary>
    /// Runs the script even while the script editor browser is open, without collecting inspector
    /// results.
    /// </summary>
    public void EditorScript()
    {
        ExecuteScript(script, false, true);
    }

    /// <summary>
    /// Passes clickType unchanged to Lua onClick; unlike the other event forwarders this call has
    /// no try/catch, so Lua errors reach the caller.
    /// </summary>
    public void TriggerClick(int clickType)
    {
        if (script != "")
        {
            if (script.Contains("onClick(")) //only if there is a function to run
            {
                actScript.Call(actScript.Globals["onClick"], clickType); //special event here
            }
        }
    }

    /// <summary>
    /// Does nothing while the script editor browser is active unless inEditor is set, so the text
    /// is not run while it is being edited. With inspectorResults set, old results are cleared
    /// first and the return value is converted according to m_DataType.
    /// </summary>
    public void ExecuteScript(string _script, bool inspectorResults = false, bool inEditor = false)
    {
        if ((scriptEditor == null || !scriptEditor.gameObject.activeInHierarchy) || inEditor)
        {
            if (inspectorResults)
            {
                /*clear old results before writing new*/
                resultInt = 0;
                this.result = 0;
                resultText = "";
                resultBool = false;
                resultVec2 = new Vector2(0, 0);
                resultVec3 = new Vector3(0, 0, 0);
            }

            DynValue result = null;

            /*try to execute script*/
            if (_script != "")
            {
                // Runs the whole chunk in the shared state each time, so its functions and
                // top-level globals are redefined on every run.
                result = actScript.DoString(_script, null, null);
            }

            /*grab a DynValue output if inspector*/
            if (inspectorResults && result != null)
            {
                if (m_DataType != outputType.Void)
                {
                    if (m_DataType == outputType.Number)
                    {
                        // result.Number is a double narrowed to float; resultInt rounds down, so
                        // 2.7 gives 2 and -2.5 gives -3.
                        this.result = (float)result.Number;
                        resultInt = Mathf.FloorToInt(this.result);
                        debugOuput = this.result.ToString();
                        return;
                    }
                    else if (m_DataType == outputType.Text)
                    {
                        resultText = result.String;
                        debugOuput = resultText;
                        return;
                    }
                    else if (m_DataType == outputType.Bool)
                    {
                        resultBool = result.Boolean;
                        debugOuput = resultBool.ToString();
                        return;
                    }
                    else if (m_DataType == outputType.Vector3)
                    {
                        // Expects comma-separated text such as 1.5,2,3, which gives (1.5, 2, 3).
                        // Parts that fail float.TryParse become 0, and extra parts are ignored.
                        // With fewer than three parts resultVec3 stays zero while debugOuput still
                        // shows the text. Parsing follows the current culture's number format.
                        debugOuput = result.String;
                        string[] Ccoords = debugOuput.Split(',');
                        if (Ccoords.Length > 2)
                        {
                            float Cval1 = 0;
                            float Cval2 = 0;
                            float Cval3 = 0;
                            float.TryParse(Ccoords[0], out Cval1);
                            float.TryParse(Ccoords[1], out Cval2);
                            float.TryParse(Ccoords[2], out Cval3);
                            resultVec3 = new Vector3(Cval1, Cval2, Cval3);
                            return;
                        }
                    }
                    else if (m_DataType == outputType.Vector2)
                    {
                        // Same format with two parts, so 4,-1 gives (4, -1).
                        debugOuput = result.String;
                        string[] Ccoords = debugOuput.Split(',');
                        if (Ccoords.Length > 1)
                        {
                            float Cval1 = 0;
                            float Cval2 = 0;
                            float.TryParse(Ccoords[0], out Cval1);
                            float.TryParse(Ccoords[1], out Cval2);
                            resultVec2 = new Vector2(Cval1, Cval2);
                            return;
                        }
                    }
                }
            }
        }
    }

    public void TriggerRun()
    {
        // Only requests a run; the script executes in the next Update or LateUpdate, subject to
        // the level editor check.
        RunScript = true;
    }

    public void ClearResults()
    {
        resultInt = 0;
        result = 0;
        resultText = "";
        resultBool = false;
        resultVec2 = new Vector2(0, 0);
        resultVec3 = new Vector3(0, 0, 0);
    }

    public float GetResultFloat()
    {
        return result;
    }

    public int GetResultInt()
    {
        return resultInt;
    }

    public string GetResultStr()
    {
        return resultText;
    }

    public bool GetResultBool()
    {
        return resultBool;
    }

    public Vector3 GetResultVec3()
    {
        return resultVec3;
    }

    public Vector2 GetResultVec2()
    {
        return resultVec2;
    }

    public bool isFloatOrInt()
    {
        // Number is the one type that backs both GetResultFloat and GetResultInt.
        if (m_DataType == outputType.Number) return true;
        return false;
    }

    public bool isText()
    {
        if (m_DataType == outputType.Text) return true;
        return false;
    }

    public bool isBool()
    {
        if (m_DataType == outputType.Bool) return true;
        return false;
    }

    public bool isVec3()
    {
        if (m_DataType == outputType.Vector3) return true;
        return false;
    }

    public bool isVec2()
    {
        if (m_DataType == outputType.Vector2) return true;
        return false;
    }

    public bool matchesType(outputType inType)
    {
        if (m_DataType == inType) return true;
        return false;
    }

    public void SetType(outputType type)
    {
        // Clearing keeps values from the previous type from being read after the switch.
        m_DataType = type;
        ClearResults();
    }

    public void SetEditorName(string name)
    {
        editorName = name;
    }
    public void SetScript(string newScript)
    {
        // Only replaces the text, which runs when RunScript is next set; the Lua state keeps the
        // globals defined by the previous script.
        script = newScript;
    }

    public string GetScript()
    {
        return script;
    }

    /// <summary>
    /// Records the entering object, notifies the trigger tag handlers and calls Lua onTriggerEnter
    /// with the name, the tag, the uid as a string (-1 when no ObjUID is found on the object or its
    /// parents) and the instance ID.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        GameObject reference = other.gameObject;

        if (reference != null)
        {
            bool found = false;
            int index = 0; //should always exist if found is true and function used correctly
            // With triggerObjects [A, null, B], B entering again sets lastTriggerObj to 2 because
            // null entries still count; a new C is appended and gets 3.
            foreach (GameObject obj in triggerObjects)
            {
                if (obj != null)
                {
                    if (obj.GetInstanceID() == reference.GetInstanceID())
                    {
                        lastTriggerObj = index; //store the last item which came in line in case anything is interested
                        found = true; //let the system know this is an old object returning which shouldn't be readded
                        break;
                    }
                }
                index += 1;
            }

            if (found == false)
            {
                triggerObjects.Add(reference);
                lastTriggerObj = triggerObjects.Count - 1;
            }

            foreach (KeyValuePair<string, IfTagDo> runs in tagScripts)
            {
                if (runs.Value.onTrigger)
                {
                    runs.Value.checkTag(reference.tag, this, reference);
                }
            }

            /*now trigger script if it exists*/
            try
            {
                int uIDnum = -1;
                ObjUID uID = reference.GetComponent<ObjUID>();
                // Walks up through the parents and stops at the nearest ObjUID, so a child
                // collider reports the id of its closest ancestor that has one.
                if (uID == null)
                {
                    Transform checkParent = reference.transform.parent;
                    while (checkParent != null)
                    {
                        uID = checkParent.gameObject.GetComponent<ObjUID>();
                        checkParent = checkParent.parent;

                        if (uID != null) checkParent = null;
                    }
                }
                if (uID != null)
                {
                    uIDnum = uID.myUID;
                }
                if (script != null && script.Contains("onTriggerEnter("))
                {
                    actScript.Call(actScript.Globals["onTriggerEnter"], reference.name, reference.tag, uIDnum.ToString(), reference.GetInstanceID()); //special event here
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Removes the last matching entry, searching from the end so RemoveAt shifts no unvisited
    /// items, and resets lastTriggerObj to -1 even if other objects are still inside.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        GameObject reference = other.gameObject;

        if (reference != null)
        {
            for (int i = triggerObjects.Count - 1; i >= 0; --i)
            {
                GameObject checkAgainst = triggerObjects[i];
                if (checkAgainst != null)
                {
                    if (checkAgainst.GetInstanceID() == reference.GetInstanceID())
                    {
                        triggerObjects.RemoveAt(i);
                        break;
                    }
                }
            }
            lastTriggerObj = -1; //clear last item

            /*now trigger script if it exists*/
            try
            {
                int uIDnum = -1;
                ObjUID uID = reference.GetComponent<ObjUID>();
                if (uID == null)
                {
                    Transform checkParent = reference.transform.parent;
                    while (checkParent != null)
                    {
                        uID = checkParent.gameObject.GetComponent<ObjUID>();
                        checkParent = checkParent.parent;

                        if (uID != null) checkParent = null;
                    }
                }
                if (uID != null)
                {
                    uIDnum = uID.myUID;
                }
                if (script != null && script.Contains("onTriggerExit("))
                {
                    actScript.Call(actScript.Globals["onTriggerExit"], reference.name, reference.tag, uIDnum.ToString(), reference.GetInstanceID()); //special event here
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Mirrors OnTriggerEnter for collisions, using collideObjects, lastCollideObj and the tag
    /// handlers whose onTrigger is false.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        GameObject reference = collision.gameObject;

        if (reference != null)
        {
            bool found = false;
            int index = 0; //should always exist if found is true and function used correctly
            foreach (GameObject obj in collideObjects)
            {
                if (obj != null)
                {
                    if (obj.GetInstanceID() == reference.GetInstanceID())
                    {
                        lastCollideObj = index; //store the last item which came in line in case anything is interested
                        found = true; //let the system know this is an old object returning which shouldn't be readded
                        break;
                    }
                }
                index += 1;
            }

            if (found == false)
            {
                collideObjects.Add(reference);
                lastCollideObj = collideObjects.Count - 1;
            }

            foreach (KeyValuePair<string, IfTagDo> runs in tagScripts)
            {
                if (runs.Value.onTrigger == false)
                {
                    runs.Value.checkTag(reference.tag, this, reference);
                }
            }

            /*now trigger script if it exists*/
            try
            {
                int uIDnum = -1;
                ObjUID uID = reference.GetComponent<ObjUID>();
                if (uID == null)
                {
                    /*if not acquired from the actual object, look at the hierarchy we hit*/
                    Transform checkParent = reference.transform.parent;
                    while (checkParent != null)
                    {
                        uID = checkParent.gameObject.GetComponent<ObjUID>();
                        checkParent = checkParent.parent;

                        if (uID != null) checkParent = null;
                    }
                }
                if (uID != null)
                {
                    uIDnum = uID.myUID;
                }
                // Only the empty string is tested here; a null script throws at Contains inside
                // the try, and the exception is swallowed.
                if (script != "")
                {
                    if (script.Contains("onCollisionEnter("))
                    {
                        actScript.Call(actScript.Globals["onCollisionEnter"], reference.name, reference.tag, uIDnum.ToString(), reference.GetInstanceID()); //special event here
                    }
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Mirrors OnTriggerExit for collideObjects and lastCollideObj.
    /// </summary>
    private void OnCollisionExit(Collision collision)
    {
        GameObject reference = collision.gameObject;

        if (reference != null)
        {
            for (int i = collideObjects.Count - 1; i >= 0; --i)
            {
                GameObject checkAgainst = collideObjects[i];
                if (checkAgainst != null)
                {
                    if (checkAgainst.GetInstanceID() == reference.GetInstanceID())
                    {
                        collideObjects.RemoveAt(i);
                        break;
                    }
                }
            }
            lastCollideObj = -1;

            /*now trigger script if it exists*/
            try
            {
                int uIDnum = -1;
                ObjUID uID = reference.GetComponent<ObjUID>();
                if (uID == null)
                {
                    /*if not acquired from the actual object, look at the hierarchy we hit*/
                    Transform checkParent = reference.transform.parent;
                    while (checkParent != null)
                    {
                        uID = checkParent.gameObject.GetComponent<ObjUID>();
                        checkParent = checkParent.parent;

                        if (uID != null) checkParent = null;
                    }
                }
                if (uID != null)
                {
                    uIDnum = uID.myUID;
                }
                if (script != "")
                {
                    if (script.Contains("onCollisionExit("))
                    {
                        actScript.Call(actScript.Globals["onCollisionExit"], reference.name, reference.tag, uIDnum.ToString(), reference.GetInstanceID()); //special event here
                    }
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Passes data unchanged to Lua onGlobalMessage and ignores any Lua error.
    /// </summary>
    public void globalMessage(string data)
    {
        try
        {
            if (script != null && script.Contains("onGlobalMessage("))
            {
                actScript.Call(actScript.Globals["onGlobalMessage"], data); //special event here
            }
        }
        catch { }
    }
    /* END HELPER FUNCTIONS */

    public void LoadTextFromWeb(string file, string global, bool asBytes = false)
    {
        // Starts the download and returns at once; the global holds an empty string until the text
        // arrives and keeps it if the download fails.
        StartCoroutine(LoadTextFile(file, global, asBytes));
    }

    /// <summary>
    /// Resolution order: an http or https address, where only .glb is downloaded and parsed from
    /// bytes, then the current save folder, then the data folder, then its GLTF subfolder. The
    /// first file that exists is loaded asynchronously, and OnFinishGLTF attaches it here.
    /// </summary>
    public void TryGLTF(string gltf)
    {
        bool foundFile = false;
        /*first try to see if it's an online path*/
        if (gltf.ToLower().Contains("http://") || gltf.ToLower().Contains("https://"))
        {
            // Set before the format check, so a web address without .glb only logs a warning and
            // no local file is tried.
            foundFile = true;
            /*if exists and is an online path, try download first*/
            if (gltf.ToLower().Contains(".glb"))
            {
                /*download &then load asset*/
                StartCoroutine(DownloadGLTFFile(gltf));
            }
            else
            {
                UnityEngine.Debug.Log("Warning: Only GLB format supported for GLTF from web!");
            }
        }
        else if (LevelHandler.EditorSaveLevel != "")
        {
            if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
            {
                /*from within save folder*/
                string combo = Path.Combine(LevelHandler.EditorSaveLevel, gltf);
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), combo)))
                {
                    foundFile = true;
                    Importer.LoadFromFileAsync(Path.Combine(LevelHandler.GetDataDir(), combo), new ImportSettings(), OnFinishGLTF);
                }
            }
        }
        if (!foundFile)
        {
            if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), gltf)))
            {
                foundFile = true;
                Importer.LoadFromFileAsync(Path.Combine(LevelHandler.GetDataDir(), gltf), new ImportSettings(), OnFinishGLTF);
                return;
            }
        }

        if (!foundFile)
        {
            string combo = Path.Combine("GLTF", gltf);
            if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), combo)))
            {
                /*if legacy core data folder*/
                Importer.LoadFromFileAsync(Path.Combine(LevelHandler.GetDataDir(), combo), new ImportSettings(), OnFinishGLTF);
            }
        }
    }

    /// <summary>
    /// Attaches the imported object as a child with identity local position, rotation and unit
    /// scale, so it sits at this object's origin.
    /// </summary>
    private void OnFinishGLTF(GameObject obj, AnimationClip[] clips)
    {
        /*reparent imported asset*/
        obj.transform.parent = this.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = new Vector3(1, 1, 1);
        obj.transform.localRotation = Quaternion.identity;

        /*legacy animations?*/
        if (clips.Length > 0)
        {
            // Reuses an Animation component already on the import and adds one only if it is
            // missing.
            m_LegacyAnim = obj.GetComponent<Animation>();
            if (m_LegacyAnim == null) m_LegacyAnim = obj.AddComponent<Animation>();
            for (int i = 0; i < clips.Length; i++)
            {
                clips[i].legacy = true; //must set as legacy to load on regular Animation component
                m_LegacyAnim.AddClip(clips[i], clips[i].name);
                m_LegacyClips.Add(clips[i]);
            }

            // Clips from each import are appended to m_LegacyClips; this import's first clip plays.
            m_LegacyAnim.clip = m_LegacyAnim.GetClip(clips[0].name);
            m_LegacyAnim.Play();
        }
    }

    /// <summary>
    /// Unpacks a zip into the data folder. URLs are downloaded first by DownloadLevel; otherwise
    /// the save-folder copy is preferred over the data-folder one. Extraction happens only when
    /// EntriesStayInside approves every entry. With isLevel, a level named after the archive, so
    /// castle.zip needs castle.txt, is then opened or stacked.
    /// </summary>
    public void ExtractLevel(string fname, bool isLevel = false, bool stackLevel = false)
    {
        /*online archives are downloaded before extracting*/
        if (fname.ToLower().Contains("http://") || fname.ToLower().Contains("https://"))
        {
            StartCoroutine(DownloadLevel(fname, isLevel, stackLevel));
            return;
        }

        bool foundFile = false;
        /*check save folder first*/
        if (LevelHandler.EditorSaveLevel != "")
        {
            if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
            {
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, fname)))
                {
                    if (EntriesStayInside(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, fname), LevelHandler.GetDataDir()))
                    {
                        Archiver.Decompress(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, fname), LevelHandler.GetDataDir());
                    }
                    // Set even when the archive was refused, so a refused save-folder archive does
                    // not fall back to the root copy.
                    foundFile = true;
                }
            }
        }

        /*then check root folder*/
        if (!foundFile)
        {
            if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), fname)))
            {
                if (EntriesStayInside(Path.Combine(LevelHandler.GetDataDir(), fname), LevelHandler.GetDataDir()))
                {
                    Archiver.Decompress(Path.Combine(LevelHandler.GetDataDir(), fname), LevelHandler.GetDataDir());
                }
            }
        }

        if (isLevel)
        {
            // Checks the data folder even when nothing was extracted, so an already present level
            // of that name is opened.
            string levelName = Path.GetFileNameWithoutExtension(fname);
            if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), levelName + ".txt")))
            {
                OpenExtractedLevel(levelName, stackLevel);
            }
        }
    }

    /// <summary>
    /// Resolves each entry against the destination and requires the result to start with the
    /// destination plus a separator; the trailing separator keeps a sibling folder such as data2
    /// from passing as data. An entry like ../x.txt resolves outside and refuses the whole archive.
    /// The ordinal comparison is case-sensitive.
    /// </summary>
    private static bool EntriesStayInside(string zipPath, string destination)
    {
        string root = Path.GetFullPath(destination);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) root += Path.DirectorySeparatorChar;
        using (ZipArchive archive = ZipFile.OpenRead(zipPath))
        {
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                string target = Path.GetFullPath(Path.Combine(root, entry.FullName));
                if (!target.StartsWith(root, StringComparison.Ordinal)) return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Without stacking, it sets the level to load and save, then reloads the VR or normal run
    /// scene according to LevelHandler.WasVR, but only when a game is running; in the editor only
    /// the names change. With stacking, the level is added to the running game or, failing that, to
    /// the editor found by tag.
    /// </summary>
    private void OpenExtractedLevel(string levelName, bool stackLevel)
    {
        if (!stackLevel)
        {
            /*switch over to the extracted level*/
            LevelHandler.NextLevel = levelName;
            LevelHandler.EditorSaveLevel = levelName;
            if (theGame != null)
            {
                if (LevelHandler.WasVR)
                {
                    SceneManager.LoadScene("VRScene");
                }
                else
                {
                    SceneManager.LoadScene("RunScene");
                }
            }
        }
        else
        {
            /*add the extracted level on top of the current one*/
            if (theGame != null)
            {
                theGame.stackLevel(levelName);
            }
            else
            {
                GameObject obj = GameObject.FindWithTag("RealEditor");
                if (obj != null)
                {
                    RealEditor editor = obj.GetComponent<RealEditor>();
                    if (editor != null)
                    {
                        editor.stackLevel(levelName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Saves the download as temp.zip in persistentDataPath, replacing any earlier one, then
    /// extracts it with the same containment check. The level name comes from the address's last
    /// segment, so levels/castle.zip gives castle.
    /// </summary>
    public IEnumerator DownloadLevel(string finalPath, bool isLevel = false, bool stackLevel = false)
    {
        if (finalPath != "")
        {
            using (WWW www = new WWW(finalPath))
            {
                yield return www;
                if (www.error == null)
                {
                    /*store the archive locally, then extract it*/
                    string zipPath = Path.Combine(Application.persistentDataPath, "temp.zip");
                    File.WriteAllBytes(zipPath, www.bytes);
                    if (File.Exists(zipPath) && EntriesStayInside(zipPath, LevelHandler.GetDataDir()))
                    {
                        Archiver.Decompress(zipPath, LevelHandler.GetDataDir());

                        string levelName = Path.GetFileNameWithoutExtension(finalPath);
                        if (isLevel && File.Exists(Path.Combine(LevelHandler.GetDataDir(), levelName + ".txt")))
                        {
                            OpenExtractedLevel(levelName, stackLevel);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parses the .glb bytes synchronously after the download completes, unlike the local-file
    /// path, which uses LoadFromFileAsync.
    /// </summary>
    public IEnumerator DownloadGLTFFile(string finalPath)
    {
        if (finalPath != "")
        {
            using (WWW www = new WWW(finalPath))
            {
                yield return www;
                if (www.error == null)
                {
                    AnimationClip[] clips = null;
                    GameObject res = Importer.LoadFromBytes(www.bytes, new ImportSettings(), out clips);
                    OnFinishGLTF(res, clips);
                }
            }
        }
    }

    public IEnumerator LoadTerrainHeightmap(string absoluteImagePath, GameObject terrain, int width, int height, float scale)
    {
        if (terrain != null)
        {
            string finalPath = "";

            /*priority order: Online, Save folder, Core Data Folder*/
            if (absoluteImagePath.ToLower().Contains("http://") || absoluteImagePath.ToLower().Contains("https://"))
            {
                finalPath = absoluteImagePath;
            }
            else if (LevelHandler.EditorSaveLevel != "")
            {
                /*check save folder first*/
                if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
                {
                    if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath)))
                    {
                        finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath);
                    }
                }
            }

            /*then check root folder*/
            if (finalPath == "")
            {
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath)))
                {
                    finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath);
                }
            }

            if (finalPath != "")
            {
                using (WWW www = new WWW(finalPath))
                {
                    yield return www;

                    if (www.error == null)
                    {
                        Texture2D imgTexture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                        www.LoadImageIntoTexture(imgTexture);

                        Terrain _terrain = terrain.GetComponent<Terrain>();
                        if (_terrain != null)
                        {
                            TerrainData _terrainData = _terrain.terrainData;
                            Color[] _rawImage = imgTexture.GetPixels();

                            // The image must have at least width*height pixels. GetPixels rows
                            // start at the bottom, so image row i becomes row i of the [row,
                            // column] height array. Heights are grayscale times scale clamped to
                            // 0..1: grayscale 0.6 gives 1 with scale 2 and 0.3 with scale 0.5.
                            float[,] pixels = new float[height, width];
                            for (int i = 0; i < height; i++)
                            {
                                for (int j = 0; j < width; j++)
                                {
                                    pixels[i, j] = Mathf.Max(Mathf.Min(_rawImage[j + (i * width)].grayscale * scale, 1), 0);
                                }
                            }
                            _terrainData.SetHeights(0, 0, pixels);
                        }
                        // The temporary texture is destroyed once its pixels have been copied into
                        // the terrain data.
                        Destroy(imgTexture);
                    }
                }
            }
        }
    }

    //Temp storing material maps
    public Texture2D paintDecal;
    public bool randomDecalColor;
    public bool randomDecalAngle;
    public float decalSize = 2;
    public Color decalColor = new Color(1, 1, 1);
    public float decalAngle;
    /// <summary>
    /// Maps for the material LoadNewMaterial is building; each stage destroys the previous map of
    /// its kind before storing the new one.
    /// </summary>
    private Texture2D texMap;
    private Texture2D metalMap;
    private Texture2D normalMap;
    private Texture2D heightMap;
    private Texture2D emissionMap;
    /// <summary>
    /// Loads one map per call, stages 0 to 4 for texture, metallic, normal, height and emission,
    /// and starts itself again for the next stage. After stage 4 it fills newMat, registers it
    /// under name in LevelHandler and, with applyToSelf, puts it on m_Mesh. CreateNewMaterial
    /// creates newMat and clears the maps before the first stage.
    /// </summary>
    public IEnumerator LoadNewMaterial(string name, string texturemap, string metallicmap = "", string normalmap = "", string heightmap = "", string emissionmap = "", bool applyToSelf = false, int stg = 0)
    {
        string fileName = "";
        switch (stg)
        {
            case 0:
                {
                    fileName = texturemap;
                    break;
                }
            case 1:
                {
                    fileName = metallicmap;
                    break;
                }
            case 2:
                {
                    fileName = normalmap;
                    break;
                }
            case 3:
                {
                    fileName = heightmap;
                    break;
                }
            case 4:
                {
                    fileName = emissionmap;
                    break;
                }
        }

        string finalPath = "";
        // An empty name skips the load for that stage; local names are also tried in the data
        // folder's PBR subfolder.
        if (fileName != "")
        {
            /*priority order: Online, Save folder, Core Data Folder*/
            if (fileName.ToLower().Contains("http://") || fileName.ToLower().Contains("https://"))
            {
                finalPath = fileName;
            }
            else if (LevelHandler.EditorSaveLevel != "")
            {
                /*check save folder first*/
                if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
                {
                    if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, fileName)))
                    {
                        finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, fileName);
                    }
                }
            }

            /*then check root folder*/
            if (finalPath == "")
            {
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), fileName)))
                {
                    finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), fileName);
                }
                else if (finalPath == "")
                {
                    /*if core data folder*/
                    fileName = Path.Combine("PBR", fileName);
                    if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), fileName)))
                    {
                        finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), fileName);
                    }
                }
            }

            if (finalPath != "")
            {
                using (WWW www = new WWW(finalPath))
                {
                    yield return www;

                    if (www.error == null)
                    {
                        Texture2D imgTexture = new Texture2D(4, 4, TextureFormat.DXT5, false);
                        www.LoadImageIntoTexture(imgTexture);
                        imgTexture.wrapMode = TextureWrapMode.Repeat;

                        switch (stg)
                        {
                            case 0:
                                {
                                    if (texMap != null) Destroy(texMap);
                                    texMap = imgTexture;
                                    break;
                                }
                            case 1:
                                {
                                    if (metalMap != null) Destroy(metalMap);
                                    metalMap = imgTexture;
                                    break;
                                }
                            case 2:
                                {
                                    if (normalMap != null) Destroy(normalMap);
                                    normalMap = NormalMap(imgTexture); //convert before we destroy!
                                    Destroy(imgTexture);
                                    break;
                                }
                            case 3:
                                {
                                    if (heightMap != null) Destroy(heightMap);
                                    heightMap = imgTexture;
                                    break;
                                }
                            case 4:
                                {
                                    if (emissionMap != null) Destroy(emissionMap);
                                    emissionMap = imgTexture;
                                    break;
                                }
                        }
                    }
                }
            }
        }

        // The stage advances whether or not the load succeeded. A failed stage leaves that map
        // null.
        stg += 1;
        if (stg < 5)
        {
            StartCoroutine(LoadNewMaterial(name, texturemap, metallicmap, normalmap, heightmap, emissionmap, applyToSelf, stg));
        }
        else
        {
            /*apply textures and build material*/
            newMat.SetTexture("_MainTex", texMap);
            if (metallicmap != "") newMat.SetTexture("_MetallicGlossMap", metalMap);
            if (normalmap != "") newMat.SetTexture("_BumpMap", normalMap);
            if (heightmap != "") newMat.SetTexture("_ParallaxMap", heightMap);
            if (emissionmap != "") newMat.SetTexture("_EmissionMap", emissionMap);

            /*store in level handler with group name to be referenced by script later*/
            LevelHandler.addMaterial(name, newMat);

            /*apply to own material if possible before other stuff*/
            try
            {
                if (applyToSelf)
                {
                    if (m_Mesh != null)
                    {
                        if (m_Mesh.material != null)
                        {
                            if (m_Mesh.material.HasProperty("_Color"))
                            {
                                // The mesh keeps its previous colour across the swap, and the
                                // material is only replaced when the current one has a _Color
                                // property.
                                var oldColor = m_Mesh.material.color;
                                m_Mesh.material = LevelHandler.getMaterial(name); //this can cause crash when trying to call mainTexture
                                m_Mesh.material.color = oldColor;
                            }
                        }
                    }
                }
            }
            catch { }

        }
    }






    /// <summary>
    /// Material under construction, created with the Standard shader by CreateNewMaterial and
    /// completed by the last LoadNewMaterial stage. A second CreateNewMaterial call on this
    /// component before a chain ends replaces this material and the maps that chain will apply.
    /// </summary>
    private Material newMat;

    /// <summary>
    /// Repacks the image into a new ARGB32 texture: alpha takes the original red, and red, green
    /// and blue all take the original green, so a pixel (r 200, g 100, b 255) becomes (100, 100,
    /// 100, a 200). The caller destroys the source afterwards.
    /// </summary>
    Texture2D NormalMap(Texture2D source)
    {
        Texture2D normalTexture;

        normalTexture = new Texture2D(source.width, source.height, TextureFormat.ARGB32, false);

        Color32[] tempPix = source.GetPixels32();
        for (int i = 0; i < tempPix.Length; ++i)
        {
            Color32 temp = tempPix[i];
            temp.a = temp.r;
            temp.r = temp.b = temp.g;
            tempPix[i] = temp;
        }
        normalTexture.SetPixels32(tempPix);
        normalTexture.Apply();

        return normalTexture;
    }

    /// <summary>
    /// Uses the same path order as the other loaders. The previous clip is destroyed only when
    /// customClip shows this component loaded one before.
    /// </summary>
    public IEnumerator LoadAudio(string absoluteAudioPath, AudioSource source, bool playAtStart = false)
    {
        if (source != null)
        {
            string finalPath = "";

            /*priority order: Online, Save folder, Core Data Folder*/
            if (absoluteAudioPath.ToLower().Contains("http://") || absoluteAudioPath.ToLower().Contains("https://"))
            {
                finalPath = absoluteAudioPath;
            }
            else if (LevelHandler.EditorSaveLevel != "")
            {
                /*check save folder first*/
                if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
                {
                    if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteAudioPath)))
                    {
                        finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteAudioPath);
                    }
                }
            }

            /*then check root folder*/
            if (finalPath == "")
            {
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), absoluteAudioPath)))
                {
                    finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), absoluteAudioPath);
                }
            }

            if (finalPath != "")
            {
                using (WWW www = new WWW(finalPath))
                {
                    yield return www;
                    if (www.error == null)
                    {
                        if (source.clip != null && customClip) Destroy(source.clip);
                        source.clip = www.GetAudioClip();
                        if (playAtStart) source.Play();
                        customClip = true;
                    }
                }
            }
        }
    }

    public IEnumerator LoadVideo(string absoluteVideoPath, VideoPlayer player, AudioSource audio)
    {
        if (player != null)
        {
            string finalPath = "";

            /*priority order: Online, Save folder, Core Data Folder*/
            if (absoluteVideoPath.ToLower().Contains("http://") || absoluteVideoPath.ToLower().Contains("https://"))
            {
                finalPath = absoluteVideoPath;
            }
            else if (LevelHandler.EditorSaveLevel != "")
            {
                /*check save folder first*/
                if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
                {
                    if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteVideoPath)))
                    {
                        finalPath = Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteVideoPath);
                    }
                }
            }

            /*then check root folder*/
            if (finalPath == "")
            {
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), absoluteVideoPath)))
                {
                    finalPath = Path.Combine(LevelHandler.GetDataDir(), absoluteVideoPath);
                }
            }

            if (finalPath != "")
            {
                /*use player audio*/
                player.source = VideoSource.Url;

                player.renderMode = VideoRenderMode.MaterialOverride;

                if (m_Mesh != null)
                {
                    player.targetMaterialRenderer = m_Mesh;
                }
                else if (m_Sprite != null)
                {
                    player.targetMaterialRenderer = m_Sprite;
                }

                player.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.AudioSource;
                player.playOnAwake = true;

                player.isLooping = true;
                player.EnableAudioTrack((ushort)0, true);
                player.SetTargetAudioSource((ushort)0, audio);
                player.controlledAudioTrackCount = 1;
                audio.volume = 1;
                audio.minDistance = 5;
                audio.maxDistance = 15;

                player.url = finalPath;
                player.Prepare();
                // Polls once per frame until Prepare has finished; a video that never prepares
                // leaves this coroutine waiting.
                while (player.isPrepared == false)
                {
                    yield return new WaitForEndOfFrame();
                }
                player.Play();
                audio.Play();
            }
        }
    }

    /// <summary>
    /// The new sprite spans the whole image with its pivot at the centre. The old sprite's texture
    /// is destroyed only when this component created it; the old Sprite object itself is not
    /// destroyed.
    /// </summary>
    public IEnumerator LoadSprite(string absoluteImagePath, SpriteRenderer renderer)
    {
        if (renderer != null)
        {
            string finalPath = "";

            /*priority order: Online, Save folder, Core Data Folder*/
            if (absoluteImagePath.ToLower().Contains("http://") || absoluteImagePath.ToLower().Contains("https://"))
            {
                finalPath = absoluteImagePath;
            }
            else if (LevelHandler.EditorSaveLevel != "")
            {
                /*check save folder first*/
                if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
                {
                    if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath)))
                    {
                        finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath);
                    }
                }
            }

            /*then check root folder*/
            if (finalPath == "")
            {
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath)))
                {
                    finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath);
                }
            }

            if (finalPath != "")
            {
                using (WWW www = new WWW(finalPath))
                {
                    yield return www;

                    if (www.error == null)
                    {
                        Sprite newSprite;
                        Texture2D imgTexture = new Texture2D(4, 4, TextureFormat.DXT5, false);
                        www.LoadImageIntoTexture(imgTexture);
                        newSprite = Sprite.Create(imgTexture, new Rect(0.0f, 0.0f, imgTexture.width, imgTexture.height), new Vector2(0.5f, 0.5f));

                        if (renderer.sprite != null && renderer.sprite.texture != null && customSprite) Destroy(renderer.sprite.texture);
                        renderer.sprite = newSprite;
                        customSprite = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes _MainTex through renderer.material, which gives this renderer its own material
    /// instance; the old texture is destroyed only when this component created it.
    /// </summary>
    public IEnumerator LoadTexture(string absoluteImagePath, MeshRenderer renderer)
    {
        if (renderer != null)
        {
            string finalPath = "";

            /*priority order: Online, Save folder, Core Data Folder*/
            if (absoluteImagePath.ToLower().Contains("http://") || absoluteImagePath.ToLower().Contains("https://"))
            {
                finalPath = absoluteImagePath;
            }
            else if (LevelHandler.EditorSaveLevel != "")
            {
                /*check save folder first*/
                if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
                {
                    if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath)))
                    {
                        finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath);
                    }
                }
            }

            /*then check root folder*/
            if (finalPath == "")
            {
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath)))
                {
                    finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath);
                }
            }

            if (finalPath != "")
            {
                using (WWW www = new WWW(finalPath))
                {
                    yield return www;

                    if (www.error == null)
                    {
                        if (renderer.material != null && renderer.material.mainTexture != null && customTexture) Destroy(renderer.material.mainTexture);
                        Texture2D imgTexture = new Texture2D(4, 4, TextureFormat.DXT5, false);
                        www.LoadImageIntoTexture(imgTexture);
                        renderer.material.SetTexture("_MainTex", imgTexture);
                        customTexture = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clamp wrapping keeps the cookie from repeating beyond the edges of the image.
    /// </summary>
    public IEnumerator LoadLightCookie(string absoluteImagePath, Light light)
    {
        if (light != null)
        {
            string finalPath = "";

            /*priority order: Online, Save folder, Core Data Folder*/
            if (absoluteImagePath.ToLower().Contains("http://") || absoluteImagePath.ToLower().Contains("https://"))
            {
                finalPath = absoluteImagePath;
            }
            else if (LevelHandler.EditorSaveLevel != "")
            {
                /*check save folder first*/
                if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
                {
                    if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath)))
                    {
                        finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath);
                    }
                }
            }

            /*then check root folder*/
            if (finalPath == "")
            {
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath)))
                {
                    finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath);
                }
            }

            if (finalPath != "")
            {
                using (WWW www = new WWW(finalPath))
                {
                    yield return www;

                    if (www.error == null)
                    {
                        if (light.cookie != null && customCookie) Destroy(light.cookie);
                        Texture2D imgTexture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                        www.LoadImageIntoTexture(imgTexture);
                        imgTexture.wrapMode = TextureWrapMode.Clamp;
                        light.cookie = imgTexture;
                        customCookie = true;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Loads the six faces in the order front, back, left, right, up, down, one per call, each call
    /// starting the next. The stage advances only after a successful load, so a missing or failed
    /// face ends the chain and the skybox is not assigned. After the sixth face, the faces go onto
    /// newSky and the ambient lighting is refreshed.
    /// </summary>
    public IEnumerator LoadSky(string front, string back, string left, string right, string up, string down, int stg = 0)
    {
        string fileName = "";

        switch (stg)
        {
            case 0:
                {
                    fileName = front;
                    break;
                }
            case 1:
                {
                    fileName = back;
                    break;
                }
            case 2:
                {
                    fileName = left;
                    break;
                }
            case 3:
                {
                    fileName = right;
                    break;
                }
            case 4:
                {
                    fileName = up;
                    break;
                }
            case 5:
                {
                    fileName = down;
                    break;
                }
        }

        string finalPath = "";
        /*priority order: Online, Save folder, Core Data Folder*/
        if (fileName.ToLower().Contains("http://") || fileName.ToLower().Contains("https://"))
        {
            finalPath = fileName;
        }
        else if (LevelHandler.EditorSaveLevel != "")
        {
            /*check save folder first*/
            if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
            {
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, fileName)))
                {
                    finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, fileName);
                }
            }
        }

        /*then check root folder*/
        if (finalPath == "")
        {
            if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), fileName)))
            {
                finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), fileName);
            }
        }

        if (finalPath != "")
        {
            using (WWW www = new WWW(finalPath))
            {
                yield return www;

                if (www.error == null)
                {
                    Texture2D imgTexture = new Texture2D(4, 4, TextureFormat.DXT5, false);
                    www.LoadImageIntoTexture(imgTexture);
                    imgTexture.wrapMode = TextureWrapMode.Clamp;

                    switch (stg)
                    {
                        case 0:
                            {
                                if (skyFront != null) Destroy(skyFront);
                                skyFront = imgTexture;
                                break;
                            }
                        case 1:
                            {
                                if (skyBack != null) Destroy(skyBack);
                                skyBack = imgTexture;
                                break;
                            }
                        case 2:
                            {
                                if (skyLeft != null) Destroy(skyLeft);
                                skyLeft = imgTexture;
                                break;
                            }
                        case 3:
                            {
                                if (skyRight != null) Destroy(skyRight);
                                skyRight = imgTexture;
                                break;
                            }
                        case 4:
                            {
                                if (skyUp != null) Destroy(skyUp);
                                skyUp = imgTexture;
                                break;
                            }
                        case 5:
                            {
                                if (skyDown != null) Destroy(skyDown);
                                skyDown = imgTexture;
                                break;
                            }
                    }

                    stg += 1;
                    if (stg < 6)
                    {
                        StartCoroutine(LoadSky(front, back, left, right, up, down, stg));
                    }
                    else
                    {
                        /*apply textures and build skybox*/
                        newSky.SetTexture("_FrontTex", skyFront);
                        newSky.SetTexture("_BackTex", skyBack);
                        newSky.SetTexture("_LeftTex", skyLeft);
                        newSky.SetTexture("_RightTex", skyRight);
                        newSky.SetTexture("_UpTex", skyUp);
                        newSky.SetTexture("_DownTex", skyDown);

                        RenderSettings.skybox = newSky;
                        DynamicGI.UpdateEnvironment();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sky material and faces used by the LoadSky chain; each face replaces and destroys the one
    /// loaded before it.
    /// </summary>
    Material newSky;
    Texture skyBack;
    Texture skyFront;
    Texture skyLeft;
    Texture skyRight;
    Texture skyUp;
    Texture skyDown;

    /// <summary>
    /// Changes the material of the ParticleSystemRenderer on this object; the old texture is
    /// destroyed only when this component created it.
    /// </summary>
    public IEnumerator LoadParticleTexture(string absoluteImagePath)
    {
        if (m_Particles != null)
        {
            string finalPath = "";

            /*priority order: Online, Save folder, Core Data Folder*/
            if (absoluteImagePath.ToLower().Contains("http://") || absoluteImagePath.ToLower().Contains("https://"))
            {
                finalPath = absoluteImagePath;
            }
            else if (LevelHandler.EditorSaveLevel != "")
            {
                /*check save folder first*/
                if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
                {
                    if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath)))
                    {
                        finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath);
                    }
                }
            }

            /*then check root folder*/
            if (finalPath == "")
            {
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath)))
                {
                    finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath);
                }
            }

            if (finalPath != "")
            {
                using (WWW www = new WWW(finalPath))
                {
                    yield return www;

                    if (www.error == null)
                    {
                        Texture2D imgTexture = new Texture2D(4, 4, TextureFormat.DXT5, false);
                        www.LoadImageIntoTexture(imgTexture);
                        ParticleSystemRenderer rend = this.GetComponent<ParticleSystemRenderer>();

                        if (rend != null)
                        {
                            if (rend.material.mainTexture != null && customParticle) Destroy(rend.material.mainTexture);
                            rend.material.mainTexture = imgTexture;
                            customParticle = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Changes the trail material's main texture; the old texture is destroyed only when this
    /// component created it.
    /// </summary>
    public IEnumerator LoadTrailTexture(string absoluteImagePath)
    {
        if (m_Trail != null)
        {
            string finalPath = "";

            /*priority order: Online, Save folder, Core Data Folder*/
            if (absoluteImagePath.ToLower().Contains("http://") || absoluteImagePath.ToLower().Contains("https://"))
            {
                finalPath = absoluteImagePath;
            }
            else if (LevelHandler.EditorSaveLevel != "")
            {
                /*check save folder first*/
                if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
                {
                    if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath)))
                    {
                        finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath);
                    }
                }
            }

            /*then check root folder*/
            if (finalPath == "")
            {
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath)))
                {
                    finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath);
                }
            }

            if (finalPath != "")
            {
                using (WWW www = new WWW(finalPath))
                {
                    yield return www;

                    if (www.error == null)
                    {
                        Texture2D imgTexture = new Texture2D(4, 4, TextureFormat.DXT5, false);
                        www.LoadImageIntoTexture(imgTexture);
                        if (m_Trail.material.mainTexture != null && customTrail) Destroy(m_Trail.material.mainTexture);
                        m_Trail.material.mainTexture = imgTexture;
                        customTrail = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each flag is set once this component has put an asset it created onto a target. The matching
    /// loader then destroys the old asset on replacement, and leaves alone one it did not create.
    /// </summary>
    private bool customPaintDecal;
    private bool customTexture;
    private bool customSprite;
    private bool customClip;
    private bool customTrail;
    private bool customParticle;
    private bool customCookie;
    /// <summary>
    /// Replaces paintDecal with the loaded image; the Awake placeholder is not destroyed because
    /// customPaintDecal is still false at that point.
    /// </summary>
    public IEnumerator LoadDecal(string absoluteImagePath)
    {
        string finalPath = "";

        /*priority order: Online, Save folder, Core Data Folder*/
        if (absoluteImagePath.ToLower().Contains("http://") || absoluteImagePath.ToLower().Contains("https://"))
        {
            finalPath = absoluteImagePath;
        }
        else if (LevelHandler.EditorSaveLevel != "")
        {
            /*check save folder first*/
            if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
            {
                if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath)))
                {
                    finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath);
                }
            }
        }

        /*then check root folder*/
        if (finalPath == "")
        {
            if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath)))
            {
                finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath);
            }
        }

        if (finalPath != "")
        {
            using (WWW www = new WWW(finalPath))
            {
                yield return www;

                if (www.error == null)
                {
                    /*modification to reduce gc errors*/
                    if (paintDecal != null && customPaintDecal) Destroy(paintDecal);
                    paintDecal = new Texture2D(4, 4, TextureFormat.DXT5, false);
                    www.LoadImageIntoTexture(paintDecal);
                    customPaintDecal = true;
                }
            }
        }
    }

    public IEnumerator LoadTextFile(string textFile, string storageGlobal, bool actuallyBytes = false)
    {
        LevelHandler.storeString(storageGlobal, "");

        if (textFile != "")
        {
            using (WWW www = new WWW(textFile))
            {
                yield return www;
                if (www.error == null)
                {
                    if (!actuallyBytes)
                    {
                        LevelHandler.storeString(storageGlobal, www.text);
                    }
                    else
                    {
                        LevelHandler.storeString(storageGlobal, System.Text.Encoding.UTF8.GetString(www.bytes));
                    }
                }
            }
        }
    }

    public void ReplaceSpriteWithAsset(string name)
    {
        /*Load an external image onto the renderer*/
        StartCoroutine(LoadSprite(name, m_Sprite));
    }

    public void ReplaceTextureWithAsset(string name)
    {
        /*Load an external image onto the renderer*/
        StartCoroutine(LoadTexture(name, m_Mesh));
    }

    public void ReplaceLightCookieWithAsset(string name)
    {
        /*Load an external image onto the cookie*/
        StartCoroutine(LoadLightCookie(name, m_Light));
    }

    public void ReplaceTerrainHeights(GameObject terrain, string file, int width, int height, float scale)
    {
        /*Load an external heightmap onto the terrain*/
        StartCoroutine(LoadTerrainHeightmap(file, terrain, width, height, scale));
    }

    /// <summary>
    /// The material is created first because only the last LoadSky stage reads newSky.
    /// </summary>
    public void ReplaceSkyWithAsset(string front, string back, string left, string right, string up, string down)
    {
        /*overwrite existing sky*/
        newSky = new Material(Shader.Find("Skybox/6 Sided"));

        /*Load all 6 images onto the sky skybox*/
        StartCoroutine(LoadSky(front, back, left, right, up, down));
    }

    public void ReplaceParticleWithAsset(string name)
    {
        StartCoroutine(LoadParticleTexture(name));
    }

    public void ReplaceTrailWithAsset(string name)
    {
        StartCoroutine(LoadTrailTexture(name));
    }

    /// <summary>
    /// An AudioSource added here gets spatialBlend 1, which makes it fully 3D.
    /// </summary>
    public void ReplaceAudioWithAsset(string name, bool playAtStart = false)
    {
        /*Load an external image onto the renderer*/
        if (m_AudioSource == null)
        {
            m_AudioSource = gameObject.AddComponent<AudioSource>();
            m_AudioSource.spatialBlend = 1;
        }
        StartCoroutine(LoadAudio(name, m_AudioSource, playAtStart));
    }

    /// <summary>
    /// All five maps are cleared so that a stage that loads nothing leaves its map null, not one
    /// left from an earlier material.
    /// </summary>
    public void CreateNewMaterial(string name, string texturemap, string metallicmap = "", string normalmap = "", string heightmap = "", string emissionmap = "", bool applyToSelf = false)
    {
        /*Load all 5 images onto the texture maps*/
        newMat = new Material(Shader.Find("Standard"));
        texMap = metalMap = normalMap = heightMap = emissionMap = null;

        StartCoroutine(LoadNewMaterial(name, texturemap, metallicmap, normalmap, heightmap, emissionmap, applyToSelf));
    }

    /// <summary>
    /// Adds a VideoPlayer and a fully 3D AudioSource when missing, since LoadVideo needs both.
    /// </summary>
    public void ReplaceVideoWithAsset(string name)
    {
        /*Load an external image onto the renderer*/
        if (m_Video == null)
        {
            m_Video = gameObject.AddComponent<VideoPlayer>();
        }
        if (m_AudioSource == null)
        {
            m_AudioSource = gameObject.AddComponent<AudioSource>();
            m_AudioSource.spatialBlend = 1;
        }
        StartCoroutine(LoadVideo(name, m_Video, m_AudioSource));
    }

    /// <summary>
    /// Calls the page's replaceText function with the Lua text.
    /// </summary>
    public void SetScriptText(string luaTxt)
    {
        if (scriptEditor != null)
        {
            scriptEditor.CallFunction("replaceText", luaTxt).Done();
        }
    }

    /// <summary>
    /// Reads the editor element's textContent from the page, stores it as the script, requests a
    /// run and hides the browser. These steps run in that order when the JavaScript result arrives,
    /// not during this call.
    /// </summary>
    public void GetScriptText()
    {
        if (scriptEditor != null)
        {
            scriptEditor.EvalJS("editor.textContent;", "scripted command").Then((ret) => {
                script = (string)ret;
                return script;
            }).Then((_) =>
            {
                RunScript = true;
                return RunScript;
            }).Done((_) =>
            {
                scriptEditor.gameObject.SetActive(false);
            });
        }
    }

    public void ReplaceDecalWithAsset(string name)
    {
        StartCoroutine(LoadDecal(name));
    }

    public void ForceVR()
    {
        if (!XRSettings.enabled)
        {
            StartCoroutine(SwitchToVR());
        }
    }
    /// <summary>
    /// Loads the device named in desiredDevice when another one is loaded, waits one frame because
    /// the device change takes effect at the end of the frame, then enables XR and loads VRScene.
    /// </summary>
    public IEnumerator SwitchToVR()
    {
        string desiredDevice = "Oculus"; //also can "OpenVR"

        if (String.Compare(XRSettings.loadedDeviceName, desiredDevice, true) != 0)
        {
            XRSettings.LoadDeviceByName(desiredDevice);
            yield return null;
        }

        XRSettings.enabled = true;

        SceneManager.LoadScene("VRScene");
    }

    /// <summary>
    /// Shows the shared script browser only when it is hidden. The save and cancel buttons lose
    /// their earlier listeners and are bound to this component, so the last object to open the
    /// editor is the one that receives the text, which is then loaded into the page.
    /// </summary>
    public void OpenScript()
    {
        if (scriptEditor == null)
        {
            GameObject obj = GameObject.FindWithTag("WebScript");

            if (obj != null)
            {
                Transform tr = obj.transform.Find("Browser");
                if (tr != null)
                {
                    scriptEditor = tr.gameObject.GetComponent<Browser>();
                }
            }
        }

        if (scriptEditor != null && !scriptEditor.gameObject.activeInHierarchy)
        {
            scriptEditor.gameObject.SetActive(true);

            GameObject saveBtn = GameObject.FindWithTag("ScriptSave");
            GameObject canBtn = GameObject.FindWithTag("ScriptCancel");

            if (saveBtn != null)
            {
                UnityEngine.UI.Button saveButton = saveBtn.GetComponent<UnityEngine.UI.Button>();
                saveButton.onClick.RemoveAllListeners();
                saveButton.onClick.AddListener(GetScriptText);
            }

            if (canBtn != null)
            {
                UnityEngine.UI.Button cancelButton = canBtn.GetComponent<UnityEngine.UI.Button>();
                cancelButton.onClick.RemoveAllListeners();
                cancelButton.onClick.AddListener(CancelScript);
            }

            SetScriptText(script);
        }
    }

    public void CancelScript()
    {
        if (scriptEditor != null)
        {
            scriptEditor.gameObject.SetActive(false);
        }
    }

    /*poly toolkit stuff*/

    public string lastPolyName = "";
    /// <summary>
    /// Filled by ImPolyCallback from the last successful import.
    /// </summary>
    public string lastPolyAuthor = "";
    public string lastPolyDesc = "";

    /// <summary>
    /// poly is the asset id, and assets/ is prepended to form the asset name. The request is
    /// asynchronous and continues in PolyCallback, then TryImPoly and ImPolyCallback.
    /// </summary>
    public void TryPoly(string poly)
    {
        PolyApi.GetAsset("assets/" + poly, PolyCallback);
    }

    public void PolyCallback(PolyStatusOr<PolyAsset> result)
    {
        if (!result.Ok)
        {
            return; // Do nothing if request failed.
        }
        TryImPoly(result.Value);
    }

    public void TryImPoly(PolyAsset a)
    {
        PolyApi.Import(a, PolyImportOptions.Default(), ImPolyCallback);
    }

    /// <summary>
    /// Attaches the imported object as a child with identity local transform and records the
    /// asset's name, author and description.
    /// </summary>
    public void ImPolyCallback(PolyAsset asset, PolyStatusOr<PolyImportResult> result)
    {
        if (!result.Ok || result == null || result.Value == null || result.Value.gameObject == null)
        {
            // Do nothing if import failed.
            return;
        }
        else
        {
            lastPolyName = asset.displayName;
            lastPolyAuthor = asset.authorName;
            lastPolyDesc = asset.description;
            result.Value.gameObject.transform.parent = this.transform;
            result.Value.gameObject.transform.localPosition = Vector3.zero;
            result.Value.gameObject.transform.localScale = new Vector3(1, 1, 1);
            result.Value.gameObject.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Turns the mesh inside out. Normals are negated, and each triangle's first two indices are
    /// swapped, which reverses winding, so (0, 1, 2) becomes (1, 0, 2). MeshFilter.mesh gives the
    /// object its own copy of the mesh, so the shared mesh asset is left unchanged.
    /// </summary>
    public void FlipNormals()
    {
        MeshFilter mF = null;
        if (m_Mesh != null)
        {
            mF = m_Mesh.gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
        }
        else
        {
            mF = GetComponent(typeof(MeshFilter)) as MeshFilter;
        }
        if (mF != null)
        {
            Mesh mesh = mF.mesh;

            /*invert normals*/
            var normals = mesh.normals;
            for (var i = 0; i < normals.Length; i++)
                normals[i] = -normals[i];
            mesh.normals = normals;

            /*flip triangles*/
            for (var m = 0; m < mesh.subMeshCount; m++)
            {
                var triangles = mesh.GetTriangles(m);
                for (var i = 0; i < triangles.Length; i += 3)
                {
                    var temp = triangles[i];
                    triangles[i] = triangles[i + 1];
                    triangles[i + 1] = temp;
                }
                mesh.SetTriangles(triangles, m);
            }
        }
    }


    /// <summary>
    /// Destroys whatever object is passed, component or GameObject, after the current frame's
    /// update, as Destroy does.
    /// </summary>
    public void RemoveComponent(UnityEngine.Object obj)
    {
        Destroy(obj);
    }
}
