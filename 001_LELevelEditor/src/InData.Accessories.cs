using System.Collections.Generic;
using UnityEngine;

partial class InData
{
    /////////////// storage /////////////
    public Dictionary<string, string> storedStrings = new Dictionary<string, string>();
    public Dictionary<string, float> storedNumbers = new Dictionary<string, float>();
    public Dictionary<string, bool> storedBools = new Dictionary<string, bool>();
    public Dictionary<string, ObjState> storedStates = new Dictionary<string, ObjState>();
    public List<GameObject> storedObjs = new List<GameObject>();
    public List<int> storedIndexes = new List<int>();
    /////////////// storage /////////////


    /// <summary>
    /// Draw a quad using shapes, 4 positions and 4 colors which define the 4 points of a 3D shape
    /// </summary>
    public void shapesQuad(string positionA, string positionB, string positionC, string positionD, string colorA = "1,1,1,1", string colorB = "", string colorC = "", string colorD = "")
    {
        // Each corner defaults to the origin when its string has fewer than three comma-separated
        // parts; extra parts are ignored.
        Vector3 pA = new Vector3(0f, 0f, 0f);
        Vector3 pB = new Vector3(0f, 0f, 0f);
        Vector3 pC = new Vector3(0f, 0f, 0f);
        Vector3 pD = new Vector3(0f, 0f, 0f);

        Color cA = new Color(1f, 1f, 1f, 1f);
        Color cB = cA;
        Color cC = cA;
        Color cD = cA;

        string[] axes = positionA.Split(',');

        if (axes.Length > 2)
        {
            float x = 0f;
            float y = 0f;
            float z = 0f;
            // A part that fails to parse becomes 0, so "1,a,2" gives 1,0,2 rather than an error.
            float.TryParse(axes[0], out x);
            float.TryParse(axes[1], out y);
            float.TryParse(axes[2], out z);

            pA = new Vector3(x, y, z);
        }

        axes = positionB.Split(',');

        if (axes.Length > 2)
        {
            float x = 0f;
            float y = 0f;
            float z = 0f;
            float.TryParse(axes[0], out x);
            float.TryParse(axes[1], out y);
            float.TryParse(axes[2], out z);

            pB = new Vector3(x, y, z);
        }

        axes = positionC.Split(',');

        if (axes.Length > 2)
        {
            float x = 0f;
            float y = 0f;
            float z = 0f;
            float.TryParse(axes[0], out x);
            float.TryParse(axes[1], out y);
            float.TryParse(axes[2], out z);

            pC = new Vector3(x, y, z);
        }

        axes = positionD.Split(',');

        if (axes.Length > 2)
        {
            float x = 0f;
            float y = 0f;
            float z = 0f;
            float.TryParse(axes[0], out x);
            float.TryParse(axes[1], out y);
            float.TryParse(axes[2], out z);

            pD = new Vector3(x, y, z);
        }


        // Colour strings take three or four parts: "0.5,0,0" sets red to 0.5 and keeps alpha at 1,
        // "0.5,0,0,0.2" also sets alpha; fewer parts keep white.
        string[] colors = colorA.Split(',');
        if (colors.Length > 3)
        {
            // TryParse writes 0 into the field when it fails, so an unreadable part zeroes that
            // channel instead of keeping the default.
            float.TryParse(colors[0], out cA.r);
            float.TryParse(colors[1], out cA.g);
            float.TryParse(colors[2], out cA.b);
            float.TryParse(colors[3], out cA.a);
        }
        else if (colors.Length > 2)
        {
            float.TryParse(colors[0], out cA.r);
            float.TryParse(colors[1], out cA.g);
            float.TryParse(colors[2], out cA.b);
        }

        // Colours B, C and D start as copies of A, so a quad given only colorA is drawn in one
        // flat colour.
        cB = cA;
        cC = cA;
        cD = cA;


        // A string without a comma is treated as absent, so that corner keeps colorA.
        if (colorB != "" && colorB.Contains(","))
        {
            colors = colorB.Split(',');
            if (colors.Length > 3)
            {
                float.TryParse(colors[0], out cB.r);
                float.TryParse(colors[1], out cB.g);
                float.TryParse(colors[2], out cB.b);
                float.TryParse(colors[3], out cB.a);
            }
            else if (colors.Length > 2)
            {
                float.TryParse(colors[0], out cB.r);
                float.TryParse(colors[1], out cB.g);
                float.TryParse(colors[2], out cB.b);
            }
        }

        if (colorC != "" && colorC.Contains(","))
        {
            colors = colorC.Split(',');
            if (colors.Length > 3)
            {
                float.TryParse(colors[0], out cC.r);
                float.TryParse(colors[1], out cC.g);
                float.TryParse(colors[2], out cC.b);
                float.TryParse(colors[3], out cC.a);
            }
            else if (colors.Length > 2)
            {
                float.TryParse(colors[0], out cC.r);
                float.TryParse(colors[1], out cC.g);
                float.TryParse(colors[2], out cC.b);
            }
        }

        if (colorD != "" && colorD.Contains(","))
        {
            colors = colorD.Split(',');
            if (colors.Length > 3)
            {
                float.TryParse(colors[0], out cD.r);
                float.TryParse(colors[1], out cD.g);
                float.TryParse(colors[2], out cD.b);
                float.TryParse(colors[3], out cD.a);
            }
            else if (colors.Length > 2)
            {
                float.TryParse(colors[0], out cD.r);
                float.TryParse(colors[1], out cD.g);
                float.TryParse(colors[2], out cD.b);
            }
        }

        // Corners A-D are passed in order, so they should be given around the quad's edge rather
        // than crosswise.
        Shapes.Draw.Quad(pA, pB, pC, pD, cA, cB, cC, cD);
    }

    /// <summary>
    /// Add an accessory on the object which is running this script, names will be lowercased
    /// </summary>
    public void addAccessory(string name, string texture = "", string position = "", string rotation = "", string scale = "")
    {
        if (myScript != null)
        {
            // Keys are always lowercased, so "Hat" and "hat" name the same accessory; a second add
            // with either spelling only logs a message.
            if (!myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                GameObject newObject = UnityEngine.Object.Instantiate(Resources.Load("Accessory"), myScript.gameObject.transform.position, myScript.gameObject.transform.rotation) as GameObject;

                if (newObject != null)
                {
                    Accessory newAccessory = newObject.GetComponent<Accessory>();
                    newAccessory.accessoryName = name.ToLower();

                    // SetObject runs before the null check below, so the check only guards the
                    // later setup steps.
                    newAccessory.SetObject(myScript.gameObject, myScript);

                    if (newAccessory != null)
                    {
                        if (texture != "")
                        {
                            newAccessory.materialName = texture;
                        }
                        if (position != "")
                        {
                            string[] axes = position.Split(',');

                            if (axes.Length > 2)
                            {
                                float x = 0f;
                                float y = 0f;
                                float z = 0f;
                                float.TryParse(axes[0], out x);
                                float.TryParse(axes[1], out y);
                                float.TryParse(axes[2], out z);

                                newAccessory.startPos = new Vector3(x, y, z);
                            }
                            else
                            {
                                // A position string with fewer than three parts gives a start
                                // position of 1,1,1, while an empty string gives 0,0,0.
                                newAccessory.startPos = new Vector3(1f, 1f, 1f);
                            }
                        }
                        else
                        {
                            newAccessory.startPos = Vector3.zero;
                        }
                        if(rotation != "")
                        {
                            string[] axes = rotation.Split(',');

                            if (axes.Length > 2)
                            {
                                float x = 0f;
                                float y = 0f;
                                float z = 0f;
                                float.TryParse(axes[0], out x);
                                float.TryParse(axes[1], out y);
                                float.TryParse(axes[2], out z);

                                newAccessory.startRot = new Vector3(x, y, z);
                            }
                            else
                            {
                                // A rotation string with fewer than three parts falls back to
                                // zero, the same as an empty string.
                                newAccessory.startRot = new Vector3(0f, 0f, 0f);
                            }
                        }
                        else
                        {
                            newAccessory.startRot = Vector3.zero;
                        }

                        if (scale != "")
                        {
                            string[] axes = scale.Split(',');

                            if (axes.Length > 2)
                            {
                                float x = 0f;
                                float y = 0f;
                                float z = 0f;
                                float.TryParse(axes[0], out x);
                                float.TryParse(axes[1], out y);
                                float.TryParse(axes[2], out z);

                                newAccessory.localScale = new Vector3(x, y, z);
                            }
                            else
                            {
                                // A scale with fewer than three parts falls back to 1,1,1 so a
                                // malformed string never gives a zero scale.
                                newAccessory.localScale = new Vector3(1f, 1f, 1f);
                            }
                        }
                        else
                        {
                            newAccessory.localScale = new Vector3(1f, 1f, 1f);
                        }

                        // New accessories always start with a white tint; copy functions overwrite
                        // this from the source instead.
                        newAccessory.color = Color.white;

                        // The accessory is registered only after all start values are set, so a
                        // listing never shows a half-configured entry.
                        myScript.myAccessories.Add(name.ToLower(), newAccessory);
                    }
                }
            }
            else
            {
                debugLog("Accessory '" + name + "'already exists!");
            }
        }
    }

    /// <summary>
    /// Check if an accessory exists, names are always lowercased
    /// </summary>
    public bool accessoryExists(string name)
    {
        if(myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// list all accessories as a bundle csv string
    /// </summary>
    public string listAccessories()
    {
        if (myScript != null)
        {
            string bundle = "";
            // Names come out joined by ", " in dictionary enumeration order, for example "hat,
            // scarf"; no accessories gives "".
            foreach (KeyValuePair<string, Accessory> item in myScript.myAccessories)
            {
                if (bundle != "")
                {
                    bundle += ", ";
                }
                bundle += item.Key;
            }
            return bundle;
        }
        return "";
    }

    /// <summary>
    /// delete a specific accessory by its name, remembering names are always lowercase
    /// </summary>
    public void deleteAccessory(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                Accessory myAccessory = myScript.myAccessories[name.ToLower()];

                if (myAccessory != null)
                {
                    // false is passed through to deleteObject unchanged; the dictionary entry is
                    // removed even when the accessory is already null.
                    myAccessory.deleteObject(false);
                }

                myScript.myAccessories.Remove(name.ToLower());
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
    }

    /// <summary>
    /// delete all accessories
    /// </summary>
    public void deleteAllAccessories()
    {
        if (myScript != null)
        {
            // Iterates over a snapshot list because removing keys from the live dictionary while
            // enumerating it would throw.
            foreach (KeyValuePair<string, Accessory> item in new List<KeyValuePair<string, Accessory>>(myScript.myAccessories))
            {
                // Entries are assumed to be non-null here, unlike deleteAccessory, which checks
                // before deleting.
                item.Value.deleteObject(false);
                myScript.myAccessories.Remove(item.Key);
            }
        }
    }

    /// <summary>
    /// set the texture for an accessory, remembering the name is always lowercase
    /// </summary>
    public void setAccessoryTexture(string name, string texture)
    {
        if(myScript != null)
        {
            // An empty texture name is ignored, so this cannot clear a texture.
            if (texture != "")
            {
                if (myScript.myAccessories.ContainsKey(name.ToLower()))
                {
                    myScript.myAccessories[name.ToLower()].materialName = texture;
                }
                else
                {
                    debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
                }
            }
        }
    }

    /// <summary>
    /// returns the texture of an accessory, remembering the name is always lowercase
    /// </summary>
    public string accessoryTexture(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                return myScript.myAccessories[name.ToLower()].materialName;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return "";
    }

    /// <summary>
    /// set an accessory to be lit or not, remembering the name is always lowercase
    /// </summary>
    public void setAccessoryLit(string name, bool _tf)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                // Stored as unlit, so the flag is inverted on write and again on read in
                // accessoryLit.
                myScript.myAccessories[name.ToLower()].unlit = !_tf;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
    }

    /// <summary>
    /// returns if an accessory is lit or not, remembering the name is always lowercase
    /// </summary>
    public bool accessoryLit(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                return !myScript.myAccessories[name.ToLower()].unlit;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return false;
    }

    /// <summary>
    /// set whether an accessory casts a shadow or not, remembering the name is always lowercase
    /// </summary>
    public void setAccessoryShadows(string name, bool _tf)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                myScript.myAccessories[name.ToLower()].castShadows = _tf;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
    }

    /// <summary>
    /// returns if an accessory casts a shadow or not, remembering the name is always lowercase
    /// </summary>
    public bool accessoryShadows(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                return myScript.myAccessories[name.ToLower()].castShadows;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return false;
    }

    /// <summary>
    /// set an accessorys start position, this is the accessories position when the object runs its start/reset functions, remembering the name is always lowercase
    /// </summary>
    public void setAccessoryStartPos(string name, string position)
    {
        if (myScript != null)
        {
            if (position != "")
            {
                if (myScript.myAccessories.ContainsKey(name.ToLower()))
                {
                    Accessory target = myScript.myAccessories[name.ToLower()];

                    string[] axes = position.Split(',');

                    // Fewer than three parts leaves the start position unchanged, unlike
                    // addAccessory, which falls back to a default.
                    if (axes.Length > 2)
                    {
                        float x = 0f;
                        float y = 0f;
                        float z = 0f;
                        float.TryParse(axes[0], out x);
                        float.TryParse(axes[1], out y);
                        float.TryParse(axes[2], out z);

                        target.startPos = new Vector3(x, y, z);
                    }
                }
                else
                {
                    debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
                }
            }
        }
    }

    /// <summary>
    /// returns the start position of an accessory, this is the accessories position when the object runs its start/reset functions, remembering the name is always lowercase
    /// </summary>
    public string accesssoryStartPos(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                Vector3 axes = myScript.myAccessories[name.ToLower()].startPos;
                // Returned as "x,y,z" in the same form the setters parse, for example "0,1.5,0".
                return axes.x + "," + axes.y + "," + axes.z;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return "";
    }

    /// <summary>
    /// set an accessorys start rotation, this is the accessories rotation when the object runs its start/reset functions, remembering the name is always lowercase
    /// </summary>
    public void setAccessoryStartEuler(string name, string rotation)
    {
        if (myScript != null)
        {
            if (rotation != "")
            {
                if (myScript.myAccessories.ContainsKey(name.ToLower()))
                {
                    Accessory target = myScript.myAccessories[name.ToLower()];

                    string[] axes = rotation.Split(',');

                    if (axes.Length > 2)
                    {
                        float x = 0f;
                        float y = 0f;
                        float z = 0f;
                        float.TryParse(axes[0], out x);
                        float.TryParse(axes[1], out y);
                        float.TryParse(axes[2], out z);

                        target.startRot = new Vector3(x, y, z);
                    }
                }
                else
                {
                    debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
                }
            }
        }
    }

    /// <summary>
    /// returns the start rotation of an accessory, this is the accessories rotation when the object runs its start/reset functions, remembering the name is always lowercase
    /// </summary>
    public string accesssoryStartEuler(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                Vector3 axes = myScript.myAccessories[name.ToLower()].startRot;
                return axes.x + "," + axes.y + "," + axes.z;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return "";
    }

    /// <summary>
    /// set the start scale of an accessory, this is the accessories scale the when the object runs its start/reset functions, remembering the name is always lowercase
    /// </summary>
    public void setAccessoryStartScale(string name, string scale)
    {
        if (myScript != null)
        {
            if (scale != "")
            {
                if (myScript.myAccessories.ContainsKey(name.ToLower()))
                {
                    Accessory target = myScript.myAccessories[name.ToLower()];

                    string[] axes = scale.Split(',');

                    // Fewer than three parts leaves the scale unchanged.
                    if (axes.Length > 2)
                    {
                        float x = 0f;
                        float y = 0f;
                        float z = 0f;
                        float.TryParse(axes[0], out x);
                        float.TryParse(axes[1], out y);
                        float.TryParse(axes[2], out z);

                        target.localScale = new Vector3(x, y, z);
                    }
                }
                else
                {
                    debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
                }
            }
        }
    }

    /// <summary>
    /// returns the start scale of an accessory, this is the accessories scale the when the object runs its start/reset functions, remembering the name is always lowercase
    /// </summary>
    public string accesssoryStartScale(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                Vector3 axes = myScript.myAccessories[name.ToLower()].localScale;
                return axes.x + "," + axes.y + "," + axes.z;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return "";
    }





    /// <summary>
    /// set the offset position of an accessory, this is the accessories position used by lua scripts, remembering the name is always lowercase
    /// </summary>
    public void setAccessoryOffsetPos(string name, string position)
    {
        if (myScript != null)
        {
            if (position != "")
            {
                if (myScript.myAccessories.ContainsKey(name.ToLower()))
                {
                    Accessory target = myScript.myAccessories[name.ToLower()];

                    string[] axes = position.Split(',');

                    if (axes.Length > 2)
                    {
                        float x = 0f;
                        float y = 0f;
                        float z = 0f;
                        float.TryParse(axes[0], out x);
                        float.TryParse(axes[1], out y);
                        float.TryParse(axes[2], out z);

                        target.offsetPos = new Vector3(x, y, z);
                    }
                }
                else
                {
                    debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
                }
            }
        }
    }

    /// <summary>
    /// returns the offset position of an accessory, this is the accessories position used by lua scripts, remembering the name is always lowercase
    /// </summary>
    public string accesssoryOffsetPos(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                Vector3 axes = myScript.myAccessories[name.ToLower()].offsetPos;
                return axes.x + "," + axes.y + "," + axes.z;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return "";
    }

    /// <summary>
    /// set the offset rotation of an accessory, this is the accessories rotation used by lua scripts, remembering the name is always lowercase
    /// </summary>
    public void setAccessoryOffsetEuler(string name, string rotation)
    {
        if (myScript != null)
        {
            if (rotation != "")
            {
                if (myScript.myAccessories.ContainsKey(name.ToLower()))
                {
                    Accessory target = myScript.myAccessories[name.ToLower()];

                    string[] axes = rotation.Split(',');

                    if (axes.Length > 2)
                    {
                        // The out parameters are always assigned by TryParse, so no initial values
                        // are needed.
                        float x, y, z;

                        float.TryParse(axes[0], out x);
                        float.TryParse(axes[1], out y);
                        float.TryParse(axes[2], out z);

                        target.offsetRot = new Vector3(x, y, z);
                    }
                }
                else
                {
                    debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
                }
            }
        }
    }

    /// <summary>
    /// returns the offset rotation of an accessory, this is the accessories rotation used my lua scripts, remembering the name is always lowercase
    /// </summary>
    public string accesssoryOffsetEuler(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                Vector3 axes = myScript.myAccessories[name.ToLower()].offsetRot;
                return axes.x + "," + axes.y + "," + axes.z;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return "";
    }

    /// <summary>
    /// set the offset scale of an accessory, this is the accessories scale the lua scripts use, remembering the name is always lowercase
    /// </summary>
    public void setAccessoryOffsetScale(string name, string scale)
    {
        if (myScript != null)
        {
            if (scale != "")
            {
                if (myScript.myAccessories.ContainsKey(name.ToLower()))
                {
                    Accessory target = myScript.myAccessories[name.ToLower()];

                    string[] axes = scale.Split(',');

                    if (axes.Length > 2)
                    {
                        float x = 0f;
                        float y = 0f;
                        float z = 0f;
                        float.TryParse(axes[0], out x);
                        float.TryParse(axes[1], out y);
                        float.TryParse(axes[2], out z);

                        target.scaleOffset = new Vector3(x, y, z);
                    }
                }
                else
                {
                    debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
                }
            }
        }
    }

    /// <summary>
    /// returns the offset scale of an accessory, this is the accessories scale the lua scripts use, remembering the name is always lowercase
    /// </summary>
    public string accesssoryOffsetScale(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                Vector3 axes = myScript.myAccessories[name.ToLower()].scaleOffset;
                return axes.x + "," + axes.y + "," + axes.z;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return "";
    }




    /// <summary>
    /// set the color of an accessory, this color is used to tint the accessories texture when its rendering, remembering the name is always lowercase
    /// </summary>
    public void setAccessoryColor(string name, string color)
    {
        if (myScript != null)
        {
            if (color != "")
            {
                if (myScript.myAccessories.ContainsKey(name.ToLower()))
                {
                    Accessory target = myScript.myAccessories[name.ToLower()];

                    string[] channels = color.Split(',');

                    // Alpha defaults to 1, so a three-part colour is opaque; fewer than three
                    // parts leaves the colour unchanged.
                    float r = 0f;
                    float g = 0f;
                    float b = 0f;
                    float a = 1f;

                    if (channels.Length > 3)
                    {
                        float.TryParse(channels[0], out r);
                        float.TryParse(channels[1], out g);
                        float.TryParse(channels[2], out b);
                        float.TryParse(channels[3], out a);

                        target.color = new Color(r, g, b, a);
                    }
                    else if (channels.Length > 2)
                    {
                        float.TryParse(channels[0], out r);
                        float.TryParse(channels[1], out g);
                        float.TryParse(channels[2], out b);

                        target.color = new Color(r, g, b, a);
                    }
                }
                else
                {
                    debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
                }
            }
        }
    }

    /// <summary>
    /// returns the color of an accessory, this color is used to tint the accessories texture when its rendering, remembering the name is always lowercase
    /// </summary>
    public string accessoryColor(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                Color color = myScript.myAccessories[name.ToLower()].color;
                // Returned as "r,g,b,a", which setAccessoryColor accepts back unchanged.
                return color.r + "," + color.g + "," + color.b + "," + color.a;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        // A missing accessory reads as opaque white, the same tint addAccessory gives new
        // accessories.
        return "1,1,1,1";
    }



    /// <summary>
    /// set the visibility of an accessory, remembering the name is always lowercase
    /// </summary>
    public void setAccessoryVisible(string name, bool _tf)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                myScript.myAccessories[name.ToLower()].visible = _tf;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
    }

    /// <summary>
    /// returns if an accessory is visible or not, remembering the name is always lowercase
    /// </summary>
    public bool accessoryVisible(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                return myScript.myAccessories[name.ToLower()].visible;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return false;
    }

    /// <summary>
    /// flips the texture mapping on the back of an accessory
    /// </summary>
    public void setAccessoryBacksideMirror(string name, bool _tf)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                myScript.myAccessories[name.ToLower()].flipBackside = _tf;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
    }

    /// <summary>
    /// returns if the texture mapping on the back of an accessory is flipped or not
    /// </summary>
    public bool accessoryBacksideMirror(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                return myScript.myAccessories[name.ToLower()].flipBackside;
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return false;
    }

    /// <summary>
    /// returns the world position of an accessory
    /// </summary>
    public string accessoryRealPos(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                GameObject accessoryObj = myScript.myAccessories[name.ToLower()].gameObject;

                // Unity's overloaded null check also catches a destroyed GameObject, which then
                // returns "".
                if(accessoryObj != null)
                {
                    return (accessoryObj.transform.position.x + "," + accessoryObj.transform.position.y + "," + accessoryObj.transform.position.z);
                }
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return "";
    }

    /// <summary>
    /// returns the world rotation (euler angles) of an accessory
    /// </summary>
    public string accessoryRealEuler(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                GameObject accessoryObj = myScript.myAccessories[name.ToLower()].gameObject;

                if (accessoryObj != null)
                {
                    // Euler angles read from a transform are normalised by Unity to 0-360, so they
                    // may differ from the values that were set.
                    return (accessoryObj.transform.eulerAngles.x + "," + accessoryObj.transform.eulerAngles.y + "," + accessoryObj.transform.eulerAngles.z);
                }
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return "";
    }

    /// <summary>
    /// parent one accessory to another, so that they move together
    /// </summary>
    public void accessoryParentTo(string name, string parent)
    {
        if (myScript != null)
        {
            // Both names must exist; otherwise nothing is parented and a single message names
            // both.
            if (myScript.myAccessories.ContainsKey(name.ToLower()) && myScript.myAccessories.ContainsKey(parent.ToLower()))
            {
                myScript.myAccessories[name.ToLower()].ParentToAccessory(myScript.myAccessories[parent.ToLower()]);
            }
            else
            {
                debugLog("Couldn't find one or both of either '" + name.ToLower() + "' or '" + parent.ToLower() + "' accessories, do they exist?");
            }
        }
    }

    /// <summary>
    /// returns the name (already lowercased) of the accessory the current accessory is parented to, fail returns a "" value
    /// </summary>
    public string getAccessoryParent(string name)
    {
        if (myScript != null)
        {
            // An accessory with no parent reaches the same "couldn't find" message as a missing
            // one, and both return "".
            if (myScript.myAccessories.ContainsKey(name.ToLower()) && myScript.myAccessories[name.ToLower()].myParent != null)
            {
                return myScript.myAccessories[name.ToLower()].myParent.accessoryName.ToLower();
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
        return "";
    }

    /// <summary>
    /// unparent an accessory with the name provided
    /// </summary>
    public void accessoryUnparent(string name)
    {
        if (myScript != null)
        {
            if (myScript.myAccessories.ContainsKey(name.ToLower()))
            {
                myScript.myAccessories[name.ToLower()].UnparentAccessory();
            }
            else
            {
                debugLog("Couldn't find the accessory '" + name.ToLower() + "' does it exist?");
            }
        }
    }

    public Vector3 copyV3(Vector3 v)
    {
        return new Vector3(v.x, v.y, v.z);
    }
    public Color copyC(Color c)
    {
        return new Color(c.r, c.g, c.b, c.a);
    }

    /// <summary>
    /// Copies every styling and transform field from source onto dest. Name, owner and parent link
    /// are never copied, so the caller sets name and owner and dest keeps whatever parent it already
    /// had.
    /// </summary>
    public void copyAcc(Accessory source, Accessory dest)
    {
        dest.startPos = copyV3(source.startPos);
        dest.offsetPos = copyV3(source.offsetPos);
        dest.startRot = copyV3(source.startRot);
        dest.offsetRot = copyV3(source.offsetRot);
        dest.localScale = copyV3(source.localScale);
        dest.scaleOffset = copyV3(source.scaleOffset);
        dest.materialName = source.materialName;
        dest.color = copyC(source.color);
        dest.unlit = source.unlit;
        dest.castShadows = source.castShadows;
        dest.visible = source.visible;
        dest.flipBackside = source.flipBackside;
    }

    /// <summary>
    /// copy an accessory from one object to this one, both objects must have RunLUA scripts attached. The name needs to be set to the accessories we are copying.
    /// </summary>
    public void accessoryCopyFrom(int index = -1, string name = "")
    {
        // The index refers to storedObjs; a negative or out-of-range index, including the default
        // -1, makes the call do nothing and log nothing.
        if (index >= 0 && storedObjs.Count > index)
        {
            if (myScript != null)
            {
                GameObject target = storedObjs[index];

                // Comparing instance IDs stops an object copying an accessory onto itself, which
                // would only overwrite the accessory with its own values.
                if (target != null && target.GetInstanceID() != myScript.gameObject.GetInstanceID())
                {
                    RunLUA targetData = target.GetComponent<RunLUA>();

                    if (targetData != null)
                    {
                        if (targetData.myAccessories.ContainsKey(name.ToLower()))
                        {
                            Accessory targetAccessory = targetData.myAccessories[name.ToLower()];
                            Accessory newAccessory;

                            // If this object already owns an accessory with the same name, its
                            // values are overwritten in place and no new object is spawned, so the
                            // dictionary never receives a duplicate key.
                            if (myScript.myAccessories.ContainsKey(name.ToLower()))
                            {
                                debugLog("Already have an accessory named '" + name + "', overwriting values!");
                                newAccessory = myScript.myAccessories[name.ToLower()];
                                copyAcc(targetAccessory, newAccessory);
                                return;
                            }

                            // The copy is spawned at the source object's position and rotation,
                            // not this object's; SetObject then attaches it to this object.
                            GameObject newObject = UnityEngine.Object.Instantiate(Resources.Load("Accessory"), target.transform.position, target.transform.rotation) as GameObject;

                            if (newObject != null)
                            {
                                newAccessory = newObject.GetComponent<Accessory>();
                                newAccessory.SetObject(myScript.gameObject, myScript);

                                newAccessory.accessoryName = name.ToLower();

                                copyAcc(targetAccessory, newAccessory);

                                myScript.myAccessories.Add(name.ToLower(), newAccessory);
                            }
                        }
                        else
                        {
                            debugLog("No accessory '" + name.ToLower() + "' found on target object, does it exist!?");
                            return;
                        }
                    }
                }
                else
                {
                    debugLog("Unable to copy accessory to self or object is missing");
                }
            }
        }
    }

    /// <summary>
    /// copy an accessory from this object to another one, both objects must have RunLUA scripts attached. The name needs to be set to the accessories we are copying.
    /// </summary>
    public void accessoryCopyTo(int index = -1, string name = "")
    {
        // Same index rule as accessoryCopyFrom: an index outside storedObjs is silently ignored.
        if (index >= 0 && storedObjs.Count > index)
        {
            if (myScript != null)
            {
                GameObject target = storedObjs[index];

                if (target != null && target.GetInstanceID() != myScript.gameObject.GetInstanceID())
                {

                    if (myScript.myAccessories.ContainsKey(name.ToLower()))
                    {
                        Accessory sourceAccessory = myScript.myAccessories[name.ToLower()];

                        

                        RunLUA targetData = target.GetComponent<RunLUA>();

                        if (targetData != null)
                        {
                            Accessory newAccessory;

                            // An existing accessory on the target is overwritten in place, like
                            // the copy-from case, so the target dictionary never receives a
                            // duplicate key.
                            if (targetData.myAccessories.ContainsKey(name.ToLower()))
                            {
                                debugLog("Object " + target.name + " already contains '" + name + "', overwriting values!");
                                newAccessory = targetData.myAccessories[name.ToLower()];
                                copyAcc(sourceAccessory, newAccessory);
                                return;
                            }

                            GameObject newObject = UnityEngine.Object.Instantiate(Resources.Load("Accessory"), target.transform.position, target.transform.rotation) as GameObject;

                            if (newObject != null)
                            {
                                newAccessory = newObject.GetComponent<Accessory>();
                                // The new accessory is owned by the target object and its RunLUA,
                                // not by this script, so it is registered in the target's
                                // dictionary.
                                newAccessory.SetObject(target, targetData);
                                newAccessory.accessoryName = name.ToLower();

                                copyAcc(sourceAccessory, newAccessory);

                                targetData.myAccessories.Add(name.ToLower(), newAccessory);
                            }
                        }
                        
                    }
                    else
                    {
                        debugLog("No accessory '" + name.ToLower() + "' found, does it exist!?");
                        return;
                    }
                }
                else
                {
                    debugLog("Unable to copy accessory to self or object is missing");
                }
            }
        }
    }

    /// <summary>
    /// print a line of text to the console, if debug is enabled
    /// </summary>
    public void debugLog(string text)
    {
        // Empty text, or no attached script, is never logged, because the prefix needs the
        // script's object name.
        if (text != "" && myScript != null)
        {
            // Output appears only while LevelHandler.DoDebug is set, so every "couldn't find"
            // message here is silent otherwise.
            if (LevelHandler.DoDebug == true)
            {
                // The editor name is added to the prefix when present, for example "[Door - Main]
                // text".
                if (myScript.editorName != "")
                {
                    Debug.Log("[" + myScript.gameObject.name + " - " + myScript.editorName + "] " + text);
                }
                else
                {
                    Debug.Log("[" + myScript.gameObject.name + "] " + text);
                }
            }
        }
    }

    /// <summary>
    /// return if this is the first runthrough or not
    /// </summary>
    public bool firstRun()
    {
        if (myScript != null)
        {
            if (myScript.firstRun == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// return the current FPS
    /// </summary>
    public int getFPS()
    {
        return LevelHandler.FPS;
    }

    /// <summary>
    /// return the help text
    /// </summary>
    public string help(string extraBit = " ")
    {
        return HelpText(extraBit);
    }

    /// <summary>
    /// Both parameters are ignored; the same fixed string is always returned.
    /// </summary>
    public string HelpText(string endBit = "")
    {
        return "DEPRECATED, PLEASE SEE EXTERNAL SCRIPT EDITOR HTML FILE FOR COMMANDS LIST";
    }
}
