using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using MoonSharp.Interpreter;
using System.IO;
using Dummiesman;

partial class InData
{
    /* LUA OUTPUTS */

    //checks if something is on the camera
    public bool isOnCamera()
    {
        // Checks run in a fixed order (mesh, sprite, trail, then any Renderer), so only the first
        // renderer found decides the result. Unity's isVisible is true if any camera renders it,
        // including the scene view camera in the editor.
        if (myScript != null)
        {
            if (myScript.m_Mesh != null)
            {
                return myScript.m_Mesh.isVisible;
            }
            else if (myScript.m_Sprite != null)
            {
                return myScript.m_Sprite.isVisible;
            }
            else if (myScript.m_Trail != null)
            {
                return myScript.m_Trail.isVisible;
            }
            else
            {
                Renderer ren = myScript.GetComponent<Renderer>();
                if (ren != null)
                {
                    return ren.isVisible;
                }
            }
        }
        // Returns false when there is no script or no renderer, so scripts cannot tell "hidden"
        // from "nothing to check".
        return false;
    }

    /* END OF LUA OUTPUTS */

    /* LUA INPUTS */

    //reverseNormals
    //reverses the normals of the mesh
    public void reverseNormals()
    {
        if (myScript != null)
        {
            myScript.FlipNormals();
        }
    }

    //loadGLTF
    //loads and instantiates a gltf model as a child
    public void loadGLTF(string name)
    {
        if (myScript != null)
        {
            myScript.TryGLTF(name);
        }
    }

    //colorGLTF
    //changes the color of all mesh renderers on the object and its children
    public void colorGLTF(string color)
    {
        if (myScript != null)
        {
            // Alpha starts at 1, so three values give an opaque colour. A value that fails to
            // parse becomes 0, because TryParse sets its out value to 0 on failure.
            float myR = 0f, myG = 0f, myB = 0f, myA = 1f;
            string[] SplitString = color.Split(',');
            // Four or more parts use the first four as RGBA and ignore the rest. Exactly three
            // give RGB with alpha 1. Anything else gives white. Example: "1,0.5,0" gives (1, 0.5,
            // 0, 1), and "red" gives (1, 1, 1, 1).
            if (SplitString.Length > 3)
            {
                float.TryParse(SplitString[0], out myR);
                float.TryParse(SplitString[1], out myG);
                float.TryParse(SplitString[2], out myB);
                float.TryParse(SplitString[3], out myA);
            }
            else if (SplitString.Length == 3){
                float.TryParse(SplitString[0], out myR);
                float.TryParse(SplitString[1], out myG);
                float.TryParse(SplitString[2], out myB);
            }
            else
            {
                myR = 1f;
                myG = 1f;
                myB = 1f;
            }

            Color newCol = new Color(myR, myG, myB, myA);

            foreach (MeshRenderer mr in myScript.GetComponentsInChildren<MeshRenderer>())
            {
                // Renderer.materials returns per-renderer copies, so the tint stays on this object
                // and its children and does not spread to other users of the shared material.
                foreach (Material mat in mr.materials)
                {
                    // Materials whose shader has no _Color property are skipped rather than
                    // failing.
                    if (mat.HasProperty("_Color"))
                    {
                        mat.SetColor("_Color", newCol);
                    }
                }
            }

            // Skinned meshes are not MeshRenderers, so they need their own pass to be tinted as
            // well.
            foreach (SkinnedMeshRenderer mr in myScript.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                foreach (Material mat in mr.materials)
                {
                    if (mat.HasProperty("_Color"))
                    {
                        mat.SetColor("_Color", newCol);
                    }
                }
            }
        }
    }

    //loadPoly
    //reports that Google Poly is discontinued
    public void loadPoly(string name)
    {
        debugLog("Google Poly is discontinued");
    }

    //colorPoly
    //reports that Google Poly is discontinued
    public void colorPoly(string color)
    {
        debugLog("Google Poly is discontinued");
    }

    //polyName
    //always returns an empty string
    public string polyName()
    {
        return "";
    }

    //polyAuthor
    //always returns an empty string
    public string polyAuthor()
    {
        return "";
    }

    //polyDesc
    //always returns an empty string
    public string polyDesc()
    {
        return "";
    }

    //loadTexture
    //loads and replaces the texture on an object, if possible
    public void loadTexture(string name)
    {
        if (myScript != null && myScript.m_Mesh != null)
        {
            myScript.ReplaceTextureWithAsset(name);
        }
    }

    //useGlobalMaterial
    //uses an already created global material, if possible
    public void useGlobalMaterial(string name)
    {
        // Needs an existing material on the mesh, because its colour is carried over to the new
        // one.
        if (myScript != null && myScript.m_Mesh != null && myScript.m_Mesh.material != null)
        {
            Material material = LevelHandler.getMaterial(name);
            if (material != null)
            {
                try
                {
                    // The swap only happens when the current material has _Color, so the colour
                    // can be copied across. Otherwise the mesh keeps its material.
                    if (myScript.m_Mesh.material != null && myScript.m_Mesh.material.HasProperty("_Color"))
                    {
                        Color col = myScript.m_Mesh.material.color;
                        // Reading the material after assigning it gives a per-renderer copy, so
                        // setting the colour on the next line does not recolour the global
                        // material for other objects.
                        myScript.m_Mesh.material = material;
                        myScript.m_Mesh.material.color = col;
                    }
                }
                catch
                {

                }
            }
            else
            {
                debugLog("Material '" + name + "' does not exist!");
            }
        }
    }

    //modifyMaterialFloat
    //modifies a float parameter in the shader of the material attached to the mesh, if possible
    public void modifyMaterialFloat(string parameter, float value)
    {
        if (myScript != null && myScript.m_Mesh != null)
        {
            myScript.m_Mesh.material.SetFloat(parameter, value);
        }
        if (myScript != null && myScript.m_Mesh == null)
        {
            debugLog("No mesh renderer attached!");
        }
    }

    //textureScale
    //returns the texture size floats for the mesh
    public string textureScale()
    {
        string outstring = "";
        if (myScript != null && myScript.m_Mesh != null)
        {
            Vector2 tempvec = myScript.m_Mesh.material.GetTextureScale("_MainTex");
            // Numbers are written with the current culture's formatting, as "x,y". An empty string
            // means there was no mesh.
            outstring += tempvec.x + "," + tempvec.y;
        }
        if (myScript != null && myScript.m_Mesh == null)
        {
            debugLog("No mesh renderer attached!");
        }

        return outstring;
    }

    //scaleTexture
    //sets the texture size for the mesh, if possible
    public void scaleTexture(float x, float y)
    {
        if (myScript != null && myScript.m_Mesh != null)
        {
            myScript.m_Mesh.material.SetTextureScale("_MainTex", new Vector2(x, y));
        }
        if (myScript != null && myScript.m_Mesh == null)
        {
            debugLog("No mesh renderer attached!");
        }
    }

    //offsetTexture
    //moves the texture by x and y, if possible
    public void offsetTexture(float x, float y)
    {
        if (myScript != null && myScript.m_Mesh != null)
        {
            myScript.m_Mesh.material.SetTextureOffset("_MainTex", new Vector2(x, y));
        }
        if (myScript != null && myScript.m_Mesh == null)
        {
            debugLog("No mesh renderer attached!");
        }
    }

    //textureOffset
    //returns the offsets for the texture, if possible
    public string textureOffset()
    {
        string outstring = "";
        if (myScript != null)
        {
            if (myScript.m_Mesh != null)
            {
                Vector2 tempvec = myScript.m_Mesh.material.GetTextureOffset("_MainTex");
                outstring += tempvec.x + "," + tempvec.y;
            }
        }
        if (myScript != null && myScript.m_Mesh == null)
        {
            debugLog("No mesh renderer attached!");
        }
        return outstring;
    }

    // createObjChild
    // imports an obj at 'index' in obj and stores the index of the new obj in the table
    public int createObjChild(int index = -1, string obj = "")
    {
        // Returns -1 unless an object was loaded. Otherwise it returns the new object's index in
        // storedObjs.
        int rtnval = -1;
        string dataDir = LevelHandler.GetDataDir();
        string path = Path.Combine(dataDir, obj);

        GameObject par = null;
        // A negative index parents the new object to this script's object. An index in range
        // parents it to that stored object. An index out of range is logged, and the object is
        // still loaded with no parent.
        if (index < 0)
        {
            if (myScript != null)
            {
                par = myScript.gameObject;
            }
        }
        else if (storedObjs.Count > index)
        {
            par = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        // The path must resolve inside the data directory and name an existing file, so a name
        // with ".." or a rooted path is refused.
        if (IsPathInsideDataDir(dataDir, path) && File.Exists(path))
        {
            OBJLoader objLoader = new OBJLoader();
            GameObject gameobj = objLoader.Load(path);

            if (gameobj != null)
            {
                if (par != null)
                {
                    // Position and rotation are copied before parenting. Setting transform.parent
                    // keeps the world pose, so the child starts exactly at the parent's pose.
                    gameobj.transform.position = par.transform.position;
                    gameobj.transform.rotation = par.transform.rotation;
                    gameobj.transform.parent = par.transform;
                }

                // storedObjs and storedIndexes grow together, so a position in one matches the
                // instance ID at the same position in the other. The same pair is mirrored on the
                // script.
                storedObjs.Add(gameobj);
                storedIndexes.Add(gameobj.GetInstanceID());
                if (myScript != null)
                {
                    myScript.storedObjs.Add(gameobj);
                    myScript.storedIndexes.Add(gameobj.GetInstanceID());
                }
                rtnval = storedObjs.Count - 1;
            }
        }

        return rtnval;
    }

    private static bool IsPathInsideDataDir(string baseDir, string path)
    {
        try
        {
            // An empty base directory falls back to the working directory. GetFullPath resolves
            // "." and ".." so the comparison below sees the real location.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // A trailing separator is added so that a sibling such as "/data2" does not pass as
            // inside "/data".
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            // The comparison ignores case.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            // Any path that GetFullPath rejects counts as outside.
            return false;
        }
    }

    //addCollider
    //adds a meshcollider to the mesh, if possible
    public void addCollider()
    {
        // Adds a collider only if the object has none yet. The new collider is remembered in
        // m_Collider so that removeCollider can find it.
        if (myScript != null && myScript.m_Mesh != null && myScript.m_Collider == null)
        {
            myScript.m_Collider = myScript.gameObject.AddComponent<MeshCollider>();
        }
        if (myScript != null && myScript.m_Mesh == null)
        {
            debugLog("No mesh renderer attached!");
        }
    }

    //boxCollider
    //makes a box collider, i guess
    public void boxCollider(bool moveCenter = false, float x = 0, float y = 0, float z = 0, bool setSize = false, float width = 0, float height = 0, float depth = 0)
    {
        if (myScript != null)
        {
            // A collider is created only when none exists yet. Its defaults are a centre of (0, 0,
            // 0) and a size of (1, 1, 1), unless the caller supplies values.
            if (myScript.m_Collider == null)
            {
                myScript.m_Collider = myScript.gameObject.AddComponent<BoxCollider>();
                BoxCollider boxcol = (BoxCollider)myScript.m_Collider;
                if (!moveCenter)
                {
                    boxcol.center = new Vector3(0, 0, 0);
                }
                if (!setSize)
                {
                    boxcol.size = new Vector3(1, 1, 1);
                }
            }

            // An existing collider that is not a BoxCollider is left untouched, and the call does
            // nothing.
            if (myScript.m_Collider != null && myScript.m_Collider is BoxCollider && (moveCenter || setSize))
            {
                BoxCollider boxcol = (BoxCollider)myScript.m_Collider;
                if (moveCenter)
                {
                    boxcol.center = new Vector3(x, y, z);
                }
                if (setSize)
                {
                    boxcol.size = new Vector3(width, height, depth);
                }
            }
        }
    }

    //removeCollider
    //gets rid of any collider on the gameobject
    public void removeCollider()
    {
        if (myScript != null && myScript.m_Collider != null)
        {
            myScript.RemoveComponent(myScript.m_Collider);
        }
        else
        {
            debugLog("No collider to remove!");
        }

    }

    //enableSprite
    //Enables or disables the sprite, if possible
    public void enableSprite(bool _tf)
    {
        if (myScript != null && myScript.m_Sprite != null)
        {
            myScript.m_Sprite.enabled = _tf;
        }
        if (myScript != null && myScript.m_Sprite == null)
        {
            debugLog("No sprite attached!");
        }
    }

    //getSpriteEnabled
    //Tells you if the sprite is enabled or not
    public bool getSpriteEnabled()
    {
        if (myScript != null && myScript.m_Sprite != null)
        {
            return myScript.m_Sprite.enabled;
        }
        if (myScript != null && myScript.m_Sprite == null)
        {
            debugLog("No sprite attached!");
        }
        return false;
    }

    //setSpriteColor
    //changes the color of the attached sprite, if possible
    public void setSpriteColor(string color)
    {
        if (myScript != null && myScript.m_Sprite != null)
        {
            // Unlike the other colour setters, alpha starts at 0 here. Fewer than four values give
            // a fully transparent black.
            float r = 0f, g = 0f, b = 0f, a = 0f;
            string[] SplitString = color.Split(',');
            if (SplitString.Length > 3)
            {
                float.TryParse(SplitString[0], out r);
                float.TryParse(SplitString[1], out g);
                float.TryParse(SplitString[2], out b);
                float.TryParse(SplitString[3], out a);
            }

            myScript.m_Sprite.color = new Color(r, g, b, a);
        }
        if (myScript != null && myScript.m_Sprite == null)
        {
            debugLog("No sprite attached!");
        }
    }

    //getSpriteColor
    //returns the color of the attached sprite, if possible
    public string getSpriteColor()
    {
        string outstring = "";
        if (myScript != null && myScript.m_Sprite != null)
        {
            Color c = myScript.m_Sprite.color;

            // The colour comes back as "r,g,b,a" in 0 to 1 floats, using the current culture's
            // number formatting.
            outstring += c.r + "," + c.g + "," + c.b + "," + c.a;
        }
        if (myScript != null && myScript.m_Sprite == null)
        {
            debugLog("No sprite attached!");
        }
        return outstring;
    }

    //setSpriteOrder
    //sets the sorting index of the sprite if possible
    public void setSpriteOrder(int order)
    {
        if (myScript != null && myScript.m_Sprite != null)
        {
            myScript.m_Sprite.sortingOrder = order;
        }
        if (myScript != null && myScript.m_Sprite == null)
        {
            debugLog("No sprite attached!");
        }
    }

    //spriteOrder
    //gets the sorting index of the sprite if possible
    public int spriteOrder()
    {
        if (myScript != null && myScript.m_Sprite != null)
        {
            return myScript.m_Sprite.sortingOrder;
        }
        if (myScript != null && myScript.m_Sprite == null)
        {
            debugLog("No sprite attached!");
        }
        // -1 stands for "no sprite". A real sorting order can also be -1.
        return -1;
    }

    //setSpriteLayer
    //sets the sorting layer of the sprite if possible
    public void setSpriteLayer(string layer)
    {
        if (myScript != null && myScript.m_Sprite != null)
        {
            myScript.m_Sprite.sortingLayerName = layer;
        }
        if (myScript != null && myScript.m_Sprite == null)
        {
            debugLog("No sprite attached!");
        }
    }

    //spriteLayer
    //gets the sorting layer of the sprite if possible
    public string spriteLayer()
    {
        if (myScript != null && myScript.m_Sprite != null)
        {
            return myScript.m_Sprite.sortingLayerName;
        }
        if (myScript != null && myScript.m_Sprite == null)
        {
            debugLog("No sprite attached!");
        }
        return "";
    }

    //loadSprite
    //loads a new sprite if possible
    public void loadSprite(string name)
    {
        if (myScript != null && myScript.m_Sprite != null)
        {
            myScript.ReplaceSpriteWithAsset(name);
        }
    }

    //playParticles
    //plays the particle system if possible
    public void playParticles(bool forceReset = false)
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            // Without forceReset, a system that is already playing is left alone so its emission
            // is not restarted. With forceReset, live particles are cleared and time is rewound to
            // 0 before playing.
            if (forceReset || !myScript.m_Particles.isPlaying)
            {
                if (forceReset)
                {
                    myScript.m_Particles.Clear();
                    myScript.m_Particles.time = 0;
                }
                myScript.m_Particles.Play();
            }
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    //stopParticles
    //stops playing the particle system if possible
    public void stopParticles()
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            myScript.m_Particles.Stop();
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    //clearParticles
    //clears the particle system of all particles if possible
    public void clearParticles()
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            myScript.m_Particles.Clear();
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    //particlesPlaying
    //tells you if the particle system is playing particles
    public bool particlesPlaying()
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            return myScript.m_Particles.isPlaying;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
        return false;
    }

    //setParticleRate
    //sets the rate that particles are emitted if possible
    public void setParticleRate(float rate)
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            // Particle modules are struct handles onto the system, so setting a property on this
            // local copy changes the live system.
            var em = myScript.m_Particles.emission;
            em.rateOverTime = rate;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    //getParticleRate
    //gets the current rate particles are emitted if possible
    public float getParticleRate()
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            // .constant only reflects the value when the curve is in constant mode. -1 is returned
            // when there is no particle system.
            return myScript.m_Particles.emission.rateOverTime.constant;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
        return -1;
    }

    //setParticleLife
    //sets the lifetime of the particles if possible
    public void setParticleLife(float life)
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            var main = myScript.m_Particles.main;
            main.startLifetime = life;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    //getParticleLife
    //gets the lifetime of the particles if possible
    public float getParticleLife()
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            return myScript.m_Particles.main.startLifetime.constant;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
        return -1;
    }

    //setParticleSpeed
    //sets the speed of the particles if possible
    public void setParticleSpeed(float speed)
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            var main = myScript.m_Particles.main;
            main.startSpeed = speed;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    //getParticleSpeed
    //gets the speed of the particles if possible
    public float getParticleSpeed()
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            return myScript.m_Particles.main.startSpeed.constant;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
        return -1;
    }

    //setParticleGravity
    //sets the gravity of the particles if possible
    public void setParticleGravity(float gravity)
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            var main = myScript.m_Particles.main;
            main.gravityModifier = gravity;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    //getParticleGravity
    //gets the gravity of the particles if possible
    public float getParticleGravity()
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            return myScript.m_Particles.main.gravityModifier.constant;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
        return -1;
    }

    //setParticleConeShape
    //sets the shape of the particle system to a cone if possible (angle determines up or down, radius is size of base)
    public void setParticleConeShape(float angle, float radius)
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            var shape = myScript.m_Particles.shape;
            // The shape type is only written when it differs. Angle and radius are then always
            // set.
            if (shape.shapeType != ParticleSystemShapeType.Cone)
            {
                shape.shapeType = ParticleSystemShapeType.Cone;
            }
            shape.angle = angle;
            shape.radius = radius;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    //setParticleTexture
    //sets the texture on the particle system if possible
    public void setParticleTexture(string filename)
    {
        if (myScript != null)
        {
            myScript.ReplaceParticleWithAsset(filename);
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    //setParticleMesh
    //sets the particle system's particle mesh to the obj mesh from objec[i], if possible
    public void setParticleMesh(int index)
    {
        // The index must be in range, 0 or higher. The first MeshFilter with a mesh, searching the
        // object and its children, is used, and the rest are ignored.
        if (myScript != null && myScript.m_Particles != null && storedObjs.Count > index && index >= 0)
        {
            GameObject tempobj = storedObjs[index];
            if (tempobj != null)
            {
                foreach (MeshFilter mf in tempobj.GetComponentsInChildren<MeshFilter>()){
                    if (mf.mesh != null)
                    {
                        ParticleSystemRenderer renderer = myScript.m_Particles.GetComponent<ParticleSystemRenderer>();
                        renderer.renderMode = ParticleSystemRenderMode.Mesh;
                        // The mesh and the material are both copied, so later changes to the
                        // particle renderer do not alter the stored object.
                        renderer.mesh = GameObject.Instantiate(mf.mesh);
                        // This assumes the MeshFilter's object also has a MeshRenderer.
                        renderer.material = new Material(mf.GetComponent<MeshRenderer>().material);
                        break;
                    }
                }
            }
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    //setParticleColor
    //sets the color of the particles in the particle system, if possible
    public void setParticleColor(string color)
    {
        float r = 0f, g = 0f, b = 0f, a = 1f;
        string[] SplitString = color.Split(',');
        // At least three values are needed, and with fewer the call does nothing. A fourth value
        // sets alpha. Otherwise alpha is 1. Example: "0,1,0" gives opaque green.
        if (SplitString.Length > 2)
        {
            float.TryParse(SplitString[0], out r);
            float.TryParse(SplitString[1], out g);
            float.TryParse(SplitString[2], out b);
            if (SplitString.Length > 3)
            {
                float.TryParse(SplitString[3], out a);
            }

            setParticleColor(r, g, b, a);
        }
    }

    public void setParticleColor(float r, float g, float b, float a = 1)
    {
        Color c = new Color(r,g,b, a);
        if (myScript != null && myScript.m_Particles != null)
        {
            var main = myScript.m_Particles.main;
            main.startColor = c;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    public string getParticleColor()
    {
        string outstring = "";
        if (myScript != null && myScript.m_Particles != null)
        {
            // startColor.color is only meaningful in single-colour mode. The result is "r,g,b,a",
            // or empty when there is no system.
            Color c = myScript.m_Particles.main.startColor.color;
            outstring += c.r + "," + c.g + "," + c.b + "," + c.a;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
        return outstring;
    }

    //setParticleSize
    //sets the size of the particles in the particle system, if possible
    public void setParticleSize(float size)
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            var main = myScript.m_Particles.main;
            main.startSize = size;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    //getParticleSize
    //gets the size of the particles in the particle system, if possible
    public float getParticleSize()
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            return myScript.m_Particles.main.startSize.constant;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
        return -1;
    }

    //setParticleRotation
    //sets the rotation of the particles in the particle system, if possible
    public void setParticleRotation(float angle)
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            var main = myScript.m_Particles.main;
            main.startRotation = angle;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
    }

    //getParticleRotation
    //gets the rotation of the particles in the particle system, if possible
    public float getParticleRotation()
    {
        if (myScript != null && myScript.m_Particles != null)
        {
            return myScript.m_Particles.main.startRotation.constant;
        }
        if (myScript != null && myScript.m_Particles == null)
        {
            debugLog("No particle system attached!");
        }
        return -1;
    }

    //setLightActive
    //enables or disables a light in the script, if possible
    public void setLightActive(bool _tf, int index = -1)
    {
        // A negative index targets this script's light. An index in range targets the RunLUA light
        // on that stored object. An index out of range does nothing and logs nothing.
        if (index < 0)
        {
            if (myScript != null && myScript.m_Light != null)
            {
                myScript.m_Light.enabled = _tf;
            }
            if (myScript != null && myScript.m_Light == null)
            {
                debugLog("No light attached!");
            }
        }
        else if (storedObjs.Count > index)
        {
            GameObject tempobj = storedObjs[index];
            if (tempobj != null)
            {
                RunLUA script = tempobj.GetComponent<RunLUA>();
                if (script != null && script.m_Light != null)
                {
                    script.m_Light.enabled = _tf;
                }
            }
            else
            {
                debugLog("No light attached!");
            }
        }
    }

    //getLightActive
    //gets the enabled-state of the light attached to the script, if possible
    public bool getLightActive(int index = -1)
    {
        if (index < 0)
        {
            if (myScript != null && myScript.m_Light != null)
            {
                return myScript.m_Light.enabled;
            }
            if (myScript != null && myScript.m_Light == null)
            {
                debugLog("No light attached!");
            }
        }
        else if (storedObjs.Count > index)
        {
            GameObject tempobj = storedObjs[index];
            if (tempobj != null)
            {
                RunLUA script = tempobj.GetComponent<RunLUA>();
                if (script != null && script.m_Light != null)
                {
                    return script.m_Light.enabled;
                }
            }
            else
            {
                debugLog("No light attached!");
            }
        }
        // False also covers a missing script, a missing light and an out-of-range index.
        return false;
    }

    /* END OF LUA INPUTS */
}
