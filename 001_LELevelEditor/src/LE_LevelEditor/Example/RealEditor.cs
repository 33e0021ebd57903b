/*
 * Runs the level editor's own UI. Play and Export are allowed only when the level was saved after
 * its last change and has a player start object. Export copies the saved level, its folder and the
 * files its scripts reference into a chosen folder; zipped levels are extracted from disk or a URL
 * and then loaded or stacked. Start resets shared LevelHandler state, sets the data directory to
 * streaming assets, reloads the level when coming back from the game and subscribes OnSave and
 * OnLoad, which OnDestroy removes. Each frame Update counts FPS, shows the selected script
 * object's position, rotation or scale in three fields and routes its camera into a preview
 * texture; the updateObject*Field methods write field edits back.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LapinerTools.uMyGUI;
using LightBuzz.Archiver;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using ZenFulcrum.EmbeddedBrowser;

using LE_LevelEditor;
using LE_LevelEditor.Events;
using LE_LevelEditor.Extensions;

namespace LE_LevelEditor.Example
{
    /// <summary>
    /// This example demonstrates the basic steps required to use the level editor in a real scenario.
    /// </summary>
    public class RealEditor : MonoBehaviour
    {
        /// <summary>
        /// When true, Start reloads the level through the Load delegate with an empty level name;
        /// Start clears it again whether or not it was set.
        /// </summary>
        public static bool m_isComingBackFromGame = false;

        [SerializeField] Browser webBrowser;
        [SerializeField] Text position;
        [SerializeField] InputField xField;
        [SerializeField] InputField yField;
        [SerializeField] InputField zField;
        [SerializeField] GameObject CamPreviewUI;
        [SerializeField] RenderTexture CamPreviewTexture;
        [SerializeField] GameObject exportScreen;
        [SerializeField] InputField exportText;
        /// <summary>
        /// Update checks testStack every frame; when it is set and testLevel is not empty, it
        /// stacks testLevel once and clears testStack.
        /// </summary>
        public string testLevel = "";
        public bool testStack = false;

        /// <summary>
        /// Camera currently rendering into CamPreviewTexture; whenever the selection changes or is
        /// cleared, its target texture is removed and it is disabled.
        /// </summary>
        private Camera lastCam = null;
        /// <summary>
        /// Set by Update from the editor's current RunLUA object; when null, the updateObject*Field
        /// methods do nothing.
        /// </summary>
        private GameObject selectedObj = null;
        /// <summary>
        /// 0 = position, 1 = rotation, 2 = scale; any other value leaves the fields and the
        /// transform untouched.
        /// </summary>
        private int editMode = 0;
        /// <summary>
        /// Values last written to the fields. Update compares against them so it rewrites a field
        /// only on a change, and the update methods use them as the base for the other two axes.
        /// </summary>
        private Vector3 lastPos = new Vector3(0, 0, 0);
        private Vector3 lastRot = new Vector3(0, 0, 0);
        private Vector3 lastScale = new Vector3(0, 0, 0);
        /// <summary>
        /// Starts at -1 so the first Update with a selection always fills the fields, since
        /// editMode starts at 0.
        /// </summary>
        private int lastEditMode = -1;
        /// <summary>
        /// Frame of the last save or load. Play and Export need it to be greater than the editor's
        /// LastChangeFrame, so at this negative start they report unsaved changes until OnSave or
        /// LateLoad sets it.
        /// </summary>
        private int m_lastSaveFrame = -100;
        /// <summary>
        /// m_timeFPS sums frame times and m_counterFPS counts frames; m_fps keeps the count from
        /// the last full second.
        /// </summary>
        private float m_timeFPS;
        private int m_counterFPS;
        private int m_fps;

        /// <summary>
        /// Exports the current level and all the resources referenced by it to the directory given in the export field.
        /// <para>Arguments:</para>
        /// NONE
        /// </summary>
        public void PerformExport()
        {
			//This is how you export.
			//MAKE SURE YOU SAVE THE LEVEL BEFORE EXPORTING IT.
			if(exportScreen != null && exportScreen.activeInHierarchy && exportText != null && exportText.text != "")
			{
				// Any exception reaching this outer try, including the rethrow from the level file
				// copy, shows the "Export failed" popup and hides the export screen.
				try
				{
					string dir = exportText.text;
					// Creates any missing parent folders and does nothing if the folder already
					// exists.
					System.IO.Directory.CreateDirectory(dir);

					// The source level folder, level text and thumbnail all take EditorSaveLevel
					// as their name; the export paths below reuse those names under dir. For a
					// level named castle this gives castle.txt, castle.png and a castle folder.
					string theLevelDir = Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel);
					string theLevelFile = Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel+".txt");
					string theLevelImg = Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel+".png");
					
					string exportLevelFile = Path.Combine(dir, LevelHandler.EditorSaveLevel+".txt");
					string exportLevelImg = Path.Combine(dir, LevelHandler.EditorSaveLevel+".png");
					string exportDir = Path.Combine(dir, LevelHandler.EditorSaveLevel);

					System.IO.Directory.CreateDirectory(exportDir);

					// Get Any Files that Are Resources Inside the Level Folder

					try
					{
						// Copies only the files directly in the level folder. File.Copy does not
						// overwrite, so an existing target throws, and the empty catch silently
						// ends this step.
						if(System.IO.Directory.Exists(theLevelDir))
						{
							string[] files = System.IO.Directory.GetFiles(theLevelDir); 
							foreach(string s in files)
							{ 
								// The test is a substring match, so any path containing ".meta" is
								// skipped.
								if(!s.Contains(".meta"))
								{
									System.IO.File.Copy(s, Path.Combine(exportDir, Path.GetFileName(s)));
								}
							} 
						} 
					}catch{} 

					//Get all scripts and their references.
					List<string> referencedFiles = new List<string>();
					try
					{
						// Scans every RunLUA in the scene, not only the selected one.
						RunLUA[] rList = GameObject.FindObjectsOfType<RunLUA>();
						// Matches a quoted literal in single or double quotes, allowing
						// backslash-escaped characters inside; group 1 captures the quote and
						// group 2 an optional backslash.
						string pattern = @"([""'])(?:(?=(\\?))\2.)*?\1";
						foreach(RunLUA rRun in rList)
						{
							foreach (Match m in Regex.Matches(rRun.script, pattern))
							{
								if (m.Success && m.Groups.Count > 0)
								{
									// All groups are visited, but only values with a dot are kept.
									// In practice that is group 0, the whole quoted literal. For
									// example load("models/tree.gltf") adds models/tree.gltf.
									for(int i = 0; i < m.Groups.Count; ++i)
									{
										if(m.Groups[i].Value != "" && m.Groups[i].Value.Contains("."))
										{
											// Removes every double quote, then trims single quotes
											// from both ends.
											referencedFiles.Add(m.Groups[i].Value.Replace("\"", "").Trim('\''));
										}
									}
								}
							}
						}
					}catch{} 

					try
					{
						foreach(string resFile in referencedFiles)
						{
							// URLs are left out; only relative paths are looked up on disk.
							if(resFile != "" && !resFile.Contains("http://") && !resFile.Contains("https://"))
							{
								// The lookup order is the data folder root, then GLTF, PBR and
								// XML; the first existing file wins. A target that already exists
								// is skipped, so a reference repeated across scripts is copied
								// once.
								string theFile = Path.Combine(LevelHandler.GetDataDir(), resFile); //Regular Resource Folder check
								string theFileGLTF = Path.Combine(LevelHandler.GetDataDir(), "GLTF", resFile); //GLTF subfolder
								string theFilePBR = Path.Combine(LevelHandler.GetDataDir(), "PBR", resFile); //PBR subfolder
								string theFileXML = Path.Combine(LevelHandler.GetDataDir(), "XML", resFile); //XML subfolder

								// Keeps the relative path, so models/tree.gltf lands in
								// exportDir/models/tree.gltf; the folder is created first.
								string exportFile = Path.Combine(exportDir, resFile);
								if(File.Exists(theFile) && !File.Exists(exportFile)) //Root Resource Folder
								{
									string theDirs = Path.GetDirectoryName(exportFile);
									if(!Directory.Exists(theDirs))
									{
										Directory.CreateDirectory(theDirs);
									}

									File.Copy(theFile, exportFile);
								}
								else if(File.Exists(theFileGLTF) && !File.Exists(exportFile)) //GLTF Model
								{
									string theDirs = Path.GetDirectoryName(exportFile);
									if(!Directory.Exists(theDirs))
									{
										Directory.CreateDirectory(theDirs);
									}

									if(resFile.ToLower().Contains(".gltf"))
									{
										string gltfFolder = Path.Combine(LevelHandler.GetDataDir(), "GLTF", Path.GetFileNameWithoutExtension(resFile));
										// Path.Combine with a single element returns it unchanged,
										// so this is theDirs.
										string exportGLTFDir = Path.Combine(new string[]{theDirs});
										if(Directory.Exists(gltfFolder))
										{
											string[] gltffiles = System.IO.Directory.GetFiles(gltfFolder); 
											foreach(string s in gltffiles)
											{ 
												if(!s.Contains(".meta"))
												{
													File.Copy(s, Path.Combine(exportGLTFDir, Path.GetFileName(s)));
												}
											} 
										} 
									}
									File.Copy(theFileGLTF, exportFile);
								}
								else if(File.Exists(theFilePBR) && !File.Exists(exportFile)) //PBR Model
								{
									string theDirs = Path.GetDirectoryName(exportFile);
									if(!Directory.Exists(theDirs))
									{
										Directory.CreateDirectory(theDirs);
									}

									File.Copy(theFilePBR, exportFile);
								}
								else if(File.Exists(theFileXML) && !File.Exists(exportFile)) //XML Model
								{
									string theDirs = Path.GetDirectoryName(exportFile);
									if(!Directory.Exists(theDirs))
									{
										Directory.CreateDirectory(theDirs);
									}

									File.Copy(theFileXML, exportFile);
								}
							}
						} 
					}catch{} 

					//Ok we have all of our resources. Let's move on to copying over the files.

					try
					{
						// The level file and thumbnail are copied last; either one is skipped if
						// it does not exist.
						if(File.Exists(theLevelFile)) //Get the Level file
						{
							File.Copy(theLevelFile, exportLevelFile);
						}
						if(File.Exists(theLevelImg)) //Get the Thumbnail Preview
						{
							File.Copy(theLevelImg, exportLevelImg); 
						}
					}catch
					{
						throw; // the export failed: the popup below says so
					}

					// Open folder
					Application.OpenURL("file://"+dir); 

					// Reached only if every step above finished or swallowed its errors.
					exportScreen.SetActive(false);
				}
				catch
				{
					((uMyGUI_PopupText)uMyGUI_PopupManager.Instance.ShowPopup("text")).SetText("Unable to export!", "Export failed!").ShowButton("ok");
					exportScreen.SetActive(false);
				}
			}
        }

		/// <summary>
		/// Checks run in order: saved after the last change, then playable, then open the export
		/// screen with a suggested path. A failed check shows a popup instead.
		/// </summary>
		public void OnExportButtonClick()
		{
			if (m_lastSaveFrame > LE_LevelEditor.LE_LevelEditorMain.Instance.LastChangeFrame)
			{
				string errorMsg;
				bool levelIsPlayable = IsLevelPlayable(out errorMsg);
				
				if (levelIsPlayable)
				{
					// Only when the screen is hidden, so a second click does not overwrite a path
					// the user has already typed.
					if(exportScreen != null && !exportScreen.activeInHierarchy)
					{
						exportScreen.SetActive(true);

						// The suffix is the short date for the current culture with only '/'
						// turned into '-', then the unpadded hour, minute and second. For 9:05:07
						// the suffix ends in _9-5-7.
						string branch = "_" + System.DateTime.Now.ToShortDateString().Replace('/', '-') + "_" + System.DateTime.Now.Hour + "-" + System.DateTime.Now.Minute + "-" + System.DateTime.Now.Second;

						if(exportText != null)
						{
							//Set the Export Text to the Export Version's Folder Directory.
							exportText.text = Path.Combine(LevelHandler.GetDataDir(), "Export", LevelHandler.EditorSaveLevel+branch);
						}
					}
				}
				else
				{
					((uMyGUI_PopupText)uMyGUI_PopupManager.Instance.ShowPopup("text")).SetText("Game logic objects missing!", errorMsg).ShowButton("ok");
				}
			}
			else
			{
				((uMyGUI_PopupText)uMyGUI_PopupManager.Instance.ShowPopup("text")).SetText("Unsaved Changes!", @"There are unsaved changes. You need to save the level before you can export it!").ShowButton("ok");
			}
		}

		/// <summary>
		/// URLs are handed to the DownloadLevel coroutine. Otherwise the zip is looked up first in
		/// the editor's save folder and then in the data folder root, and extracted into the data
		/// folder. If isLevel is set, the level loads or stacks when a matching .txt exists there,
		/// even if no zip was found.
		/// </summary>
		public void ExtractLevel(string fname, bool isLevel = false, bool stack = false)
		{
			if(fname.ToLower().Contains("http://") || fname.ToLower().Contains("https://"))
			{
				StartCoroutine(DownloadLevel(fname, isLevel, stack));
				return;
			}

			bool hasFile = false;
			// The save folder is checked only when EditorSaveLevel is set and its folder exists.
			if(LevelHandler.EditorSaveLevel != "" && Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel))) //Check editor load folder first.
			{
				if(File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, fname)))
				{
					DecompressInto(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, fname), LevelHandler.GetDataDir());
					hasFile = true;
				}
			}

			if(!hasFile) //Last check the root folder - playing a pre-built level or loading - resource.
			{
				if(File.Exists(Path.Combine(LevelHandler.GetDataDir(), fname)))
				{
					DecompressInto(Path.Combine(LevelHandler.GetDataDir(), fname), LevelHandler.GetDataDir());
				}
			}

			// The level name is the zip name without its extension; forest.zip needs forest.txt in
			// the data folder.
			if(isLevel && File.Exists(Path.Combine(LevelHandler.GetDataDir(), Path.GetFileNameWithoutExtension(fname)+".txt")))
			{
				if(stack)
					stackLevel(Path.GetFileNameWithoutExtension(fname));
				else
					TryLoadLevel(Path.GetFileNameWithoutExtension(fname));
			}
		}

		/// <summary>
		/// Reads every entry name before extracting. If any entry would resolve outside destDir, a
		/// warning is logged and nothing at all is extracted; otherwise Archiver extracts the whole
		/// archive.
		/// </summary>
		private static void DecompressInto(string zipPath, string destDir)
		{
			// The trailing separator makes the prefix test exact. With root ".../data/", an entry
			// resolving to ".../data2/x" does not start with it and is rejected.
			string root = Path.GetFullPath(string.IsNullOrEmpty(destDir) ? "." : destDir);
			if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				root += Path.DirectorySeparatorChar;

			using(FileStream fs = File.OpenRead(zipPath))
			using(System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(fs, System.IO.Compression.ZipArchiveMode.Read))
			{
				foreach(System.IO.Compression.ZipArchiveEntry entry in zip.Entries)
				{
					string full = Path.GetFullPath(Path.Combine(root, entry.FullName));
					// The comparison ignores case.
					if(!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
					{
						Debug.LogWarning("Archive entry outside the data folder: " + entry.FullName);
						return;
					}
				}
			}

			Archiver.Decompress(zipPath, destDir);
		}

		/// <summary>
		/// An empty URL does nothing. Otherwise the zip is downloaded, written to temp.zip in
		/// persistentDataPath (replacing any earlier file), extracted into the data folder, and
		/// then handled by the same isLevel and stack rules as ExtractLevel.
		/// </summary>
		public IEnumerator DownloadLevel(string url, bool isLevel = false, bool stack = false)
		{
			if(url != "")
			{
				using(WWW www = new WWW(url))
				{
					// Suspends the coroutine until the download completes or fails.
					yield return www;

					// A null error means success; on failure nothing is written or loaded.
					if(www.error == null)
					{
						byte[] b = www.bytes;
						string fnamepath = Path.Combine(Application.persistentDataPath, "temp.zip");
						File.WriteAllBytes(fnamepath, b);
						if(File.Exists(fnamepath))
						{
							DecompressInto(fnamepath, LevelHandler.GetDataDir());

							// The level name comes from the last URL segment without its
							// extension; .../forest.zip gives forest.
							if(isLevel && File.Exists(Path.Combine(LevelHandler.GetDataDir(), Path.GetFileNameWithoutExtension(url)+".txt")))
							{
								if(stack)
									stackLevel(Path.GetFileNameWithoutExtension(url));
								else
									TryLoadLevel(Path.GetFileNameWithoutExtension(url));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the same saved and playable gates as export. It then shows the loading popup and,
		/// after LatePlay's short delay, loads VRScene when WasVR is set and RunScene otherwise.
		/// </summary>
		public void OnPlayButtonClick()
		{
			if (m_lastSaveFrame > LE_LevelEditorMain.Instance.LastChangeFrame)
			{
				string errorMsg;
				bool levelIsPlayable = IsLevelPlayable(out errorMsg);

				if (levelIsPlayable)
				{
					uMyGUI_PopupManager.Instance.ShowPopup("loading");

					if(!LevelHandler.WasVR)
						StartCoroutine(LatePlay("RunScene"));
					else
						StartCoroutine(LatePlay("VRScene"));
				}
				else
				{
					((uMyGUI_PopupText)uMyGUI_PopupManager.Instance.ShowPopup("text")).SetText("Game logic objects missing!", errorMsg).ShowButton("ok");
				}
			}
			else
			{
				((uMyGUI_PopupText)uMyGUI_PopupManager.Instance.ShowPopup("text")).SetText("Unsaved Changes!", @"There are unsaved changes. You need to save the level before you can play it!").ShowButton("ok");
			}
		}

		public void OnDocumentationBtn()
		{
			Application.OpenURL("https://docs.example/index.php/docs/");
		}

		/// <summary>
		/// Runs another button's onClick listeners, so one UI control can trigger another; a null
		/// button is ignored.
		/// </summary>
		public void ClickOther(Button other)
		{
			if(other != null)
			{
				other.onClick.Invoke();
			}
		}

		public void EnableDebug()
		{
			LevelHandler.DoDebug = !LevelHandler.DoDebug;
			Debug.Log("Debug mode: " + LevelHandler.DoDebug);
		}

		/// <summary>
		/// SwitchToVR starts only when VR is turned on and XR is not yet enabled; turning VR off
		/// leaves XR settings as they are.
		/// </summary>
		public void EnableVR()
		{
			LevelHandler.WasVR = !LevelHandler.WasVR;
			Debug.Log("VR enabled: " + LevelHandler.WasVR);

			if(LevelHandler.WasVR && !XRSettings.enabled)
				StartCoroutine(SwitchToVR());
		}

		/// <summary>
		/// Loads the named XR device only if a different one is loaded, waits one frame so the load
		/// can take effect, then enables XR.
		/// </summary>
		public IEnumerator SwitchToVR()
		{
			// device names "Oculus", "OpenVR", "None"
			var desiredDevice = "Oculus"; // case insensitive

			// xr device not yet loaded
			if(string.Compare(XRSettings.loadedDeviceName, desiredDevice, true) != 0)
			{
				XRSettings.LoadDeviceByName(desiredDevice);
				yield return null;
			}
			XRSettings.enabled = true;
		}

		public void OnOpenLevelsDir()
		{
			Application.OpenURL("file://"+LevelHandler.GetDataDir());
		}

		public void OnOpenStreamingAssets()
		{
			Application.OpenURL("file://"+Application.streamingAssetsPath);
		}

        /// <summary>
        /// Runs the editor script of the currently selected RunLUA, if there is one.
        /// </summary>
        public void TestRunScript()
        {
            RunLUA lua = LevelHandler.GetEditorRunLua();

            if (lua != null)
            {
                lua.EditorScript();
            }
        }

        /// <summary>
        /// Moves the selected object to its parent's world position. The local selectedObj here
        /// hides the field, which stays unchanged.
        /// </summary>
        public void MoveToParent()
        {
            RunLUA lua = LevelHandler.GetEditorRunLua();

            if (lua != null)
            {
                GameObject selectedObj = lua.gameObject;

                if (selectedObj.transform.parent != null)
                {
                    selectedObj.transform.position = selectedObj.transform.parent.position;
                }
            }
        }

        /// <summary>
        /// Shows the script browser only when it is hidden and an input field is given, then sends
        /// that field's text into the page.
        /// </summary>
        public void OpenBrowser(InputField theScript)
        {
					if(webBrowser != null && !webBrowser.gameObject.activeInHierarchy && theScript != null)
					{
									webBrowser.gameObject.SetActive(true);
									SetBrowserText(theScript.text);
					}
        }

			public void SetBrowserText(string luaTxt)
			{
				if(webBrowser != null)
				{
					// Calls the page's replaceText function with the script text.
					webBrowser.CallFunction("replaceText", luaTxt).Done();
				}
			}

        /// <summary>
        /// Reads the page's editor.textContent and copies it into the input field. The browser is
        /// hidden only after the text has been stored.
        /// </summary>
        public void GetBrowserText(InputField theScript)
        {
            if (webBrowser != null && theScript != null)
            {
                webBrowser.EvalJS("editor.textContent;", "scripted command")
										.Then(delegate(JSONNode ret) { return theScript.text = (string)ret; })
                    .Done(delegate(string _)
                    {
                        webBrowser.gameObject.SetActive(false);
                    });
            }
        }

        public void CancelBrowser()
        {
            if (webBrowser != null)
            {
                webBrowser.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Called from the UI with 0, 1 or 2; see editMode.
        /// </summary>
        public void SetEditMode(int mode)
        {
            editMode = mode;
        }

        public void OnExitBtn()
        {
            UnityEngine.Application.Quit();
        }

        /// <summary>
        /// Sets the editor up fresh: shows the cursor, restores normal time (fixedDeltaTime 0.02 ×
        /// 1 = 0.02), clears shared LevelHandler state and the current selection, and points the
        /// data folder at streaming assets. It then reloads the level when returning from the game
        /// and subscribes to save and load events.
        /// </summary>
        private void Start()
        {
            //Unlock and show the cursor
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Time.timeScale = 1.0f;
            Time.fixedDeltaTime = 0.02F * Time.timeScale;
            LevelHandler.TitleDataReset();
            LevelHandler.LoadTime = 1.0f;
            LevelHandler.FlyPlayer = true;
            LevelHandler.clearObjectGroups();
            LevelHandler.SetEditorRunLua(null);

            //Let realloadsave script know we need to setup the editor's data
			RealLoadSave.Init();
            // Every path in this class that uses GetDataDir resolves under this folder.
            LevelHandler.SetDataDir(Application.streamingAssetsPath);

			if(m_isComingBackFromGame)
			{
				//We Came Back From Our Game, So Reload Everything
				LE_LevelEditor.Extensions.LE_ExtensionInterface.Load.Delegate.Invoke(this, delegate(byte[][] p_levelData)
				{
					// If the editor is not ready yet, loading waits until ExecuteWhenReady runs
					// the callback.
					if (LE_LevelEditorMain.Instance.IsReady)
					{
						StartCoroutine(LateLoad(LE_LevelEditorMain.Instance.GetLoadEvent(true), p_levelData));
					}
					else
					{
						LE_LevelEditorMain.Instance.ExecuteWhenReady(() =>
						{
							StartCoroutine(LateLoad(LE_LevelEditorMain.Instance.GetLoadEvent(true), p_levelData));
						});
					}
				}, 
				true, "");
			}
			m_isComingBackFromGame = false;

			//Register to the level editor's save and load events
			LE_EventInterface.OnSave += OnSave;
			// These handlers are removed in OnDestroy.
			LE_EventInterface.OnLoad += OnLoad;
        }

		/// <summary>
		/// Follows the same load path as TryLoadLevel, but passes false to GetLoadEvent, skips the
		/// .txt existence check and hides the loading popup as soon as the data arrives.
		/// </summary>
		public void stackLevel(string levelName)
		{
			LE_LevelEditor.Extensions.LE_ExtensionInterface.Load.Delegate.Invoke(this, delegate(byte[][] p_levelData)
				{
					if (LE_LevelEditorMain.Instance.IsReady)
					{
						StartCoroutine(LateLoad(LE_LevelEditorMain.Instance.GetLoadEvent(false), p_levelData));
					}
					else
					{
						LE_LevelEditorMain.Instance.ExecuteWhenReady(() =>
						{
							StartCoroutine(LateLoad(LE_LevelEditorMain.Instance.GetLoadEvent(false), p_levelData));
						});
					}
					uMyGUI_PopupManager.Instance.HidePopup("loading");
				}, 
				true, levelName);
		}

		void Update()
        {
			if(testStack && testLevel != "")
			{
				testStack = false;
				stackLevel(testLevel);
			}

            // Subtracting one second keeps any overshoot: a 1.02 s window carries 0.02 s into the
            // next. m_fps is the number of frames counted in the last full window.
            m_timeFPS += Time.deltaTime;
            m_counterFPS++;
            if (m_timeFPS >= 1f)
            {
                m_timeFPS--;
                m_fps = m_counterFPS;
                m_counterFPS = 0;
            }
            LevelHandler.FPS = m_fps;

            //This is where show the position of the object that is selected
            if (position != null)
            {
                string str = "";
                RunLUA lua = LevelHandler.GetEditorRunLua();

                // With nothing selected, the preview camera is released at once.
                if (lua == null)
                {
                    selectedObj = null;
                    if(lastCam != null)
                    {
						lastCam.targetTexture = null;
						lastCam.enabled = false;
						lastCam = null;
                    }
                }

				if(lua != null && CamPreviewUI != null && CamPreviewTexture != null)
				{
					// Mirror objects and objects without a camera get no preview.
					if(lua.m_Camera != null && !lua.isMirror)
					{
						// Turns off the previous preview camera when it belongs to a different
						// object than the current selection.
						if(lastCam != null && lastCam.gameObject.GetInstanceID() != lua.gameObject.GetInstanceID())
						{
							lastCam.targetTexture = null;
							lastCam.enabled = false;
						}
						//Render preview of Script in level & remove Selected Object's preview to free up resources.
						lua.m_Camera.targetTexture = CamPreviewTexture;
						// NameToLayer returns -1 for an unknown layer name, and C# masks the shift
						// count, so in that case bit 31 is cleared instead.
						lua.m_Camera.cullingMask &= ~(1 << LayerMask.NameToLayer("UI")); //Disable UI showing up in previewed cameras.
						lua.m_Camera.cullingMask &= ~(1 << LayerMask.NameToLayer("Ignore Raycast")); //Disable Arrow Showing Up Also
						lua.m_Camera.enabled = true;
						lastCam = lua.m_Camera;
					}
					else
					{
						if(lastCam != null && lastCam.gameObject.GetInstanceID() != lua.gameObject.GetInstanceID())
						{
							lastCam.targetTexture = null;
							lastCam.enabled = false;
						}
						lastCam = null;
					}
				}

				// The preview panel stays visible only while a preview camera is active.
				if(lastCam != null && !CamPreviewUI.activeInHierarchy)
				{
					CamPreviewUI.SetActive(true);
				}
				else if(lastCam == null && CamPreviewUI.activeInHierarchy)
				{
					CamPreviewUI.SetActive(false);
				}

				//Setting the XYZ Fields.
                if (lua != null && xField != null && yField != null && zField != null)
                {
                    selectedObj = lua.gameObject;

                    //Init to avoid error
                    Vector3 pos = new Vector3(0, 0, 0);
                    bool updateFields = false;
                    // Fields are rewritten only when the mode changes or the shown value changes,
                    // so text the user is typing is not overwritten every frame.
                    if (editMode != lastEditMode)
                    {
                        updateFields = true;
                        lastEditMode = editMode;
                    }

                    //Try move/scale/rotate base on current edit mode
                    if (editMode == 0)
                    {
                        str = "Position" + Environment.NewLine;
                        pos = selectedObj.transform.position;
                        if (pos != lastPos)
                        {
                            updateFields = true;
                            lastPos = pos;
                        }
                    }
                    else if (editMode == 1)
                    {
                        str = "Rotation" + Environment.NewLine;
                        pos = selectedObj.transform.eulerAngles;
                        if (pos != lastRot)
                        {
                            updateFields = true;
                            lastRot = pos;
                        }
                    }
                    else if (editMode == 2)
                    {
                        str = "Scale" + Environment.NewLine;
                        pos = selectedObj.transform.localScale;
                        if (pos != lastScale)
                        {
                            updateFields = true;
                            lastScale = pos;
                        }
                    }

                    if (updateFields)
                    {
                        //Update the XYZ values
                        xField.text = string.Format("{0:0.000}", pos.x);
                        // Formats with three decimals; 1.23456 becomes "1.235".
                        yField.text = string.Format("{0:0.000}", pos.y);
                        zField.text = string.Format("{0:0.000}", pos.z);
                    }
                }
                else
                {
                    //If nothing is selected, then clean/zero all the fields
                    selectedObj = null;
                    // Also reached when any of the three fields is unassigned. The fields are
                    // reset to "0" every frame and the last values are cleared, so the next
                    // selection always refreshes the fields.
                    str = "Select Object" + Environment.NewLine;
                    xField.text = "0";
                    yField.text = "0";
                    zField.text = "0";
                    lastPos = Vector3.zero;
                    lastRot = Vector3.zero;
                    lastScale = Vector3.zero;
                    if(lastCam != null)
                    {
						lastCam.targetTexture = null;
						lastCam.enabled = false;
						lastCam = null;
                    }
                }
                //Set the text box
                position.text = str;
            }
        }

        //The methods below will be changing the selected object's transform.

        public void updateObjectXField()
        {
            // TryParse sets x to 0 when the text is not a number, so bad input moves that axis to
            // 0. The other axes come from the last values Update saw: with lastPos (1,2,3) and "5"
            // typed, the position becomes (5,2,3).
            if (selectedObj != null)
            {
                float x = 0.0f;
                float.TryParse(xField.text, out x);

                Vector3 pos = new Vector3(0, 0, 0);

                if (editMode == 0)
                {
                    pos = selectedObj.transform.position;
                    lastPos.x = x;
                    selectedObj.transform.position = lastPos;
                }
                else if (editMode == 1)
                {
                    pos = selectedObj.transform.eulerAngles;
                    lastRot.x = x;
                    selectedObj.transform.eulerAngles = lastRot;
                }
                else if (editMode == 2)
                {
                    pos = selectedObj.transform.localScale;
                    lastScale.x = x;
                    selectedObj.transform.localScale = lastScale;
                }
            }
        }

        /// <summary>
        /// Same as updateObjectXField for the Y axis.
        /// </summary>
        public void updateObjectYField()
        {
            if (selectedObj != null)
            {
                float y = 0.0f;
                float.TryParse(yField.text, out y);

                Vector3 pos = new Vector3(0, 0, 0);

                if (editMode == 0)
                {
                    pos = selectedObj.transform.position;
                    lastPos.y = y;
                    selectedObj.transform.position = lastPos;
                }
                else if (editMode == 1)
                {
                    pos = selectedObj.transform.eulerAngles;
                    lastRot.y = y;
                    selectedObj.transform.eulerAngles = lastRot;
                }
                else if (editMode == 2)
                {
                    pos = selectedObj.transform.localScale;
                    lastScale.y = y;
                    selectedObj.transform.localScale = lastScale;
                }
            }
        }

        /// <summary>
        /// Same as updateObjectXField for the Z axis.
        /// </summary>
        public void updateObjectZField()
        {
            if (selectedObj != null)
            {
                float z = 0.0f;
                float.TryParse(zField.text, out z);

                Vector3 pos = new Vector3(0, 0, 0);

                if (editMode == 0)
                {
                    pos = selectedObj.transform.position;
                    lastPos.z = z;
                    selectedObj.transform.position = lastPos;
                }
                else if (editMode == 1)
                {
                    pos = selectedObj.transform.eulerAngles;
                    lastRot.z = z;
                    selectedObj.transform.eulerAngles = lastRot;
                }
                else if (editMode == 2)
                {
                    pos = selectedObj.transform.localScale;
                    lastScale.z = z;
                    selectedObj.transform.localScale = lastScale;
                }
            }
        }


        /// <summary>
        /// Clears the editor selection and releases the preview camera and its texture.
        /// </summary>
        public void ClearPreviewCam()
        {
            LevelHandler.SetEditorRunLua(null);
            //Save some resources, in case the window is hidden.
            if(lastCam != null)
            {
                lastCam.targetTexture = null;
                lastCam.enabled = false;
                lastCam = null;
            }
        }

        public void TryLoadLevel(string name)
        {
			//All Level Names Should NOT Contain the .txt File Ending.
			//If it does, we will remove it.
			//Since we add it in other areas of the code.
			if(name.Contains(".txt"))
			{
				// Replace removes every ".txt" in the name; "forest.txt" becomes "forest".
				name = name.Replace(".txt", "");
			}

            // Nothing happens unless the level text file exists in the data folder.
            if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), name+".txt")))
            {
                // NextLevel is set before the load and is also the name passed to the Load
                // delegate.
                LevelHandler.NextLevel = name;

				LE_LevelEditor.Extensions.LE_ExtensionInterface.Load.Delegate.Invoke(this, delegate(byte[][] p_levelData)
				{
					if (LE_LevelEditorMain.Instance.IsReady)
					{
						StartCoroutine(LateLoad(LE_LevelEditorMain.Instance.GetLoadEvent(true), p_levelData));
					}
					else
					{
						LE_LevelEditorMain.Instance.ExecuteWhenReady(() =>
						{
							StartCoroutine(LateLoad(LE_LevelEditorMain.Instance.GetLoadEvent(true), p_levelData));
						});
					}
				}, 
				true, LevelHandler.NextLevel);
            }
        }

        private void OnDestroy()
        {
            LE_EventInterface.OnSave -= OnSave;
            LE_EventInterface.OnLoad -= OnLoad;
            // Removes all remaining handlers from the event interface, not only the two above.
            LE_EventInterface.UnregisterAll();
        }

        private void OnSave(object p_sender, LE_SaveEvent p_args)
        {
            // Recording the frame makes Play and Export see a save that is newer than the last
            // change.
            m_lastSaveFrame = Time.frameCount;
            LE_LevelEditor.Extensions.LE_ExtensionInterface.Save.Delegate.Invoke(this, p_args.SavedLevelData, p_args.SavedLevelMeta, p_args.RemovedDuplicatesCount);
        }

        private void OnLoad(object p_sender, LE_LoadEvent p_args)
        {
            // Passes false and an empty name. The data must be exactly two non-null arrays, level
            // data then meta; otherwise the loading popup is hidden and a "no saved level" message
            // is shown.
            LE_LevelEditor.Extensions.LE_ExtensionInterface.Load.Delegate.Invoke(this, delegate(byte[][] p_levelData)
            {
                if (p_levelData != null && p_levelData.Length == 2 && p_levelData[0] != null 
                    && p_levelData[1] != null)
                {
                    StartCoroutine(LateLoad(p_args, p_levelData));
                }
                else
                {
                    uMyGUI_PopupManager.Instance.HidePopup("loading");

                    ((uMyGUI_PopupText)uMyGUI_PopupManager.Instance.ShowPopup("text")).SetText("No saved level found!", "You first need to save a level!\nNo saved level was found!\nIn the webplayer the level must be in the clipboard!").ShowButton("ok");
                }
            }, false, "");
        }

        /// <summary>
        /// Waits 0.3 s, hides the loading popup, loads level data and then meta, and waits for the
        /// end of the frame. It then turns the main camera toward the player start, if there is
        /// one.
        /// </summary>
        private IEnumerator LateLoad(LE_LoadEvent p_args, byte[][] p_data)
        {
            yield return new WaitForSeconds(0.3f);
            uMyGUI_PopupManager.Instance.HidePopup("loading");
            p_args.LoadLevelDataFromBytesCallback(p_data[0]);
            p_args.LoadLevelMetaFromBytesCallback(p_data[1]);
            yield return new WaitForEndOfFrame();

            GameObject spawn = GameObject.Find("Objects/PlayerStartPosition");
            if(spawn != null)
				Camera.main.transform.LookAt(spawn.transform.position, Vector3.up);
			//Set this to the next frame from on load to avoid odd unwanted change frame issues with the scripts being reloaded.
			m_lastSaveFrame = Time.frameCount + 1;
		}

		/// <summary>
		/// Waits 0.3 s before switching scenes, so the loading popup shown by OnPlayButtonClick can
		/// appear first.
		/// </summary>
		private IEnumerator LatePlay(string p_sceneName)
		{
            yield return new WaitForSeconds(0.3f);
            SceneManager.LoadScene(p_sceneName);
		}

        /// <summary>
        /// The only check is for an active object at Objects/PlayerStartPosition. GameObject.Find
        /// skips inactive objects, so an inactive start position also fails.
        /// </summary>
        private bool IsLevelPlayable(out string o_errorMessage)
        {
            if (GameObject.Find("Objects/PlayerStartPosition") == null)
            {
                o_errorMessage = "You must define the\n<b>player start position</b>\nfor this level!\n1. Go to Objects->GameLogic in the right window.\n2. Drag and drop the player capsule into the level.";
                return false;
            }
            o_errorMessage = "";
            return true;
        }

	}
}
