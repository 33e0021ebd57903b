/*
 * Runs a level built with the level editor in play mode. Awake resets the shared static
 * LevelHandler state on every load, but reads the command line only once per process, where it may
 * rewrite the level list file or send play to another scene. Start loads LevelHandler.NextLevel
 * through LE_ExtensionInterface.Load, disables editing, and places the player rig chosen by
 * LevelHandler.PlayerType at the PlayerStartPosition object. Update measures frames per second and
 * swaps rigs when PlayerType changes, carrying over the position. Escape, the VR Start button, the
 * back button and GoEditor all leave through LateLoadEditor, which returns to MainScene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LE_LevelEditor.Core;
using LapinerTools.uMyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

namespace LE_LevelEditor.Example
{
    public class RealGame : MonoBehaviour
    {
        [SerializeField] LE_TerrainTextureConfig TERRAIN_TEXTURE_CONFIG;
        /// <summary>
        /// Terrain layer handed to LE_SaveLoad.LoadLevelDataFromByteArray by both Start and
        /// stackLevel.
        /// </summary>
        [SerializeField] int TERRAIN_LAYER = 28;
        [SerializeField] GameObject PLAYER;
        [SerializeField] GameObject FPSPLAYER;
        [SerializeField] GameObject MOUSEPLAYER;
        [SerializeField] GameObject PLAYERCAM;
        /// <summary>
        /// Each of these receives the script and RunScript flag of the level's start marker once
        /// the level has loaded.
        /// </summary>
        [SerializeField] List<RunLUA> playerScripts = new List<RunLUA>();
        /// <summary>
        /// The three debug toggles are read once by Update and then cleared, so ticking one in the
        /// inspector sets PlayerType a single time.
        /// </summary>
        [SerializeField] bool m_DebugFPS;
        [SerializeField] bool m_DebugMouse;
        [SerializeField] bool m_DebugNormal;
        [SerializeField] OVRPlayerController vrPlayer;

        /// <summary>
        /// Starts at -1, which matches none of the PlayerType values 0 to 3, so the first non-VR
        /// Update always runs the rig-switch block.
        /// </summary>
        private int lastPlayerType = -1;
        /// <summary>
        /// m_timeFPS collects elapsed seconds and m_counterFPS counts frames; m_fps holds the last
        /// full one-second count.
        /// </summary>
        float m_timeFPS = 0;
        int m_counterFPS = 0, m_fps = 0;

        /// <summary>
        /// Set by the shift+right-click debug tool and handed out by getDebugLua; closeDebugWindow
        /// clears it.
        /// </summary>
        [SerializeField] RunLUA debugLua;
        [SerializeField] GameObject debugWindow;

        /// <summary>
        /// Registered with LevelHandler by name in Awake, on every scene load.
        /// </summary>
        [SerializeField] List<NamedMaterial> loadMats = new List<NamedMaterial>();

        private void Awake()
        {
            // Resets time to normal speed. The physics step becomes 0.02 s at scale 1.
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02F * Time.timeScale;
            // LevelHandler is static, so its values outlive scene loads and are reset here on each
            // entry to this scene.
            LevelHandler.sceneLoaded = false;
            LevelHandler.clearObjectGroups();
            LevelHandler.SetEditorRunLua(null);

            LevelHandler.EnablePlayer = true;
            LevelHandler.HidePlayer = false;
            LevelHandler.InTestModule = false;
            LevelHandler.WasInTest = false;

            lastPlayerType = -1;

            LevelHandler.PlayerType = 0;

            foreach (NamedMaterial mat in loadMats)
            {
                LevelHandler.addMaterial(mat.m_Name, mat.m_Material);
            }

            // DidLoadCMDs is static and set at the end of this block, so the switches take effect
            // only on the first load of the process.
            if (!LevelHandler.DidLoadCMDs)
            {
                string[] commandLineArguments = Environment.GetCommandLineArgs();
                bool doStartScene = true;
                bool doVRScene = false;
                string forcedLevel = "";
                bool showBackButton = false;
                bool showEditorToggle = true;
                bool manualLevels = false;

                // Matching is by case-insensitive substring, and only the first matching branch
                // applies. "-Editor" and "--VR" both match. "-forcelevel castle" sets forcedLevel
                // to "castle" and skips past that name.
                for (int i = 0; i < commandLineArguments.Length; i++)
                {
                    if (commandLineArguments[i].ToLower().Contains("editor"))
                    {
                        doStartScene = false; // skip on StartScene
                    }
                    else if (commandLineArguments[i].ToLower().Contains("vr"))
                    {
                        doVRScene = true;
                    }
                    else if (commandLineArguments[i].ToLower().Contains("forcelevel") && commandLineArguments.Length > i + 1)
                    {
                        forcedLevel = commandLineArguments[i + 1];
                        i++; // the level name is no switch
                    }
                    else if (commandLineArguments[i].ToLower().Contains("backbutton"))
                    {
                        showBackButton = true;
                    }
                    else if (commandLineArguments[i].ToLower().Contains("disableshortcut"))
                    {
                        showEditorToggle = false;
                    }
                    else if (commandLineArguments[i].ToLower().Contains("manuallevels"))
                    {
                        manualLevels = true;
                    }
                }

                // Build the level list early
                LevelHandler.SetDataDir(Application.streamingAssetsPath);

                // Unless "manuallevels" is given, the level list file is rebuilt. It holds the
                // name, without extension, of each .txt in the data directory, excluding the list
                // file itself, output_log, level, home and duplicates.
                if (!manualLevels)
                {
                    try
                    {
                        List<string> levelNames = new List<string>();
                        string[] filePaths = Directory.GetFiles(LevelHandler.GetDataDir(), "*.txt");
                        foreach (string file in filePaths)
                        {
                            string fileName = Path.GetFileNameWithoutExtension(file);
                            if (fileName != "_savedLevelFileNames" && fileName != "output_log" && fileName != "level" && fileName != "home" && !levelNames.Contains(fileName))
                            {
                                levelNames.Add(fileName);
                            }
                        }

                        // The false argument overwrites the list instead of appending to it.
                        using (StreamWriter outputFile = new StreamWriter(Path.Combine(LevelHandler.GetDataDir(), "_savedLevelFileNames.txt"), false))
                        {
                            foreach (string s in levelNames)
                            {
                                outputFile.WriteLine(s);
                            }
                        }
                    }
                    catch
                    {

                    }
                }

                // The forced level becomes both the level to play and the editor's save target.
                if (forcedLevel != "")
                {
                    LevelHandler.NextLevel = forcedLevel;
                    LevelHandler.EditorSaveLevel = forcedLevel;
                }

                if (doVRScene)
                {
                    LevelHandler.WasVR = true;
                    StartCoroutine(SwitchToVR());
                }

                LevelHandler.ShowBackBtn = showBackButton;
                LevelHandler.EditorShortcut = showEditorToggle;

                // Without the "editor" switch, the first launch heads back to the editor scene
                // after LateLoadEditor's one-second delay. With it, play stays here, or goes to
                // VRScene when "vr" was also given.
                if (doStartScene)
                {
                    StartCoroutine(LateLoadEditor());
                }
                else if (doVRScene)
                {
                    SceneManager.LoadScene("VRScene");
                }

                if (forcedLevel != "")
                {
                    SceneManager.LoadScene("RunScene");
                }

                LevelHandler.DidLoadCMDs = true;
            }

            // Only one TriggerClickUI is added, however often Awake runs on this object.
            if (gameObject.GetComponent<TriggerClickUI>() == null)
            {
                gameObject.AddComponent<TriggerClickUI>();
            }
        }

        /// <summary>
        /// Loads the Oculus XR device when a different device is active. It waits one frame before
        /// enabling XR, giving the device load time to happen.
        /// </summary>
        System.Collections.IEnumerator SwitchToVR() 
        {
            string desiredDevice = "Oculus"; // Or "OpenVR"
            // The comparison ignores case, so a loaded device name in other capitals does not
            // trigger a reload.
            if (String.Compare(XRSettings.loadedDeviceName, desiredDevice, true) != 0)
            {
                XRSettings.LoadDeviceByName(desiredDevice);
                yield return null;
            }
            XRSettings.enabled = true;
        }

        void Start()
        {
            // Called before the load request is made.
            RealLoadSave.Init();

            // The callback receives an array of level byte arrays and uses only the first. A null
            // or empty result only logs an error, so play goes on without level data.
            Extensions.LE_ExtensionInterface.Load.Delegate(this, delegate (byte[][] p_levelData) { 
                if (p_levelData != null && p_levelData.Length > 0 && p_levelData[0] != null)
                {
                    LE_SaveLoad.DisableLevelEditing(LE_SaveLoad.LoadLevelDataFromByteArray(p_levelData[0],
                                                                                           TERRAIN_LAYER,
                                                                                           TERRAIN_TEXTURE_CONFIG.TERRAIN_TEXTURES,
                                                                                           TERRAIN_TEXTURE_CONFIG.TERRAIN_TEXTURE_SIZES,
                                                                                           TERRAIN_TEXTURE_CONFIG.TERRAIN_TEXTURE_OFFSETS,
                                                                                           false));
                }
                else
                {
                    Debug.LogError("RealGame: No saved level found!");
                }
                // The loading popup is hidden whether or not the level loaded.
                uMyGUI_PopupManager.Instance.HidePopup("loading");

                GameObject start = GameObject.Find("Objects/PlayerStartPosition");

                if (start != null)
                {
                    // The start marker's script moves to every player script, so the level's start
                    // logic keeps running after the marker is destroyed below.
                    RunLUA lua = start.GetComponent<RunLUA>();
                    if (lua != null)
                    {
                        foreach (RunLUA r in playerScripts)
                        {
                            r.script = lua.script;
                            r.RunScript = lua.RunScript;
                        }
                    }

                    // The rig is chosen by PlayerType: 1 is the FPS rig and 2 is the mouse rig.
                    // Any other value, or a missing rig, uses PLAYER and PLAYERCAM. Each rig is
                    // placed one unit along the marker's up axis, so a marker at (0,0,0) with no
                    // rotation puts the player at (0,1,0).
                    if (LevelHandler.WasVR == false)
                    {
                        if (LevelHandler.PlayerType == 1 && FPSPLAYER != null)
                        {
                            PLAYER.SetActive(false);
                            PLAYERCAM.SetActive(false);
                            if (MOUSEPLAYER != null && MOUSEPLAYER.activeInHierarchy == true)
                            {
                                MOUSEPLAYER.SetActive(false);
                            }
                            FPSPLAYER.transform.position = start.transform.position + start.transform.up;
                            FPSPLAYER.transform.rotation = start.transform.rotation;
                            if ((FPSPLAYER.activeInHierarchy == false))
                            {
                                FPSPLAYER.SetActive(true);
                            }
                        }
                        else if (LevelHandler.PlayerType == 2 && MOUSEPLAYER != null)
                        {
                            PLAYER.SetActive(false);
                            PLAYERCAM.SetActive(false);
                            if (FPSPLAYER != null && FPSPLAYER.activeInHierarchy == true)
                            {
                                FPSPLAYER.SetActive(false);
                            }
                            MOUSEPLAYER.transform.position = start.transform.position + start.transform.up;
                            MOUSEPLAYER.transform.rotation = start.transform.rotation;
                            if ((MOUSEPLAYER.activeInHierarchy == false))
                            {
                                MOUSEPLAYER.SetActive(true);
                            }
                        }
                        else
                        {
                            if (MOUSEPLAYER != null && MOUSEPLAYER.activeInHierarchy == true)
                            {
                                MOUSEPLAYER.SetActive(false);
                            }
                            if (FPSPLAYER != null && FPSPLAYER.activeInHierarchy == true)
                            {
                                FPSPLAYER.SetActive(false);
                            }
                            PLAYER.transform.position = start.transform.position + start.transform.up;
                            PLAYER.transform.rotation = start.transform.rotation;
                            if (PLAYER.activeInHierarchy == false)
                            {
                                PLAYER.SetActive(true);
                            }
                            if (PLAYERCAM.activeInHierarchy == false)
                            {
                                PLAYERCAM.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        // In VR, the saved hand-flip, rotation and snap settings go to the scene's
                        // OVRPlayerController, and only PLAYER is moved. No rig is switched on or
                        // off.
                        if (LevelHandler.WasVR)
                        {
                            OVRPlayerController vrMan = FindObjectOfType<OVRPlayerController>();
                            if (vrMan != null)
                            {
                                vrMan.flipHands = LevelHandler.flipVRHands;
                                vrMan.EnableRotation = LevelHandler.rotateVR;
                                vrMan.SnapRotation = LevelHandler.snapVR;
                            }
                        }
                        PLAYER.transform.position = start.transform.position + start.transform.up;
                        PLAYER.transform.rotation = start.transform.rotation;
                    }
                

                    // The marker has done its job and is removed from the loaded level.
                    Destroy(start);
                }
                else
                {
                    Debug.LogError("RealGame: could not find a PlayerStartPosition GameObject!");
                } 
            }, true, LevelHandler.NextLevel);
            
        }

        /// <summary>
        /// Loads a further level by name with the same terrain configuration. It passes true where
        /// Start passes false as the last loader argument, and it does not place the player.
        /// </summary>
        public void stackLevel(string levelName)
        {
            Extensions.LE_ExtensionInterface.Load.Delegate(this, delegate (byte[][] p_levelData) {
                if (p_levelData != null && p_levelData.Length > 0 && p_levelData[0] != null)
                {
                    LE_SaveLoad.DisableLevelEditing(LE_SaveLoad.LoadLevelDataFromByteArray(p_levelData[0],
                                                                                           TERRAIN_LAYER,
                                                                                           TERRAIN_TEXTURE_CONFIG.TERRAIN_TEXTURES,
                                                                                           TERRAIN_TEXTURE_CONFIG.TERRAIN_TEXTURE_SIZES,
                                                                                           TERRAIN_TEXTURE_CONFIG.TERRAIN_TEXTURE_OFFSETS,
                                                                                           true));
                }
                else
                {
                    Debug.LogError("RealGame: No saved level found!");
                }
                uMyGUI_PopupManager.Instance.HidePopup("loading");
            }, true, levelName);
            

        }

        /// <summary>
        /// Test hooks: setting testStack with a non-empty testLevel stacks that level on the next
        /// Update, and clearing testStack keeps it to one load.
        /// </summary>
        public string testLevel = "";
        public bool testStack = false;

        void Update()
        {
            if (testStack && testLevel != "")
            {
                testStack = false;
                stackLevel(testLevel);
            }

            // Subtracting one second keeps the leftover time, so the count stays aligned. For
            // example, 61 frames in 1.02 s gives m_fps = 61, and 0.02 s carries into the next
            // window.
            m_timeFPS += Time.deltaTime;
            m_counterFPS++;
            if (m_timeFPS >= 1.0f)
            {
                --m_timeFPS;
                m_fps = m_counterFPS;
                m_counterFPS = 0;
            }

            LevelHandler.FPS = m_fps;

            // Debug toggles are only honoured outside VR, with FPS first, then mouse, then normal.
            if (LevelHandler.WasVR == false)
            {
                if (m_DebugFPS == true)
                {
                    LevelHandler.PlayerType = 1;
                }
                else if (m_DebugMouse == true)
                {
                    LevelHandler.PlayerType = 2;
                }
                else if (m_DebugNormal == true)
                {
                    LevelHandler.PlayerType = 0;
                }

                m_DebugFPS = false;
                m_DebugMouse = false;
                m_DebugNormal = false;
            }

            // The rig switch runs only when PlayerType differs from the last applied value, and
            // never in VR. If the needed FPS or mouse rig is null, the request falls through to
            // the normal rig.
            if (lastPlayerType != LevelHandler.PlayerType && LevelHandler.WasVR == false)
            {
                // Types 1 and 3 share the FPS rig. Its FreeCam flies for 1 and walks for 3.
                if ((LevelHandler.PlayerType == 1 || LevelHandler.PlayerType == 3) && FPSPLAYER != null)
                {
                    if (PLAYER.activeInHierarchy == true)
                    {
                        PLAYER.SetActive(false);
                    }
                    if (PLAYERCAM.activeInHierarchy == true)
                    {
                        PLAYERCAM.SetActive(false);
                    }
                    if (MOUSEPLAYER != null && MOUSEPLAYER.activeInHierarchy == true)
                    {
                        MOUSEPLAYER.SetActive(false);
                    }

                    // The new rig takes over the pose of the rig just left. Moving between types 1
                    // and 3 keeps the FPS rig's own pose.
                    if (lastPlayerType == 2 && MOUSEPLAYER != null)
                    {
                        FPSPLAYER.transform.position = MOUSEPLAYER.transform.position;
                        FPSPLAYER.transform.rotation = MOUSEPLAYER.transform.rotation;
                    }
                    else if (lastPlayerType != 1 && lastPlayerType != 3)
                    {
                        FPSPLAYER.transform.position = PLAYER.transform.position;
                        FPSPLAYER.transform.rotation = PLAYER.transform.rotation;
                    }

                    if ((FPSPLAYER.activeInHierarchy == false))
                    {
                        FPSPLAYER.SetActive(true);
                    }
                    FreeCam f = FPSPLAYER.GetComponent<FreeCam>();
                    if (f != null)
                    {
                        if (LevelHandler.PlayerType == 1)
                        {
                            f.setFly(true);
                        }
                        else
                        {
                            f.setFly(false);
                        }
                    }
                }
                else if (LevelHandler.PlayerType == 2 && MOUSEPLAYER != null)
                {
                    if (PLAYER.activeInHierarchy == true)
                    {
                        PLAYER.SetActive(false);
                    }
                    if (PLAYERCAM.activeInHierarchy == true)
                    {
                        PLAYERCAM.SetActive(false);
                    }
                    if (FPSPLAYER != null && FPSPLAYER.activeInHierarchy == true)
                    {
                        FPSPLAYER.SetActive(false);
                    }

                    // This mirrors the FPS branch. Coming from type 1 or 3 copies the FPS pose,
                    // and any other previous type except 2 copies PLAYER's pose.
                    if ((lastPlayerType == 1 || lastPlayerType == 3) && FPSPLAYER != null)
                    {
                        MOUSEPLAYER.transform.position = FPSPLAYER.transform.position;
                        MOUSEPLAYER.transform.rotation = FPSPLAYER.transform.rotation;
                    }
                    else if (lastPlayerType != 2)
                    {
                        MOUSEPLAYER.transform.position = PLAYER.transform.position;
                        MOUSEPLAYER.transform.rotation = PLAYER.transform.rotation;
                    }

                    if ((MOUSEPLAYER.activeInHierarchy == false))
                    {
                        MOUSEPLAYER.SetActive(true);
                    }
                }
                else
                {
                    if (MOUSEPLAYER != null && MOUSEPLAYER.activeInHierarchy == true)
                    {
                        MOUSEPLAYER.SetActive(false);
                    }
                    if (FPSPLAYER != null && FPSPLAYER.activeInHierarchy == true)
                    {
                        FPSPLAYER.SetActive(false);
                    }

                    // On the first switch, when lastPlayerType is -1, PLAYER keeps its current
                    // pose.
                    if ((lastPlayerType == 1 || lastPlayerType == 3) && FPSPLAYER != null)
                    {
                        PLAYER.transform.position = FPSPLAYER.transform.position;
                        PLAYER.transform.rotation = FPSPLAYER.transform.rotation;
                    }
                    else if (lastPlayerType == 2 && MOUSEPLAYER != null)
                    {
                        PLAYER.transform.position = MOUSEPLAYER.transform.position;
                        PLAYER.transform.rotation = MOUSEPLAYER.transform.rotation;
                    }

                    if (PLAYER.activeInHierarchy == false)
                    {
                        PLAYER.SetActive(true);
                    }
                    if (PLAYERCAM.activeInHierarchy == false)
                    {
                        PLAYERCAM.SetActive(true);
                    }
                }

                lastPlayerType = LevelHandler.PlayerType;
            }

            if (LevelHandler.WasVR == true)
            {
                // OVRInput.Get reports a held button, but LateLoadEditor disables this component
                // at once, so Update stops and only one coroutine starts.
                if (OVRInput.Get(OVRInput.Button.Start))
                {
                    StartCoroutine(LateLoadEditor());
                }

                // VR movement is halted while LevelHandler.EnablePlayer is false.
                if (vrPlayer != null)
                {
                    if (LevelHandler.EnablePlayer == true)
                    {
                        vrPlayer.SetHaltUpdateMovement(false);
                    }
                    else
                    {
                        vrPlayer.SetHaltUpdateMovement(true);
                    }
                }
            }

            if (LevelHandler.EditorShortcut && Input.GetKeyDown(KeyCode.Escape))
            {
                StartCoroutine(LateLoadEditor());
            }

            // Debug Tools
            if (LevelHandler.DoDebug == true && Input.GetKey(KeyCode.LeftShift) && Input.GetMouseButtonDown(1))
            {

                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    GameObject o = hit.transform.gameObject;
                    RunLUA script = o.GetComponent<RunLUA>();
                    if (script == null && (o != null && o.transform.parent != null))
                    {
                        script = o.transform.parent.GetComponent<RunLUA>();
                    }

                    if (script != null)
                    {
                        try
                        {
                            debugLua = script;
                            if (debugWindow != null)
                            {
                                // Deactivating and then reactivating the window makes its
                                // components' disable and enable handlers run again, so it can
                                // read the newly chosen debugLua.
                                debugWindow.SetActive(false);
                                debugWindow.SetActive(true);
                            }

                        }
                        catch
                        {
                        }

                    }
                }

            }
        }

        void OnGUI()
        {
            if (LevelHandler.ShowBackBtn)
            {
                GUILayout.BeginHorizontal();
                // Pushes the button 400 pixels to the right within the horizontal group.
                GUILayout.Space(400);
                if (GUILayout.Button("Open Editor", GUILayout.Height(40)))
                {
                    StartCoroutine(LateLoadEditor());
                }
                GUILayout.EndHorizontal();
            }
        }

        public void GoEditor()
        {
            StartCoroutine(LateLoadEditor());
        }

        public RunLUA getDebugLua()
        {
            return debugLua;
        }

        /// <summary>
        /// Hides the window and drops the selected script, so getDebugLua returns null until the
        /// next pick.
        /// </summary>
        public void closeDebugWindow()
        {
            if (debugWindow != null)
            {
                debugWindow.SetActive(false);
            }
            debugLua = null;
        }

        System.Collections.IEnumerator LateLoadEditor()
        {
            // Disabling the component stops Update and OnGUI from starting more loads, while this
            // coroutine keeps running. WaitForSeconds uses scaled time, which Awake set to normal
            // speed.
            this.enabled = false;
            uMyGUI_PopupManager.Instance.ShowPopup("loading");

            yield return new WaitForSeconds(1);
            // This flag is set just before MainScene loads, so the editor knows it was entered
            // from play mode.
            RealEditor.m_isComingBackFromGame = true;
            SceneManager.LoadScene("MainScene");
        }
    }

    /// <summary>
    /// Inspector pair that Awake registers with LevelHandler under m_Name.
    /// </summary>
    [System.Serializable]
    public class NamedMaterial
    {
        public string m_Name;
        public Material m_Material;
    }
}
