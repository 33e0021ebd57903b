/*
 * Positions an accessory by adding offsets to the local position, rotation and scale it starts
 * with, and pushes its visibility, lit/unlit, shadow, color and backside-flip settings onto its
 * own renderers every frame. Awake records the starting values and links it into the Accessory
 * tree, and SetObject, UnparentAccessory and ParentToAccessory keep each parent's myChildren list
 * matching the Transform hierarchy. Update loads a new texture whenever materialName changes. It
 * deletes the accessory and its subtree once myObject is gone, and deletion also removes the
 * lowercased accessoryName from myScript.myAccessories.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;
using System.IO;
using Siccity.GLTFUtility;

public class Accessory : MonoBehaviour
{
    /// <summary>
    /// If this is empty when Awake runs under a parent, the GameObject name is used; deleteObject
    /// removes the lowercased form from myScript.myAccessories.
    /// </summary>
    public string accessoryName = "";

    /// <summary>
    /// Update starts LoadTexture when this differs from the last value it saw; the value may be an
    /// http(s) URL or a path relative to the level data directory.
    /// </summary>
    public string materialName = "";
    public bool castShadows = true;
    public Color color = Color.white;
    public bool visible = true;
    public bool unlit = false;
    public bool flipBackside = true;

    /// <summary>
    /// Update sets localPosition = startPos + offsetPos every frame, e.g. start (0,1,0) with offset
    /// (2,0,0) gives (2,1,0).
    /// </summary>
    public Vector3 startPos;
    public Vector3 offsetPos;

    public Vector3 startRot;
    public Vector3 offsetRot;

    /// <summary>
    /// The offset is added, not multiplied: scale (1,1,1) with scaleOffset (0.5,0,0) gives
    /// (1.5,1,1).
    /// </summary>
    public Vector3 localScale;
    public Vector3 scaleOffset;

    /// <summary>
    /// Accessories parented to this one; every insert first checks instance IDs so an entry is
    /// never added twice.
    /// </summary>
    public List<Accessory> myChildren = new List<Accessory>();
    public Accessory myParent;
    /// <summary>
    /// Exactly one of obj_lit and obj_unlit is active while visible, chosen by the unlit flag; both
    /// are off when not visible.
    /// </summary>
    [SerializeField] private GameObject obj_lit;
    [SerializeField] private GameObject obj_unlit;
    [SerializeField] private List<Renderer> obj_renderers;
    [SerializeField] private List<FlipTexture> obj_backsides;

    [SerializeField] private GameObject myObject;
    [SerializeField] private RunLUA myScript;

    /// <summary>
    /// The last* fields cache what was last applied so Update only touches renderers when a value
    /// changes; the -1 matches no shadow mode, so a root accessory (whose Awake skips setup)
    /// applies its mode on the first Update.
    /// </summary>
    private string lastMaterialName = "";
    private int lastShadowCastMode = -1;
    private Color lastColor = Color.white;

    /// <summary>
    /// Becomes true once LoadTexture assigns its own texture; only then is the previous mainTexture
    /// destroyed, so the material's original texture is left alone.
    /// </summary>
    private bool customTex = false;

    /// <summary>
    /// Setup only runs for a parented object; a root accessory just has its color reset to white.
    /// </summary>
    void Awake()
    {
        if (transform.parent != null)
        {
            if(accessoryName == "")
            {
                accessoryName = gameObject.name;
            }

            // myObject defaults to the immediate parent, which may itself be an accessory.
            if(myObject == null)
            {
                myObject = transform.parent.gameObject;
            }
            if (myScript == null)
            {
                myScript = myObject.GetComponent<RunLUA>();
            }

            startPos = transform.localPosition;
            startRot = transform.localEulerAngles;

            localScale = transform.localScale;

            lastColor = color;
            // The cache is seeded from castShadows, so renderers are not rewritten on the first
            // frame unless the value changes later.
            if (castShadows)
            {
                lastShadowCastMode = (int)UnityEngine.Rendering.ShadowCastingMode.On;
            }
            else if (!castShadows)
            {
                lastShadowCastMode = (int)UnityEngine.Rendering.ShadowCastingMode.Off;
            }

            // When the parent is an accessory, this one registers itself in the parent's list,
            // which lets the parent's deleteObject reach it.
            Accessory myParentAccessory = transform.parent.gameObject.GetComponent<Accessory>();
            if(myParentAccessory != null)
            {
                myParent = myParentAccessory;

                bool found = false;
                foreach(Accessory g in myParent.myChildren)
                {
                    if(g.gameObject.GetInstanceID() == gameObject.GetInstanceID())
                    {
                        found = true;
                        break;
                    }
                }
                if(found == false)
                {
                    myParent.myChildren.Add(this);
                }
            }

            // Direct child accessories are pointed back at this one, covering children whose own
            // Awake already ran.
            foreach (Transform child in transform)
            {
                Accessory accChild = child.gameObject.GetComponent<Accessory>();
                if(accChild != null)
                {
                    accChild.myParent = this;
                }
            }
            
        }
        else
        {
            color = Color.white;
        }
    }

    /// <summary>
    /// Children are deleted with calledByParent = true so they skip removing themselves from this
    /// list while it is being iterated; the list is cleared afterwards instead.
    /// </summary>
    public void deleteObject(bool calledByParent = false)
    {
        foreach (Accessory item in myChildren)
        {
            item.deleteObject(true);
        }
        myChildren.Clear();

        if (myParent != null && !calledByParent)
        {
            // Searches backwards and removes only the first match by instance ID.
            for (int i = myParent.myChildren.Count - 1; i >= 0; i--)
            {
                if(myParent.myChildren[i].gameObject.GetInstanceID() == gameObject.GetInstanceID())
                {
                    myParent.myChildren.RemoveAt(i);
                    break; //we found ourselves
                }
            }
        }

        if(myScript != null)
        {
            myScript.myAccessories.Remove(accessoryName.ToLower());
        }

        // Unity destroys the object at the end of the frame, after the bookkeeping above.
        Destroy(gameObject);
    }

    /// <summary>
    /// Attaches under obj and uses the given script, or else the RunLUA on obj; if obj carries an
    /// Accessory, this one also joins that accessory's children list.
    /// </summary>
    public void SetObject(GameObject obj, RunLUA script = null)
    {
        myObject = obj;
        if (script != null)
        {
            myScript = script;
        }
        else
        {
            myScript = obj.GetComponent<RunLUA>();
        }
        transform.parent = myObject.transform;

        Accessory myParentAccessory = transform.parent.gameObject.GetComponent<Accessory>();
        if (myParentAccessory != null)
        {
            myParent = myParentAccessory;
            transform.parent = myParentAccessory.transform;

            bool found = false;
            foreach (Accessory g in myParent.myChildren)
            {
                if (g.gameObject.GetInstanceID() == gameObject.GetInstanceID())
                {
                    found = true;
                    break;
                }
            }
            if (found == false)
            {
                myParent.myChildren.Add(this);
            }
        }
    }

    /// <summary>
    /// Leaves the parent's list and hangs directly under myObject again; myObject must still exist.
    /// </summary>
    public void UnparentAccessory()
    {
        if (myParent != null)
        {
            for (int i = myParent.myChildren.Count - 1; i >= 0; i--)
            {
                if (myParent.myChildren[i].gameObject.GetInstanceID() == gameObject.GetInstanceID())
                {
                    myParent.myChildren.RemoveAt(i);
                    break; //we found ourselves
                }
            }
        }
        myParent = null;
        transform.parent = myObject.transform;
    }

    /// <summary>
    /// Moves out of the old parent's list into newParent's list and Transform; newParent must not
    /// be null.
    /// </summary>
    public void ParentToAccessory(Accessory newParent)
    {
        if (myParent != null)
        {
            for (int i = myParent.myChildren.Count - 1; i >= 0; i--)
            {
                if (myParent.myChildren[i].gameObject.GetInstanceID() == gameObject.GetInstanceID())
                {
                    myParent.myChildren.RemoveAt(i);
                    break; //we found ourselves
                }
            }
        }

        transform.parent = newParent.gameObject.transform;
        myParent = newParent;

        bool foundInCurrent = false;
        foreach (Accessory g in myParent.myChildren)
        {
            if (g.gameObject.GetInstanceID() == gameObject.GetInstanceID())
            {
                foundInCurrent = true;
                break;
            }
        }
        if (foundInCurrent == false)
        {
            myParent.myChildren.Add(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(materialName != lastMaterialName)
        {
            StartCoroutine(LoadTexture(materialName));
            lastMaterialName = materialName;
        }

        // A destroyed myObject compares equal to null in Unity, so the whole subtree is removed
        // once its host object disappears.
        if (myObject == null)
        {
            deleteObject();
            return; //The parent object doesn't exist anymore, delete self
        }

        // These are overwritten every frame, so other code has to change the start or offset
        // fields instead of the Transform.
        transform.localPosition = startPos + offsetPos;
        transform.localEulerAngles = startRot + offsetRot;
        transform.localScale = localScale + scaleOffset;

        if(visible)
        {
            if (obj_lit != null)
            {
                if (unlit && obj_lit.activeInHierarchy)
                {
                    obj_lit.SetActive(false);
                }
                else if (!unlit && !obj_lit.activeInHierarchy)
                {
                    obj_lit.SetActive(true);
                }
            }
            if (obj_unlit != null)
            {
                if (unlit && !obj_unlit.activeInHierarchy)
                {
                    obj_unlit.SetActive(true);
                }
                else if (!unlit && obj_unlit.activeInHierarchy)
                {
                    obj_unlit.SetActive(false);
                }
            }
        }
        else
        {
            if (obj_lit != null)
            {
                if (obj_lit.activeInHierarchy)
                {
                    obj_lit.SetActive(false);
                }
            }
            if (obj_unlit != null)
            {
                if (obj_unlit.activeInHierarchy)
                {
                    obj_unlit.SetActive(false);
                }
            }
        }

        // The mode is held as an int so it can be compared with the cached lastShadowCastMode.
        int cur_castShadows = (int)UnityEngine.Rendering.ShadowCastingMode.Off;
        if (castShadows) { cur_castShadows = (int)UnityEngine.Rendering.ShadowCastingMode.On; }

        if (cur_castShadows != lastShadowCastMode || color != lastColor)
        {
            foreach (Renderer r in obj_renderers)
            {
                if (cur_castShadows != lastShadowCastMode)
                {
                    if (castShadows)
                    {
                        r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                    }
                    else
                    {
                        r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    }
                }
                // Renderer.material gives each renderer its own material instance; any exception
                // from the color write is swallowed so one bad renderer does not stop the loop.
                try
                {
                    if (color != lastColor && r.material != null && r.material.HasProperty("_Color"))
                    {
                        r.material.color = color;
                    }
                }
                catch { }
            }

            lastShadowCastMode = cur_castShadows;
            lastColor = color;
        }

        // The flip is pushed every frame with no change check.
        foreach (FlipTexture ftex in obj_backsides)
        {
            ftex.setFlipX(flipBackside);
        }

    }

    /// <summary>
    /// Resolves the path in order: an http(s) URL is used as it is; otherwise the file under the
    /// data directory's EditorSaveLevel folder; otherwise the file directly under the data
    /// directory. E.g. "wood.png" with level "lvl1" tries data/lvl1/wood.png, then data/wood.png.
    /// If nothing is found, nothing changes.
    /// </summary>
    IEnumerator LoadTexture(string absoluteImagePath)
    {
        string finalPath = "";
        // The scheme check is case-insensitive and matches anywhere in the string.
        if (absoluteImagePath.ToLower().Contains("http://") || absoluteImagePath.ToLower().Contains("https://"))
        {
            finalPath = absoluteImagePath;
        }
        else
        {
            if (LevelHandler.EditorSaveLevel != "")
            {
                if (Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel)))
                {
                    if (File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath)))
                    {
                        finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, absoluteImagePath);
                    }
                }
            }
        }

        if (finalPath == "" && File.Exists(Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath)))
        {
            finalPath = "file://" + Path.Combine(LevelHandler.GetDataDir(), absoluteImagePath);
        }

        if (finalPath != "")
        {
            using (WWW localFile = new WWW(finalPath))
            {
                yield return localFile;
                if (localFile.error == null)
                {
                    if (localFile != null)
                    {
                        // The 4x4 size is only a starting value; LoadImageIntoTexture replaces the
                        // contents with the downloaded image.
                        Texture2D m_Texture = new Texture2D(4, 4, TextureFormat.DXT5, false);
                        localFile.LoadImageIntoTexture(m_Texture);
                        // Every renderer gets the same texture object.
                        foreach (Renderer r in obj_renderers)
                        {
                            if (r.material.mainTexture != null && customTex == true)
                            {
                                Destroy(r.material.mainTexture);
                            }
                            r.material.SetTexture("_MainTex", m_Texture);
                        }
                        customTex = true;
                    }
                }
            }
        }
    }
}
