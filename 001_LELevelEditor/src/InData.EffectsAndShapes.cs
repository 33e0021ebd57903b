/*
 * Exposes the effect controls of the object behind myScript: its line renderer points, trail
 * renderer, camera clearing, skybox, paint decals, and immediate drawing with the Shapes library.
 * Most methods first check that myScript, and where needed its m_Line or m_Trail, exist. If the
 * script is there but the renderer is missing, they log through debugLog instead of throwing.
 * Positions and colours arrive as comma text such as "1,2,3" or "1,0,0,1", split on commas and
 * read with float.TryParse, so a bad field becomes 0 rather than an error. Decal settings live on
 * myScript and are read later by paintDecal and eraseDecal, so the setters must run before a paint
 * for their values to apply. The static Draw settings from shapes2D, shapes3D and
 * shapesTransparent likewise shape every later Shapes call, and shapesDisc, shapesRing and
 * shapesPie read Draw.DiscGeometry to choose how to orient their shape.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using ZED;
using UnityEngine.Video;
using Cyborg.Scripting;
using Newtonsoft.Json;
using Oculus.Interaction;
using Oculus.Interaction.Input;
using MoonSharp.Interpreter;
using UnityEngine.Assertions.Must;
using Siccity.GLTFUtility;
using LightBuzz.Archiver;
using System.IO.Compression;
using Shapes;
using System.Linq.Expressions;

partial class InData
{

    /// <summary>
    /// Removes one stored point and rebuilds the renderer from the list. A negative index or one
    /// past the end does nothing, and so does a script without a line renderer.
    /// </summary>
    public void removeLinePoint(int pointNo)
    {
        // The bounds check keeps negative indexes and those at or past the end out of RemoveAt.
        // For example, with 3 points, pointNo 3 is skipped.
        if (myScript != null && myScript.m_Line != null && pointNo >= 0 && myScript.m_LinePoints.Count > pointNo)
        {
            // RemoveAt shifts every later point down one slot, so with points 0 to 4, removing 2
            // makes the old point 3 the new point 2.
            myScript.m_LinePoints.RemoveAt(pointNo);
            // Copies the edited list back to the renderer so the drawn line matches the stored
            // points.
            UpdateLine();
        }

        // Reached after the removal attempt, so a script without a line renderer logs and keeps
        // its list untouched, because the first condition needs m_Line.
        if (myScript != null && myScript.m_Line == null)
        {
            debugLog("No line renderer attached!");
        }
    }

    /// <summary>
    /// Counts the stored point list and not the renderer's positionCount; the two agree after each
    /// UpdateLine. The count is returned even when no line renderer is attached, and only a missing
    /// myScript gives 0.
    /// </summary>
    public int getLinePointTotal()
    {
        if (myScript != null)
        {
            return myScript.m_LinePoints.Count;
        }

        if (myScript != null && myScript.m_Line == null)
        {
            debugLog("No line renderer attached!");
        }
        return 0;
    }

    /// <summary>
    /// Returns a point as "x,y,z" text, in the same comma form that the setters parse. A negative
    /// index or one past the end gives an empty string.
    /// </summary>
    public string getLinePointPos(int pointNo)
    {
        string str = "";
        // Reads the stored list directly, so it works without a line renderer. The bounds rule is
        // the same as in removeLinePoint.
        if (myScript != null && pointNo >= 0 && myScript.m_LinePoints.Count > pointNo)
        {
            str = myScript.m_LinePoints[pointNo].x+","+ myScript.m_LinePoints[pointNo].y + "," + myScript.m_LinePoints[pointNo].z;
            return str;
        }

        // Reached only when the index was out of range or myScript is missing; a script without a
        // renderer then logs before the empty string is returned.
        if (myScript != null && myScript.m_Line == null)
        {
            debugLog("No line renderer attached!");
        }
        return str;

    }

    /// <summary>
    /// Sets positionCount before SetPositions so the renderer holds exactly as many positions as
    /// the list, which drops old ones left after a removal. It needs myScript and m_Line to be
    /// non-null and does not check them itself; removeLinePoint checks first.
    /// </summary>
    void UpdateLine()
    {
        myScript.m_Line.positionCount = myScript.m_LinePoints.Count;
        myScript.m_Line.SetPositions(myScript.m_LinePoints.ToArray());
    }
    /// <summary>
    /// Chooses myScript's own camera first, then Camera.main only when useMainAsBackup is true. If
    /// neither exists, the call does nothing and logs nothing.
    /// </summary>
    public void blurCamera(bool _tf, bool useMainAsBackup=true)
    {

        Camera useCam = null;

        if (myScript != null)
        {         
            if (myScript.m_Camera != null)
            {
                useCam = myScript.m_Camera;
            }
        }

        if (useCam == null)
        {
            if (useMainAsBackup)
            {
                useCam = Camera.main;
            }
        }

        if (useCam != null)
        {
            if (_tf)
            {
                // With Nothing, the camera does not clear its buffer between frames, so earlier
                // frames stay under the new one and moving objects leave smears.
                useCam.clearFlags = CameraClearFlags.Nothing;
            }
            else
            {
                // Turning the effect off always sets Skybox, not whatever clear mode the camera
                // had before it was turned on.
                useCam.clearFlags = CameraClearFlags.Skybox;
            }

        }

    }

    //Trail properties
    public void setTrailTime(float seconds)
    {
        // TrailRenderer.time is how many seconds each trail point lives, so larger values give
        // longer trails.
        if(myScript != null)
        {
            if(myScript.m_Trail != null)
            {
                myScript.m_Trail.time = seconds;
            }
        }

        if (myScript != null && myScript.m_Trail == null)
        {
            debugLog("No trail renderer attached!");
        }
    }


    /// <summary>
    /// Returns -1 as the marker for a missing script or trail, since a real trail time is not
    /// negative.
    /// </summary>
    public float getTrailTime()
    {
        if (myScript != null)
        {
            if (myScript.m_Trail != null)
            {
                return myScript.m_Trail.time;
            }
        }

        if (myScript != null && myScript.m_Trail == null)
        {
            debugLog("No trail renderer attached!");
        }
        return -1.0f;
    }

    /// <summary>
    /// Only passes the filename on; finding and applying the file is done in ReplaceTrailWithAsset.
    /// </summary>
    public void setTrailTexture(string filename)
    {

        if (myScript != null)
        {
            if (myScript.m_Trail != null)
            {
                myScript.ReplaceTrailWithAsset(filename);
            }
        }

        if (myScript != null && myScript.m_Trail == null)
        {
            debugLog("No trail renderer attached!");
        }
    }

    public void setTrailTextureStretch(bool _tf)
    {
        if (myScript != null)
        {
            if (myScript.m_Trail != null)
            {
                // Stretch maps the texture once over the whole trail length, while Tile repeats it
                // along the trail.
                if (_tf)
                {
                    myScript.m_Trail.textureMode = LineTextureMode.Stretch;
                }
                else
                {
                    myScript.m_Trail.textureMode = LineTextureMode.Tile;
                }
                
            }
        }

        if (myScript != null && myScript.m_Trail == null)
        {
            debugLog("No trail renderer attached!");
        }
    }

    /// <summary>
    /// Expects "r,g,b" or "r,g,b,a" with values from 0 to 1. With only three fields, alpha is 1,
    /// so "1,0,0" gives an opaque red. With fewer than three fields, the colour is left
    /// unchanged. A field that fails to parse becomes 0.
    /// </summary>
    public void setTrailColor(string color)
    {
        //split string into into 4 values
        float splitR = 0;
        float splitG = 0;
        float splitB = 0;
        // Alpha starts at 1 so a three-field string gives an opaque colour.
        float splitA = 1;

        // A null string throws here, before any script check.
        string[] data = color.Split(',');

        if (data.Length > 2)
        {
            float.TryParse(data[0], out splitR);
            float.TryParse(data[1], out splitG);
            float.TryParse(data[2], out splitB);

            if (data.Length > 3) {
                float.TryParse(data[3], out splitA);
            }

            // The overload does its own myScript and trail checks, so this call is safe to make
            // without them.
            setTrailColor(splitR,splitG,splitB,splitA);
        }

        if (myScript != null && myScript.m_Trail == null)
        {
            debugLog("No trail renderer attached!");
        }
    }

    public void setTrailColor(float r,float g, float b, float a)
    {
        Color newColor = new Color(r, g, b, a);
        if (myScript != null)
        {
            if (myScript.m_Trail != null)
            {
                // Start and end share one colour, so the trail has no gradient; getTrailColor
                // reads only startColor.
                myScript.m_Trail.startColor = newColor;
                myScript.m_Trail.endColor = newColor;
            }
        }

        if (myScript != null && myScript.m_Trail == null)
        {
            debugLog("No trail renderer attached!");
        }
    }

    /// <summary>
    /// Builds "r,g,b,a" from startColor, so opaque red reads back as "1,0,0,1", which setTrailColor
    /// accepts again. With no script or trail the result is an empty string.
    /// </summary>
    public string getTrailColor()
    {
        string str = "";
        if (myScript != null)
        {
            if (myScript.m_Trail != null)
            {
                Color col = myScript.m_Trail.startColor;
                str = col.r+","+ col.g + "," + col.b + "," + col.a;
            }
        }

        if (myScript != null && myScript.m_Trail == null)
        {
            debugLog("No trail renderer attached!");
        }
        return str;
    }


    public void setTrailSize(float size)
    {
        if (myScript != null)
        {
            if (myScript.m_Trail != null)
            {
                // Equal start and end widths keep the trail from tapering, which is why
                // getTrailSize can return startWidth alone.
                myScript.m_Trail.startWidth = size;
                myScript.m_Trail.endWidth = size;
            }
        }

        if (myScript != null && myScript.m_Trail == null)
        {
            debugLog("No trail renderer attached!");
        }
    }

    public float getTrailSize()
    {
        if (myScript != null)
        {
            if (myScript.m_Trail != null)
            {
                return myScript.m_Trail.startWidth; 
            }
        }

        if (myScript != null && myScript.m_Trail == null)
        {
            debugLog("No trail renderer attached!");
        }
        // -1 marks a missing script or trail, the same convention as getTrailTime.
        return -1.0f;
    }

    /// <summary>
    /// The six face names go to ReplaceSkyWithAsset in the order front, back, left, right, up,
    /// down, so arguments must follow that order. A missing script does nothing and logs nothing.
    /// </summary>
    public void createSky(string front, string back, string left, string right, string up, string down)
    {

        if (myScript != null)
        {
            myScript.ReplaceSkyWithAsset(front, back, left, right, up, down);
        }
    }

    /// <summary>
    /// Casts a ray and paints a decal at every collider it passes through, not just the first. The
    /// origin comes from manualPos if that is non-empty. Otherwise it comes from myScript's own
    /// object when index is negative, or from storedObjs[index]. A non-empty manualDir then
    /// replaces the direction.
    /// </summary>
    public void paintDecal(int index=-1, string manualPos ="", string manualDir="")
    {

        if (myScript != null)
        {
            //use 0.0.0 position as backup
            Vector3 startPos = new Vector3(0, 0, 0);
            // Both vectors start at zero, so a case that sets neither of them casts from the world
            // origin with no direction.
            Vector3 startDir = new Vector3(0, 0, 0);

            // This branch sets only the position, so startDir stays (0,0,0) unless manualDir is
            // also given.
            if (manualPos != "")
            {
                string[] data = manualPos.Split(',');
                // Fewer than three fields, as in "1,2", leave the origin at (0,0,0).
                if (data.Length > 2)
                {
                    float splitX = 0;
                    float splitY = 0;
                    float splitZ = 0;
                    float.TryParse(data[0], out splitX);
                    float.TryParse(data[1], out splitY);
                    float.TryParse(data[2], out splitZ);
                    startPos.x = splitX;
                    startPos.y = splitY;
                    startPos.z = splitZ;
                }
            }

            else if (index < 0)
            {
                startPos = myScript.gameObject.transform.position;
                startDir = myScript.gameObject.transform.forward;
            }
            else if (index < storedObjs.Count)
            {
                GameObject storedObj = storedObjs[index];
                
                if (storedObj != null)
                {
                    startPos = storedObj.transform.position;
                    startDir = storedObj.transform.forward;
                }
            }

            // Applied after the origin is chosen, so a given direction replaces the forward axis
            // of the script's object or the stored object.
            if (manualDir != "")
            {
                string[] data = manualDir.Split(',');
                // Fewer than three fields keep whatever direction the origin branch chose.
                if (data.Length > 2)
                {
                    float splitX = 0;
                    float splitY = 0;
                    float splitZ = 0;
                    float.TryParse(data[0], out splitX);
                    float.TryParse(data[1], out splitY);
                    float.TryParse(data[2], out splitZ);
                    startDir.x = splitX;
                    startDir.y = splitY;
                    startDir.z = splitZ;
                }
            }

            // RaycastAll uses no distance or layer limit here, so every collider along the ray is
            // hit.
            RaycastHit[] hitList = Physics.RaycastAll(startPos, startDir);

            for(int i=0;i< hitList.Length; i++)
            {
                Transform hitObj = hitList[i].collider.transform;

                // A random colour is drawn for each hit and written back into decalColor, so it
                // stays as the stored colour after the call. The three-argument Color gives alpha
                // 1.
                if (myScript.randomDecalColor) {
                    myScript.decalColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
                }

                if (myScript.randomDecalAngle)
                {
                    // The random angle in the range 0 to 360 is also stored on the script,
                    // replacing any angle set by setDecalAngle.
                    myScript.decalAngle = (UnityEngine.Random.Range(0f, 360f));
                }

                // Colour and angle go to evteRio.UVPaint before each Create call, so every hit
                // gets the values chosen for it in this pass.
                evteRio.UVPaint.DecalColor(myScript.decalColor);

                evteRio.UVPaint.AngleInDegrees(myScript.decalAngle);

                // The decal faces along the ray through LookRotation(startDir), uses the texture
                // in myScript.paintDecal, and has its size from decalSize.
                evteRio.UVPaint.Create(hitObj.gameObject, hitList[i].point, Quaternion.LookRotation(startDir), myScript.paintDecal, evteRio.UVPaint.DecalSize(myScript.decalSize));
            }

        }

    }


    public void setDecalGFX(string name)
    {
        if (myScript != null)
        {
            
            // Only passes the name on; loading the graphic is done in ReplaceDecalWithAsset.
            myScript.ReplaceDecalWithAsset(name);

        }
    }

    /// <summary>
    /// Unlike setTrailColor, too few fields do not leave the colour unchanged: they reset it to
    /// opaque white. Four fields set all channels, and three set RGB with alpha 1, so "0,0,1" gives
    /// opaque blue while "0.5" gives white.
    /// </summary>
    public void setDecalColor(string color)
    {
        if (myScript != null)
        {
            string[] data = color.Split(',');

            float valR = 1f;
            float valG = 1f;
            float valB = 1f;
            float valA = 1f;


            // The four-field test comes first, so the three-field branch runs only for exactly
            // three fields.
            if (data.Length > 3)
            {
                float.TryParse(data[0], out valR);
                float.TryParse(data[1], out valG);
                float.TryParse(data[2], out valB);
                float.TryParse(data[3], out valA);
            }
            else if (data.Length > 2)
            {
                float.TryParse(data[0], out valR);
                float.TryParse(data[1], out valG);
                float.TryParse(data[2], out valB);
            }

            myScript.decalColor = new Color(valR, valG, valB, valA);
        }
    }

    public void setDecalSize(float s)
    {
        if (myScript != null)
        {
            // Stored only; it takes effect on the next paintDecal or eraseDecal, which wraps it
            // with evteRio.UVPaint.DecalSize.
            myScript.decalSize = s;
        }
    }

    public void setDecalAngle(float a)
    {
        if (myScript != null)
        {
            myScript.decalAngle = a;
        }
    }

    public void decalRandomColor(bool _tf)
    {
        if (myScript != null)
        {
            // While this is true, each decal hit overwrites decalColor, so a colour set earlier
            // with setDecalColor is lost after the next paint or erase.
            myScript.randomDecalColor = _tf;
        }
    }

    public void decalRandomAngle(bool _tf)
    {
        if (myScript != null)
        {
            myScript.randomDecalAngle = _tf;
        }
    }

    /// <summary>
    /// Chooses its ray exactly as paintDecal does, but calls Restore instead of Create on each hit.
    /// With the random flags on, it also draws fresh colours and angles and stores them on the
    /// script.
    /// </summary>
    public void eraseDecal(int index = -1, string manualPos = "", string manualDir = "")
    {

        if (myScript != null)
        {
            //use 0.0.0 position as backup
            Vector3 startPos = new Vector3(0, 0, 0);
            Vector3 startDir = new Vector3(0, 0, 0);

            if (manualPos != "")
            {
                string[] data = manualPos.Split(',');
                if (data.Length > 2)
                {
                    float splitX = 0;
                    float splitY = 0;
                    float splitZ = 0;
                    float.TryParse(data[0], out splitX);
                    float.TryParse(data[1], out splitY);
                    float.TryParse(data[2], out splitZ);
                    startPos.x = splitX;
                    startPos.y = splitY;
                    startPos.z = splitZ;
                }
            }

            else if (index < 0)
            {
                startPos = myScript.gameObject.transform.position;
                startDir = myScript.gameObject.transform.forward;
            }
            else if (index < storedObjs.Count)
            {
                // An out-of-range index or a null slot again leaves the ray at the origin with no
                // direction.
                GameObject storedObj = storedObjs[index];

                if (storedObj != null)
                {
                    startPos = storedObj.transform.position;
                    startDir = storedObj.transform.forward;
                }
            }

            if (manualDir != "")
            {
                string[] data = manualDir.Split(',');
                if (data.Length > 2)
                {
                    float splitX = 0;
                    float splitY = 0;
                    float splitZ = 0;
                    float.TryParse(data[0], out splitX);
                    float.TryParse(data[1], out splitY);
                    float.TryParse(data[2], out splitZ);
                    startDir.x = splitX;
                    startDir.y = splitY;
                    startDir.z = splitZ;
                }
            }

            RaycastHit[] hitList = Physics.RaycastAll(startPos, startDir);

            for (int i = 0; i < hitList.Length; i++)
            {
                Transform hitObj = hitList[i].collider.transform;

                if (myScript.randomDecalColor)
                {
                    myScript.decalColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
                }

                if (myScript.randomDecalAngle)
                {
                    myScript.decalAngle = (UnityEngine.Random.Range(0f, 360f));
                }

                evteRio.UVPaint.DecalColor(myScript.decalColor);

                evteRio.UVPaint.AngleInDegrees(myScript.decalAngle);

                // Restore gets the same arguments that Create gets in paintDecal, so an erase
                // aimed like an earlier paint covers the same spot and size.
                evteRio.UVPaint.Restore(hitObj.gameObject, hitList[i].point, Quaternion.LookRotation(startDir), myScript.paintDecal, evteRio.UVPaint.DecalSize(myScript.decalSize));
            }

        }

    }

    /// <summary>
    /// Sets lines and discs back to flat 2D geometry, the counterpart of shapes3D.
    /// </summary>
    public void shapes2D()
    {
        // Both settings are static on Draw, so they change every later Shapes call, not just this
        // object's.
        Draw.LineGeometry = LineGeometry.Flat2D;
        Draw.DiscGeometry = DiscGeometry.Flat2D;
    }

    public void shapes3D()
    {
        // With Billboard set, shapesDisc, shapesRing and shapesPie orient their shape by
        // myScript's forward axis instead of a fixed rotation.
        Draw.LineGeometry = LineGeometry.Volumetric3D;
        Draw.DiscGeometry = DiscGeometry.Billboard;
    }

    public void shapesTransparent(bool _tf)
    {
        if (_tf)
        {
            // BlendMode is static Draw state and stays in effect for later shapes until it is
            // changed again.
            Draw.BlendMode = ShapesBlendMode.Transparent;
        }
        else
        {
            Draw.BlendMode = ShapesBlendMode.Opaque;
        }

    }

    /// <summary>
    /// Draws one line from comma text. It is white by default, an empty endColor gives one solid
    /// colour, dashed picks LineDashed, and roundedEnd switches the caps from square to round.
    /// </summary>
    public void shapesLine(string start, string end, string color="1,1,1,1", float thickness=1.0f, bool dashed=false, string endColor="", bool roundedEnd = false)
    {
        Vector3 newStart = new Vector3(0, 0, 0);
        Vector3 newEnd = new Vector3(0, 0, 0);
        Color startColor = new Color(1, 1, 1, 1);
        Color newEndColor = new Color(1, 1, 1, 1);


        string[] data = start.Split(',');
        // Fewer than three fields leave the point at (0,0,0); the same holds for the end point
        // below.
        if (data.Length > 2)
        {
            float.TryParse(data[0], out newStart.x);
            float.TryParse(data[1], out newStart.y);
            float.TryParse(data[2], out newStart.z);
        }

        string[] endParts = end.Split(',');
        if (endParts.Length > 2)
        {
            float.TryParse(endParts[0], out newEnd.x);
            float.TryParse(endParts[1], out newEnd.y);
            float.TryParse(endParts[2], out newEnd.z);
        }

        string[] colorParts = color.Split(',');
        // The four-field case sets alpha too; three fields keep the default alpha of 1, and fewer
        // keep opaque white.
        if (colorParts.Length > 3)
        {
            float.TryParse(colorParts[0], out startColor.r);
            float.TryParse(colorParts[1], out startColor.g);
            float.TryParse(colorParts[2], out startColor.b);
            float.TryParse(colorParts[3], out startColor.a);
        }
        else if (colorParts.Length > 2)
        {
            float.TryParse(colorParts[0], out startColor.r);
            float.TryParse(colorParts[1], out startColor.g);
            float.TryParse(colorParts[2], out startColor.b);
        }

        // The end colour copies the start, so leaving endColor empty draws a single colour.
        // "1,0,0" with endColor "0,0,1" fades from red to blue.
        newEndColor = startColor;

        // Needs a comma, so a bare value like "1" is ignored. A two-field string passes this test,
        // but neither branch below runs, so the end colour stays as the start colour.
        if (endColor != "" && endColor.Contains(","))
        {
            string[] endColorParts = endColor.Split(',');
            if (endColorParts.Length > 3)
            {
                float.TryParse(endColorParts[0], out newEndColor.r);
                float.TryParse(endColorParts[1], out newEndColor.g);
                float.TryParse(endColorParts[2], out newEndColor.b);
                float.TryParse(endColorParts[3], out newEndColor.a);
            }
            else if (endColorParts.Length > 2)
            {
                float.TryParse(endColorParts[0], out newEndColor.r);
                float.TryParse(endColorParts[1], out newEndColor.g);
                float.TryParse(endColorParts[2], out newEndColor.b);
            }
        }

        LineEndCap cap = LineEndCap.Square;
        if (roundedEnd)
        {
            cap = LineEndCap.Round;
        }

        if (dashed) {
            Draw.LineDashed(newStart, newEnd, thickness, cap, startColor, newEndColor);
        }
        else{
            Draw.Line(newStart, newEnd, thickness, cap, startColor, newEndColor);
        }
    }

    /// <summary>
    /// Draws a filled disc at a parsed position. A valid endColor turns it into an angular gradient
    /// from the start colour to the end colour.
    /// </summary>
    public void shapesDisc(string position, float radius=1.0f, string color = "1,1,1,1", string endColor="")
    {
        Vector3 newPos = new Vector3(0, 0, 0);
        Color startColor = new Color(1, 1, 1, 1);
        Color newEndColor = new Color(1, 1, 1, 1);


        string[] data = position.Split(',');
        if (data.Length > 2)
        {
            float.TryParse(data[0], out newPos.x);
            float.TryParse(data[1], out newPos.y);
            float.TryParse(data[2], out newPos.z);
        }

        string[] colorParts = color.Split(',');
        if (colorParts.Length > 3)
        {
            float.TryParse(colorParts[0], out startColor.r);
            float.TryParse(colorParts[1], out startColor.g);
            float.TryParse(colorParts[2], out startColor.b);
            float.TryParse(colorParts[3], out startColor.a);
        }
        else if (colorParts.Length > 2)
        {
            float.TryParse(colorParts[0], out startColor.r);
            float.TryParse(colorParts[1], out startColor.g);
            float.TryParse(colorParts[2], out startColor.b);
        }

        // Set only when an end colour is actually parsed. Unlike shapesLine, which always passes
        // both colours, this picks a different Draw call.
        bool useGradient = false;

        if (endColor != "" && endColor.Contains(","))
        {
            string[] endColorParts = endColor.Split(',');
            if (endColorParts.Length > 3)
            {
                float.TryParse(endColorParts[0], out newEndColor.r);
                float.TryParse(endColorParts[1], out newEndColor.g);
                float.TryParse(endColorParts[2], out newEndColor.b);
                float.TryParse(endColorParts[3], out newEndColor.a);
                useGradient = true;
            }
            else if (endColorParts.Length > 2)
            {
                float.TryParse(endColorParts[0], out newEndColor.r);
                float.TryParse(endColorParts[1], out newEndColor.g);
                float.TryParse(endColorParts[2], out newEndColor.b);
                useGradient = true;
            }
        }

        // The script's forward axis is used only in billboard mode and with a script present.
        // Otherwise the disc uses the identity rotation, including in billboard mode when myScript
        // is null.
        if (Draw.DiscGeometry == DiscGeometry.Billboard && myScript != null)
        {
            if (useGradient)
            {
                Draw.DiscGradientAngular(newPos, myScript.gameObject.transform.forward, radius, startColor, newEndColor);
            }
            else
            {
                Draw.Disc(newPos, myScript.gameObject.transform.forward, radius, startColor);
            }
            
        }
        else
        {
            if (useGradient)
            {
                Draw.DiscGradientAngular(newPos, Quaternion.identity, radius, startColor, newEndColor);
            }
            else
            {
                Draw.Disc(newPos, Quaternion.identity, radius, startColor);
            }
        }

        
    }

    /// <summary>
    /// Chooses one of eight Draw calls from three switches: billboard or fixed rotation, gradient
    /// or solid, dashed or plain. Parsing and the gradient rule match shapesDisc.
    /// </summary>
    public void shapesRing(string position, float radius = 1.0f, float thickness=1.0f, string color = "1,1,1,1", string endColor = "", bool dashed=false)
    {
        Vector3 newPos = new Vector3(0, 0, 0);
        Color startColor = new Color(1, 1, 1, 1);
        Color newEndColor = new Color(1, 1, 1, 1);


        string[] data = position.Split(',');
        if (data.Length > 2)
        {
            float.TryParse(data[0], out newPos.x);
            float.TryParse(data[1], out newPos.y);
            float.TryParse(data[2], out newPos.z);
        }

        string[] colorParts = color.Split(',');
        if (colorParts.Length > 3)
        {
            float.TryParse(colorParts[0], out startColor.r);
            float.TryParse(colorParts[1], out startColor.g);
            float.TryParse(colorParts[2], out startColor.b);
            float.TryParse(colorParts[3], out startColor.a);
        }
        else if (colorParts.Length > 2)
        {
            float.TryParse(colorParts[0], out startColor.r);
            float.TryParse(colorParts[1], out startColor.g);
            float.TryParse(colorParts[2], out startColor.b);
        }

        bool useGradient = false;

        if (endColor != "" && endColor.Contains(","))
        {
            string[] endColorParts = endColor.Split(',');
            if (endColorParts.Length > 3)
            {
                float.TryParse(endColorParts[0], out newEndColor.r);
                float.TryParse(endColorParts[1], out newEndColor.g);
                float.TryParse(endColorParts[2], out newEndColor.b);
                float.TryParse(endColorParts[3], out newEndColor.a);
                useGradient = true;
            }
            else if (endColorParts.Length > 2)
            {
                float.TryParse(endColorParts[0], out newEndColor.r);
                float.TryParse(endColorParts[1], out newEndColor.g);
                float.TryParse(endColorParts[2], out newEndColor.b);
                useGradient = true;
            }
        }

        // Same orientation rule as shapesDisc: the script's forward axis in billboard mode with a
        // script, identity rotation otherwise.
        if (Draw.DiscGeometry == DiscGeometry.Billboard && myScript != null)
        {
            if (useGradient)
            {
                if (dashed) { 
                    Draw.RingGradientAngularDashed(newPos, myScript.gameObject.transform.forward, radius, thickness, startColor, newEndColor);
                }
                else
                {
                    Draw.RingGradientAngular(newPos, myScript.gameObject.transform.forward, radius, thickness, startColor, newEndColor);
                }
                
            }
            else
            {
                if (dashed)
                {
                    Draw.RingDashed(newPos, myScript.gameObject.transform.forward, radius, thickness, startColor);
                }
                else
                {
                    Draw.Ring(newPos, myScript.gameObject.transform.forward, radius, thickness, startColor);
                }
                
            }

        }
        else
        {
            if (useGradient)
            {
                if (dashed)
                {
                    Draw.RingGradientAngularDashed(newPos, Quaternion.identity, radius, thickness, startColor, newEndColor);
                }
                else
                {
                    Draw.RingGradientAngular(newPos, Quaternion.identity, radius, thickness, startColor, newEndColor);
                }
            }
            else
            {
                if (dashed)
                {
                    Draw.RingDashed(newPos, Quaternion.identity, radius, thickness, startColor);
                }
                else
                {
                    Draw.Ring(newPos, Quaternion.identity, radius, thickness, startColor);
                }
                
            }
        }
    }

    /// <summary>
    /// Angles are given in degrees and converted to radians for Draw. The defaults of 0 and 270
    /// become about 0 and 4.712, a three-quarter pie.
    /// </summary>
    public void shapesPie(string position, float radius = 1.0f, float startAng = 0.0f, float endAng = 270.0f, string color = "1,1,1,1", string endColor = "")
    {
        Vector3 newPos = new Vector3(0, 0, 0);
        Color startColor = new Color(1, 1, 1, 1);
        Color newEndColor = new Color(1, 1, 1, 1);


        string[] data = position.Split(',');
        if (data.Length > 2)
        {
            float.TryParse(data[0], out newPos.x);
            float.TryParse(data[1], out newPos.y);
            float.TryParse(data[2], out newPos.z);
        }

        string[] colorParts = color.Split(',');
        if (colorParts.Length > 3)
        {
            float.TryParse(colorParts[0], out startColor.r);
            float.TryParse(colorParts[1], out startColor.g);
            float.TryParse(colorParts[2], out startColor.b);
            float.TryParse(colorParts[3], out startColor.a);
        }
        else if (colorParts.Length > 2)
        {
            float.TryParse(colorParts[0], out startColor.r);
            float.TryParse(colorParts[1], out startColor.g);
            float.TryParse(colorParts[2], out startColor.b);
        }

        bool useGradient = false;

        if (endColor != "" && endColor.Contains(","))
        {
            string[] endColorParts = endColor.Split(',');
            if (endColorParts.Length > 3)
            {
                float.TryParse(endColorParts[0], out newEndColor.r);
                float.TryParse(endColorParts[1], out newEndColor.g);
                float.TryParse(endColorParts[2], out newEndColor.b);
                float.TryParse(endColorParts[3], out newEndColor.a);
                useGradient = true;
            }
            else if (endColorParts.Length > 2)
            {
                float.TryParse(endColorParts[0], out newEndColor.r);
                float.TryParse(endColorParts[1], out newEndColor.g);
                float.TryParse(endColorParts[2], out newEndColor.b);
                useGradient = true;
            }
        }

        // Orientation follows the same billboard rule as shapesDisc and shapesRing.
        if (Draw.DiscGeometry == DiscGeometry.Billboard && myScript != null)
        {
            if (useGradient)
            {
                Draw.PieGradientAngular(newPos, myScript.gameObject.transform.forward, radius, startAng*Mathf.Deg2Rad, endAng* Mathf.Deg2Rad, startColor, newEndColor);
            }
            else
            {
                Draw.Pie(newPos, myScript.gameObject.transform.forward, radius, startAng * Mathf.Deg2Rad, endAng * Mathf.Deg2Rad, startColor);
            }

        }
        else
        {
            if (useGradient)
            {
                Draw.PieGradientAngular(newPos, Quaternion.identity, radius, startAng * Mathf.Deg2Rad, endAng * Mathf.Deg2Rad, startColor, newEndColor);
            }
            else
            {
                Draw.Pie(newPos, Quaternion.identity, radius, startAng * Mathf.Deg2Rad, endAng * Mathf.Deg2Rad, startColor);
            }
        }
    }

    /// <summary>
    /// Unlike the disc, ring and pie, no rotation or normal is passed, so neither Draw.DiscGeometry
    /// nor myScript has any effect here. Angles are degrees converted to radians, as in shapesPie.
    /// </summary>
    public void shapesArc(string position, float radius = 1.0f, float thickness = 1.0f, float startAng = 0.0f, float endAng = 270.0f, string color = "1,1,1,1", string endColor = "", bool dashed=false)
    {
        Vector3 newPos = new Vector3(0, 0, 0);
        Color startColor = new Color(1, 1, 1, 1);
        Color newEndColor = new Color(1, 1, 1, 1);


        string[] data = position.Split(',');
        if (data.Length > 2)
        {
            float.TryParse(data[0], out newPos.x);
            float.TryParse(data[1], out newPos.y);
            float.TryParse(data[2], out newPos.z);
        }

        string[] colorParts = color.Split(',');
        if (colorParts.Length > 3)
        {
            float.TryParse(colorParts[0], out startColor.r);
            float.TryParse(colorParts[1], out startColor.g);
            float.TryParse(colorParts[2], out startColor.b);
            float.TryParse(colorParts[3], out startColor.a);
        }
        else if (colorParts.Length > 2)
        {
            float.TryParse(colorParts[0], out startColor.r);
            float.TryParse(colorParts[1], out startColor.g);
            float.TryParse(colorParts[2], out startColor.b);
        }

        bool useGradient = false;

        if (endColor != "" && endColor.Contains(","))
        {
            string[] endColorParts = endColor.Split(',');
            if (endColorParts.Length > 3)
            {
                float.TryParse(endColorParts[0], out newEndColor.r);
                float.TryParse(endColorParts[1], out newEndColor.g);
                float.TryParse(endColorParts[2], out newEndColor.b);
                float.TryParse(endColorParts[3], out newEndColor.a);
                useGradient = true;
            }
            else if (endColorParts.Length > 2)
            {
                float.TryParse(endColorParts[0], out newEndColor.r);
                float.TryParse(endColorParts[1], out newEndColor.g);
                float.TryParse(endColorParts[2], out newEndColor.b);
                useGradient = true;
            }
        }

        if (useGradient)
        {
            if (dashed)
            {
                Draw.ArcGradientAngularDashed(newPos, radius, thickness, startAng * Mathf.Deg2Rad, endAng * Mathf.Deg2Rad, startColor, newEndColor);
            }
            else
            {
                Draw.ArcGradientAngular(newPos, radius, thickness, startAng * Mathf.Deg2Rad, endAng * Mathf.Deg2Rad, startColor, newEndColor);
            }
        }
        else
        {
            if (dashed)
            {
                Draw.ArcDashed(newPos, radius, thickness, startAng * Mathf.Deg2Rad, endAng * Mathf.Deg2Rad, startColor);
            }
            else
            {
                Draw.Arc(newPos, radius, thickness, startAng * Mathf.Deg2Rad, endAng * Mathf.Deg2Rad, startColor);
            }
        }
    }

    /// <summary>
    /// Each corner takes its own colour. B and C copy A unless they are given, so colorA "1,0,0"
    /// with colorC "0,0,1" gives red corners A and B and a blue corner C.
    /// </summary>
    public void shapesTriangle(string positionA, string positionB, string positionC, string colorA = "1,1,1,1", string colorB="", string colorC="")
    {
        Vector3 newPosA = new Vector3(0, 0, 0);
        Vector3 newPosB = new Vector3(0, 0, 0);
        Vector3 newPosC = new Vector3(0, 0, 0);
        Color newColorA = new Color(1, 1, 1, 1);
        Color newColorB = new Color(1, 1, 1, 1);
        Color newColorC = new Color(1, 1, 1, 1);

        string[] posPartsA = positionA.Split(',');
        if (posPartsA.Length > 2)
        {
            float.TryParse(posPartsA[0], out newPosA.x);
            float.TryParse(posPartsA[1], out newPosA.y);
            float.TryParse(posPartsA[2], out newPosA.z);
        }

        string[] posPartsB = positionB.Split(',');
        if (posPartsB.Length > 2)
        {
            float.TryParse(posPartsB[0], out newPosB.x);
            float.TryParse(posPartsB[1], out newPosB.y);
            float.TryParse(posPartsB[2], out newPosB.z);
        }

        string[] posPartsC = positionC.Split(',');
        if (posPartsC.Length > 2)
        {
            float.TryParse(posPartsC[0], out newPosC.x);
            float.TryParse(posPartsC[1], out newPosC.y);
            float.TryParse(posPartsC[2], out newPosC.z);
        }

        string[] colorPartsA = colorA.Split(',');
        if (colorPartsA.Length > 3)
        {
            float.TryParse(colorPartsA[0], out newColorA.r);
            float.TryParse(colorPartsA[1], out newColorA.g);
            float.TryParse(colorPartsA[2], out newColorA.b);
            float.TryParse(colorPartsA[3], out newColorA.a);
        }
        else if (colorPartsA.Length > 2)
        {
            float.TryParse(colorPartsA[0], out newColorA.r);
            float.TryParse(colorPartsA[1], out newColorA.g);
            float.TryParse(colorPartsA[2], out newColorA.b);
        }

        // Copying A first means an empty or comma-free colorB or colorC leaves that corner
        // matching A.
        newColorB = newColorA;
        newColorC = newColorA;

        if (colorB != "" && colorB.Contains(","))
        {
            string[] colorPartsB = colorB.Split(',');
            if (colorPartsB.Length > 3)
            {
                float.TryParse(colorPartsB[0], out newColorB.r);
                float.TryParse(colorPartsB[1], out newColorB.g);
                float.TryParse(colorPartsB[2], out newColorB.b);
                float.TryParse(colorPartsB[3], out newColorB.a);
            }
            else if (colorPartsB.Length > 2)
            {
                float.TryParse(colorPartsB[0], out newColorB.r);
                float.TryParse(colorPartsB[1], out newColorB.g);
                float.TryParse(colorPartsB[2], out newColorB.b);
            }
        }

        if (colorC != "" && colorC.Contains(","))
        {
            string[] colorPartsC = colorC.Split(',');
            if (colorPartsC.Length > 3)
            {
                float.TryParse(colorPartsC[0], out newColorC.r);
                float.TryParse(colorPartsC[1], out newColorC.g);
                float.TryParse(colorPartsC[2], out newColorC.b);
                float.TryParse(colorPartsC[3], out newColorC.a);
            }
            else if (colorPartsC.Length > 2)
            {
                float.TryParse(colorPartsC[0], out newColorC.r);
                float.TryParse(colorPartsC[1], out newColorC.g);
                float.TryParse(colorPartsC[2], out newColorC.b);
            }
        }

        // Passing one colour per corner lets Draw blend them across the triangle's face.
        Draw.Triangle(newPosA, newPosB, newPosC, newColorA, newColorB, newColorC);
    }

}
