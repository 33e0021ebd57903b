/*
 * Exposes transform queries and edits, local clock readings, vector arithmetic on comma-separated
 * strings, interpolation and a sphere overlap test as public methods of InData. These methods take
 * and return plain floats, ints and "x,y,z" or "x,y" strings. Most object methods resolve their
 * target the same way: a negative index means myScript's own GameObject, and an index from 0 to
 * storedObjs.Count - 1 picks an object that getData previously stored. Index-based calls therefore
 * depend on getData(store: true) having run first, and on the order in which it appended objects.
 * Vector text is parsed part by part with float.TryParse, so an unparsable part becomes 0 instead
 * of raising an error.
 */
using System;
using UnityEngine;
using MoonSharp.Interpreter;

partial class InData
{
    //layer from check, layer based on index
    public string getLayer(int index = -1)
    {
        // A negative index asks for the layer of myScript's own object. If myScript is null, this
        // branch falls through to the empty result without logging anything.
        if (index < 0)
        {
            if (myScript != null)
            {
                return LayerMask.LayerToName(myScript.gameObject.layer);
            }
        }
        else
        {
            // A non-negative index reads from storedObjs, whose positions follow the order in
            // which getData(store: true) appended objects.
            if (index < storedObjs.Count)
            {
                return LayerMask.LayerToName(storedObjs[index].layer);
            }
            else
            {
                debugLog("No object found at index: " + index);
            }
        }

        // The empty string is the shared "not found" result for both branches.
        return "";
    }

    //pos, rot, scale [values will be added to return csv]
    public string getData(string tag, int compareUID = -1, bool store = false)
    {
        // Builds one CSV of 15 numbers in this order: world position, world Euler angles, local
        // position, local Euler angles, local scale. For example, an unparented object gives
        // "1,2,3,0,90,0,1,2,3,0,90,0,1,1,1". An empty result means the tag was blank or no object
        // matched.
        string data = "";
        if (tag != "")
        {
            // Searches every object carrying the tag. Which object counts as first follows the
            // order of the array Unity returns.
            GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);
            foreach (GameObject obj in objs)
            {
                // A compareUID of -1 turns off the UID filter, so the first tagged object is used.
                if (compareUID == -1)
                {
                    Vector3 pos = obj.transform.position;
                    Vector3 rot = obj.transform.eulerAngles;
                    Vector3 localPos = obj.transform.localPosition;
                    Vector3 localRot = obj.transform.localEulerAngles;
                    Vector3 scale = obj.transform.localScale;

                    // Values are joined with no trailing comma, so a single match yields exactly
                    // 15 fields.
                    data = data + pos.x + "," + pos.y + "," + pos.z + "," + rot.x + "," + rot.y + "," + rot.z + "," + localPos.x + "," + localPos.y + "," + localPos.z + "," + localRot.x + "," + localRot.y + "," + localRot.z + "," + scale.x + "," + scale.y + "," + scale.z;

                    if(store)
                    {
                        // Instance IDs in storedIndexes stop the same object being stored twice.
                        // This instance's lists and myScript's lists are appended in the same
                        // step, so an object gets the same index in both.
                        if(!storedIndexes.Contains(obj.GetInstanceID()))
                        {
                            storedObjs.Add(obj);
                            storedIndexes.Add(obj.GetInstanceID());
                            myScript.storedObjs.Add(obj);
                            myScript.storedIndexes.Add(obj.GetInstanceID());
                        }
                    }
                    // Leaves the loop after the first object, so at most one object's values are
                    // ever returned.
                    break;
                }
                else
                {
                    // With a UID filter, tagged objects without an ObjUID component are skipped.
                    // The first object whose myUID equals compareUID is used.
                    ObjUID uid = obj.GetComponent<ObjUID>();
                    if (uid != null)
                    {
                        if (uid.myUID == compareUID)
                        {
                            Vector3 pos = obj.transform.position;
                            Vector3 rot = obj.transform.eulerAngles;
                            Vector3 localPos = obj.transform.localPosition;
                            Vector3 localRot = obj.transform.localEulerAngles;
                            Vector3 scale = obj.transform.localScale;

                            data = data + pos.x + "," + pos.y + "," + pos.z + "," + rot.x + "," + rot.y + "," + rot.z + "," + localPos.x + "," + localPos.y + "," + localPos.z + "," + localRot.x + "," + localRot.y + "," + localRot.z + "," + scale.x + "," + scale.y + "," + scale.z;

                            if(store)
                            {
                                if (!storedIndexes.Contains(obj.GetInstanceID()))
                                {
                                    storedObjs.Add(obj);
                                    storedIndexes.Add(obj.GetInstanceID());
                                    myScript.storedObjs.Add(obj);
                                    myScript.storedIndexes.Add(obj.GetInstanceID());
                                }
                            }

                            break;
                        }
                    }
                }
            }
        }
        else
        {
            debugLog("Tag cannot be null");
        }

        return data;
    }
    /// <summary>
    /// Returns the resolved object's world position as "x,y,z", or its position relative to its
    /// parent when local is true. An unresolved target gives "". A negative index with a null
    /// myScript drops into the else branch and logs that negative index.
    /// </summary>
    public string getPos(int index = -1, bool local = false)
    {
        string pos = "";
        if (index < 0 && myScript != null)
        {
            GameObject obj = myScript.gameObject;
            if (!local)
            {
                pos = pos + obj.transform.position.x + "," + obj.transform.position.y + "," + obj.transform.position.z;
            }
            else
            {
                pos = pos + obj.transform.localPosition.x + "," + obj.transform.localPosition.y + "," + obj.transform.localPosition.z;
            }
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            GameObject obj = storedObjs[index];

            if (!local)
            {
                pos = pos + obj.transform.position.x + "," + obj.transform.position.y + "," + obj.transform.position.z;
            }
            else
            {
                pos = pos + obj.transform.localPosition.x + "," + obj.transform.localPosition.y + "," + obj.transform.localPosition.z;
            }
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        return pos;
    }
    /// <summary>
    /// Reads one position coordinate. When no object resolves (a negative index with a null
    /// myScript, or an index at or past storedObjs.Count), it logs and returns -1. getY and getZ
    /// follow the same rules for their own axes.
    /// </summary>
    public float getX(int index = -1, bool local = false)
    {
        if (index < 0 && myScript != null)
        {
            GameObject obj = myScript.gameObject;

            if (!local)
            {
                return obj.transform.position.x;
            }
            else
            {
                return obj.transform.localPosition.x;
            }
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            GameObject obj = storedObjs[index];

            if (!local)
            {
                return obj.transform.position.x;
            }
            else
            {
                return obj.transform.localPosition.x;
            }
        }
        debugLog("No object found at index: " + index);

        return -1;
    }
    public float getY(int index = -1, bool local = false)
    {
        if (index < 0 && myScript != null)
        {
            GameObject obj = myScript.gameObject;

            if (!local)
            {
                return obj.transform.position.y;
            }
            else
            {
                return obj.transform.localPosition.y;
            }
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            GameObject obj = storedObjs[index];

            if (!local)
            {
                return obj.transform.position.y;
            }
            else
            {
                return obj.transform.localPosition.y;
            }
        }
        debugLog("No object found at index: " + index);


        return -1;
    }
    public float getZ(int index = -1, bool local = false)
    {
        if (index < 0 && myScript != null)
        {
            GameObject obj = myScript.gameObject;

            if (!local)
            {
                return obj.transform.position.z;
            }
            else
            {
                return obj.transform.localPosition.z;
            }
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            GameObject obj = storedObjs[index];

            if (!local)
            {
                return obj.transform.position.z;
            }
            else
            {
                return obj.transform.localPosition.z;
            }
        }
        debugLog("No object found at index: " + index);

        return -1;
    }
    /// <summary>
    /// Unlike getPos, a negative index with a null myScript leaves obj null without logging, and
    /// the result is "". World Euler angles are used unless local asks for localEulerAngles.
    /// </summary>
    public string getEuler(int index = -1, bool local = false)
    {
        string rot = "";
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            if (!local)
            {
                rot = rot + obj.transform.eulerAngles.x + "," + obj.transform.eulerAngles.y + "," + obj.transform.eulerAngles.z;
            }
            else
            {
                rot = rot + obj.transform.localEulerAngles.x + "," + obj.transform.localEulerAngles.y + "," + obj.transform.localEulerAngles.z;
            }
        }
        
        return rot;
    }
    /// <summary>
    /// Returns the X Euler angle in degrees, or -1 when nothing resolves. As in getEuler, only an
    /// out-of-range non-negative index is logged. getEulerY and getEulerZ mirror this for their
    /// axes.
    /// </summary>
    public float getEulerX(int index = -1, bool local = false)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            if (!local)
            {
                return obj.transform.eulerAngles.x;
            }
            else
            {
                return obj.transform.localEulerAngles.x;
            }
        }

        return -1;
    }
    public float getEulerY(int index = -1, bool local = false)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            if (!local)
            {
                return obj.transform.eulerAngles.y;
            }
            else
            {
                return obj.transform.localEulerAngles.y;
            }
        }

        return -1;
    }
    public float getEulerZ(int index = -1, bool local = false)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            if (!local)
            {
                return obj.transform.eulerAngles.z;
            }
            else
            {
                return obj.transform.localEulerAngles.z;
            }
        }

        return -1;
    }
    /// <summary>
    /// Always reads localScale, so there is no local flag. The result is "x,y,z", or "" when no
    /// object resolves.
    /// </summary>
    public string getScale(int index = -1)
    {
        string scale = "";
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            scale = scale + obj.transform.localScale.x + "," + obj.transform.localScale.y + "," + obj.transform.localScale.z;
        }

        return scale;
    }
    /// <summary>
    /// Uses the same -1 result as the other single-component readers when no object resolves.
    /// </summary>
    public float getScaleX(int index = -1)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            return obj.transform.localScale.x;
        }

        return -1;
    }
    public float getScaleY(int index = -1)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            return obj.transform.localScale.y;
        }

        return -1;
    }
    public float getScaleZ(int index = -1)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            return obj.transform.localScale.z;
        }

        return -1;
    }

    //time, dates
    public string getDate()
    {
        // Formatted with the current culture's long date pattern, so the text depends on the
        // system locale.
        return DateTime.Now.ToLongDateString();
    }
    /// <summary>
    /// Each clock getter reads DateTime.Now separately, so calls made one after another can
    /// straddle a boundary. Reading the hour at 10:59:59.999 and the minute just after 11:00
    /// combines into 10:00.
    /// </summary>
    public int getHours()
    {
        return DateTime.Now.Hour;
    }
    public int getMinutes()
    {
        return DateTime.Now.Minute;
    }
    public int getSeconds()
    {
        return DateTime.Now.Second;
    }
    public int getMilliseconds()
    {
        return DateTime.Now.Millisecond;
    }
    /// <summary>
    /// TimeSpan.Parse accepts forms such as "10:30" and throws FormatException on text it cannot
    /// read. CompareTo gives -1, 0 or 1; for example, "09:15" against "10:30" returns -1.
    /// </summary>
    public int compareTime(string timeA, string timeB)
    {
        TimeSpan first = TimeSpan.Parse(timeA);
        TimeSpan second = TimeSpan.Parse(timeB);
        return first.CompareTo(second);
    }

    //allow players to store the reference of objs or use findtag
    public void parentToTag(int index = -1, string tag = "", string offset = "", int compareUID = -1)
    {
        // The target uses the shared index rule. An out-of-range index logs but the method carries
        // on, because the tag search and offset parsing don't depend on obj; nothing is reparented
        // in that case.
        GameObject obj = null;

        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        GameObject parentObj = null;

        if (tag != "")
        {
            GameObject[] parentList = GameObject.FindGameObjectsWithTag(tag);

            foreach (GameObject p in parentList)
            {
                // Without a UID filter, the first tagged object in the array becomes the parent.
                if (compareUID == -1)
                {
                    parentObj = p;
                    break;
                }
                else
                {
                    ObjUID uid = p.GetComponent<ObjUID>();
                    if (uid != null)
                    {
                        if (uid.myUID == compareUID)
                        {
                            parentObj = p;
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            debugLog("Tag cannot be blank!");
        }

        // The offset defaults to zero, and text without a comma (for example "5") leaves it at
        // zero.
        Vector3 offsetPos = new Vector3(0, 0, 0);

        if (offset.Contains(","))
        {
            string[] offsetCSV = offset.Split(',');

            // Three or more parts set x, y and z; exactly two set only x and y, so "1,2" gives
            // (1,2,0). Parts after the third are ignored.
            if (offsetCSV.Length >= 3)
            {
                float.TryParse(offsetCSV[0], out offsetPos.x);
                float.TryParse(offsetCSV[1], out offsetPos.y);
                float.TryParse(offsetCSV[2], out offsetPos.z);
            }
            else if (offsetCSV.Length >= 2)
            {
                float.TryParse(offsetCSV[0], out offsetPos.x);
                float.TryParse(offsetCSV[1], out offsetPos.y);
            }

        }

        if (obj != null && parentObj != null)
        {
            // Assigning parent keeps the world position, so the next line is what places obj at
            // offsetPos in the parent's space. That space includes the parent's rotation and
            // scale. Setting localPosition before reparenting would measure it against the old
            // parent instead.
            obj.transform.parent = parentObj.transform;
            obj.transform.localPosition = offsetPos;
        }
    }
    /// <summary>
    /// Places obj at its parent's world position plus an offset in world axes, so the parent's
    /// rotation and scale don't affect the offset. For example, a parent at (10,0,0) with offset
    /// "0,2" puts obj at (10,2,0). An unparented object is left where it is.
    /// </summary>
    public void moveToParent(int index = -1, string offset = "")
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        Vector3 offsetPos = new Vector3(0, 0, 0);

        if (offset.Contains(","))
        {
            string[] offsetCSV = offset.Split(',');

            if (offsetCSV.Length >= 3)
            {
                float.TryParse(offsetCSV[0], out offsetPos.x);
                float.TryParse(offsetCSV[1], out offsetPos.y);
                float.TryParse(offsetCSV[2], out offsetPos.z);
            }
            else if (offsetCSV.Length >= 2)
            {
                float.TryParse(offsetCSV[0], out offsetPos.x);
                float.TryParse(offsetCSV[1], out offsetPos.y);
            }

        }

        if (obj != null)
        {
            if (obj.transform.parent != null)
            {
                obj.transform.position = obj.transform.parent.position + offsetPos;
            }
        }
    }

    /// <summary>
    /// Sets the position outright from "x,y,z". Text with fewer than three parts changes nothing,
    /// unlike parentToTag, which accepts two. Unparsable parts become 0, so "1,abc,3" moves the
    /// object to (1,0,3). local writes localPosition instead of position.
    /// </summary>
    public void moveStored(string newPos, int index = -1, bool local = false)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            float x = 0;
            float y = 0;
            float z = 0;

            string[] posCSV = newPos.Split(',');

            if (posCSV.Length > 2)
            {
                float.TryParse(posCSV[0], out x);
                float.TryParse(posCSV[1], out y);
                float.TryParse(posCSV[2], out z);

                if (local)
                {
                    obj.transform.localPosition = new Vector3(x, y, z);
                }
                else
                {
                    obj.transform.position = new Vector3(x, y, z);
                }
                
            }
        }
    }
    /// <summary>
    /// Adds the parsed vector to the current position: an object at (1,1,1) given "0,2,0" ends at
    /// (1,3,1). With local, the addition happens in the parent's space on localPosition.
    /// </summary>
    public void translateStored(string newPos, int index = -1, bool local = false)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            float x = 0;
            float y = 0;
            float z = 0;

            string[] posCSV = newPos.Split(',');

            if (posCSV.Length > 2)
            {
                float.TryParse(posCSV[0], out x);
                float.TryParse(posCSV[1], out y);
                float.TryParse(posCSV[2], out z);

                if (local)
                {
                    obj.transform.localPosition = obj.transform.localPosition + new Vector3(x, y, z);
                }
                else
                {
                    obj.transform.position = obj.transform.position + new Vector3(x, y, z);
                }
            }
        }
    }
    /// <summary>
    /// Sets the Euler angles in degrees. Unity stores the result as a rotation, so reading it back
    /// may give an equivalent form, such as -90 coming back as 270.
    /// </summary>
    public void orientStored(string newRot, int index = -1, bool local = false)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            float x = 0;
            float y = 0;
            float z = 0;

            string[] rotCSV = newRot.Split(',');

            if (rotCSV.Length > 2)
            {
                float.TryParse(rotCSV[0], out x);
                float.TryParse(rotCSV[1], out y);
                float.TryParse(rotCSV[2], out z);

                if (local)
                {
                    obj.transform.localEulerAngles = new Vector3(x, y, z);
                }
                else
                {
                    obj.transform.eulerAngles = new Vector3(x, y, z);
                }
            }
        }
    }
    /// <summary>
    /// Reads the current Euler angles, adds the parsed ones and writes back the sum. For example, y
    /// at 90 plus "0,45,0" gives 135.
    /// </summary>
    public void rotateStored(string newRot, int index = -1, bool local = false)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }

        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            float x = 0;
            float y = 0;
            float z = 0;

            string[] rotCSV = newRot.Split(',');

            if (rotCSV.Length > 2)
            {
                float.TryParse(rotCSV[0], out x);
                float.TryParse(rotCSV[1], out y);
                float.TryParse(rotCSV[2], out z);

                if (local)
                {
                    obj.transform.localEulerAngles = obj.transform.localEulerAngles + new Vector3(x, y, z);
                }
                else
                {
                    obj.transform.eulerAngles = obj.transform.eulerAngles + new Vector3(x, y, z);
                }
            }
        }
    }
    /// <summary>
    /// Sets localScale outright, so "2,2,2" doubles an object at unit scale. Text with fewer than
    /// three parts does nothing.
    /// </summary>
    public void scaleStored(string newScale, int index = -1)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            float x = 0;
            float y = 0;
            float z = 0;

            string[] scaleCSV = newScale.Split(',');

            if (scaleCSV.Length > 2)
            {
                float.TryParse(scaleCSV[0], out x);
                float.TryParse(scaleCSV[1], out y);
                float.TryParse(scaleCSV[2], out z);

                obj.transform.localScale = new Vector3(x, y, z);
            }
        }
    }
    /// <summary>
    /// Adds to localScale rather than multiplying it: a scale of (2,2,2) plus "1,1,1" gives
    /// (3,3,3). Negative parts shrink the object.
    /// </summary>
    public void resizeStored(string newScale, int index = -1)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }


        if (obj != null)
        {
            float x = 0;
            float y = 0;
            float z = 0;

            string[] scaleCSV = newScale.Split(',');

            if (scaleCSV.Length > 2)
            {
                float.TryParse(scaleCSV[0], out x);
                float.TryParse(scaleCSV[1], out y);
                float.TryParse(scaleCSV[2], out z);

                obj.transform.localScale = obj.transform.localScale + new Vector3(x, y, z);
            }
        }
    }

    //maths related functions
    public string scaleVector3(float x, float y, float z, float x2, float y2, float z2)
    {
        // Multiplies component by component: (1,2,3) scaled by (2,0.5,1) gives "2,1,3".
        return (x * x2) + "," + (y * y2) + "," + (z * z2);
    }
    public string scaleVector3(float x, float y, float z, float scale)
    {
        // Multiplies every component by the same factor: (1,2,3) with scale 2 gives "2,4,6".
        return (x * scale) + "," + (y * scale) + "," + (z * scale);
    }
    public string scaleVector2(float x, float y, float x2, float y2)
    {
        return (x * x2) + "," + (y * y2);
    }
    public string scaleVector2(float x, float y, float scale)
    {
        return (x * scale) + "," + (y * scale);
    }
    public float distVector3(float x, float y, float z, float x2, float y2, float z2)
    {
        // Returns the straight-line distance between the two points: (0,0,0) to (3,4,0) is 5.
        return Vector3.Distance(new Vector3(x, y, z), new Vector3(x2, y2, z2));
    }
    public float distVector2(float x, float y, float x2, float y2)
    {
        return Vector2.Distance(new Vector2(x, y), new Vector2(x2, y2));
    }
    public string diffVector3(float x, float y, float z, float x2, float y2, float z2)
    {
        // Subtracts the second vector from the first, so the result points from (x2,y2,z2) toward
        // (x,y,z). For example, (5,5,5) minus (1,2,3) gives "4,3,2".
        string result = "";

        result = result + (x - x2) + "," + (y - y2) + "," + (z - z2);

        return result;
    }
    public string diffVector2(float x, float y, float x2, float y2)
    {
        string result = "";

        result = result + (x - x2) + "," + (y - y2);

        return result;
    }
    public string addVector2(float x, float y, float x2, float y2)
    {
        string result = "";

        result = result + (x + x2) + "," + (y + y2);

        return result;
    }
    public string addVector2(string vecA, string vecB)
    {
        // Forwards to the three-component string version, which treats two-part input as z = 0 and
        // returns three fields. For example, "1,2" plus "3,4" gives "4,6,0".
        return addVector3(vecA, vecB);
    }
    public string addVector3(string vecA, string vecB)
    {
        float ax = 0;
        float ay = 0;
        float az = 0;
        float bx = 0;
        float by = 0;
        float bz = 0;

        // Input without a comma, including "", stays at zero. Three or more parts fill x, y and z;
        // two parts fill x and y only.
        if (vecA != "" && vecA.Contains(","))
        {
            string[] posCSV = vecA.Split(',');

            if (posCSV.Length > 2)
            {
                float.TryParse(posCSV[0], out ax);
                float.TryParse(posCSV[1], out ay);
                float.TryParse(posCSV[2], out az);
            }
            else if (posCSV.Length > 1)
            {
                float.TryParse(posCSV[0], out ax);
                float.TryParse(posCSV[1], out ay);
            }
        }

        if (vecB != "" && vecB.Contains(","))
        {
            string[] posCSV = vecB.Split(',');

            if (posCSV.Length > 2)
            {
                float.TryParse(posCSV[0], out bx);
                float.TryParse(posCSV[1], out by);
                float.TryParse(posCSV[2], out bz);
            }
            else if (posCSV.Length > 1)
            {
                float.TryParse(posCSV[0], out bx);
                float.TryParse(posCSV[1], out by);
            }
        }

        return addVector3(ax, ay, az, bx, by, bz);
    }
    public string addVector3(float x, float y, float z, float x2, float y2, float z2)
    {
        string result = "";

        result = result + (x + x2) + "," + (y + y2) + "," + (z + z2);

        return result;
    }
    public float angToPoint(float x, float y, float x2, float y2)
    {
        // Atan2 returns radians from -π to π for the direction from the second point to the first.
        // For example, (1,1) seen from (0,0) gives about 0.785; radToDeg converts this to degrees.
        return Mathf.Atan2(y - y2, x - x2);
    }
    public float dirToAngle(float currentAngle, float targetAngle)
    {
        // Equal angles return 0. Otherwise the result is -1 or 1, depending on the sign of target
        // minus current after the adjustments below.
        if (currentAngle == targetAngle)
        {
            return 0;
        }
        else
        {
            // Trace for current 30 and target -10: current becomes 20 and target -20, the
            // difference is -40, so -1. Trace for current -10 and target 20: current becomes -20
            // and target 0, the difference is 20, so 1.
            if (currentAngle < 0)
            {
                currentAngle = currentAngle + currentAngle;
                targetAngle = targetAngle + currentAngle;
            }
            if (targetAngle < 0)
            {
                currentAngle = currentAngle + targetAngle;
                targetAngle = targetAngle + targetAngle;
            }

            if (targetAngle - currentAngle < 0)
            {
                return -1;
            }
        }

        return 1;
    }
    public void lookAt(int indexA, int indexB)
    {
        GameObject objA = null;
        GameObject objB = null;

        // When indexA is negative, objA takes myScript's object and the else-if is skipped, so
        // objB can then come only from storedObjs. If both indexes are negative, objB stays null,
        // indexB is logged and nothing turns.
        if (indexA < 0 && myScript != null)
        {
            objA = myScript.gameObject;
        }
        else if (indexB < 0 && myScript != null)
        {
            objB = myScript.gameObject;
        }

        if (objA == null)
        {
            if (indexA >= 0 && indexA < storedObjs.Count)
            {
                objA = storedObjs[indexA];
            }
            else
            {
                debugLog("No object found at index: " + indexA);
            }
        }

        if (objB == null)
        {
            if (indexB >= 0 && indexB < storedObjs.Count)
            {
                objB = storedObjs[indexB];
            }
            else
            {
                debugLog("No object found at index: " + indexB);
            }
        }

        if (objA != null && objB != null)
        {
            // Turns objA so its forward axis points at objB's position.
            objA.transform.LookAt(objB.transform);
        }
    }
    public float radToDeg(float rad)
    {
        // 180/π is about 57.2958, so π radians gives 180.
        return (180/Mathf.PI) * rad;
    }
    public float degToRad(float deg)
    {
        return Mathf.Deg2Rad * deg;
    }
    /// <summary>
    /// A negative dp returns the number unchanged, and dp 0 rounds to a whole number. Example for
    /// dp 2: 3.14159 times 100 is 314.159, which rounds to 314 and divides back to 3.14. Unity
    /// rounds halves to the even neighbour, so 2.5 at dp 0 gives 2.
    /// </summary>
    public float roundToDP(float num, int dp = 2)
    {
        if (dp > -1)
        {
            if (dp == 0)
            {
                return Mathf.RoundToInt(num);
            }
            else
            {
                float pow = Mathf.Pow(10, dp);
                return Mathf.Round(num * pow) / pow;
            }
        }
        else
        {
            return num;
        }
    }
    public float lerp(float start, float end, float t)
    {
        // A negative t is mirrored rather than clamped to 0, so -0.25 acts as 0.25. A value such
        // as -3 becomes 3 and is then clamped to 1. For example, lerp(0, 10, -0.25) gives 2.5.
        if (t < 0)
        {
            t = Mathf.Abs(t);
        }
        if (t > 1)
        {
            t = 1;
        }
        return Mathf.Lerp(start, end, t);
    }
    public string lerpVector(string start, string end, float t)
    {
        string result = "";

        if (t < 0)
        {
            t = Mathf.Abs(t);
        }
        if (t > 1)
        {
            t = 1;
        }

        // The dimension is chosen from start alone, so end must supply at least as many parts or
        // indexing it throws. A start with a single value gives "".
        string[] startCSV = start.Split(',');
        string[] endCSV = end.Split(',');

        if (startCSV.Length > 2)
        {
            Vector3 startPos = new Vector3(0, 0, 0);
            Vector3 endPos = new Vector3(0, 0, 0);

            float.TryParse(startCSV[0], out startPos.x);
            float.TryParse(startCSV[1], out startPos.y);
            float.TryParse(startCSV[2], out startPos.z);
            float.TryParse(endCSV[0], out endPos.x);
            float.TryParse(endCSV[1], out endPos.y);
            float.TryParse(endCSV[2], out endPos.z);

            Vector3 tempResult = Vector3.Lerp(startPos, endPos, t);
            result = tempResult.x + "," + tempResult.y + "," + tempResult.z;
        }
        else if (startCSV.Length > 1)
        {
            Vector2 startPos = new Vector2(0, 0);
            Vector2 endPos = new Vector2(0, 0);

            float.TryParse(startCSV[0], out startPos.x);
            float.TryParse(startCSV[1], out startPos.y);
            float.TryParse(endCSV[0], out endPos.x);
            float.TryParse(endCSV[1], out endPos.y);

            Vector2 tempResult = Vector2.Lerp(startPos, endPos, t);
            result = tempResult.x + "," + tempResult.y;
        }


        return result;
    }
    public float qarp(float start, float mid, float end, float t)
    {
        if (t < 0)
        {
            t = Mathf.Abs(t);
        }
        if (t > 1)
        {
            t = 1;
        }

        // Interpolates start toward mid and mid toward end, then blends those two results by t
        // again, which gives (1-t)²·start + 2t(1-t)·mid + t²·end. For start 0, mid 0, end 10 at t
        // 0.5: intplA is 0, the second lerp is 5, and 0 + 5·0.5 = 2.5. The curve hits start at t 0
        // and end at t 1 but generally not mid.
        float intplA = Mathf.Lerp(start, mid, t);
        float slopeA = Mathf.Lerp(mid, end, t) - intplA;
        float scaledSlopeA = slopeA * t;
        return intplA + scaledSlopeA;
    }
    public string qarpVector(string start, string mid, string end, float t)
    {
        string result = "";

        if (t < 0)
        {
            t = Mathf.Abs(t);
        }
        if (t > 1)
        {
            t = 1;
        }

        // As in lerpVector, the dimension follows start, and mid and end must each supply at least
        // as many parts.
        string[] startCSV = start.Split(',');
        string[] midCSV = mid.Split(',');
        string[] endCSV = end.Split(',');

        if (startCSV.Length > 2)
        {
            Vector3 startPos = new Vector3(0, 0, 0);
            Vector3 midPos = new Vector3(0, 0, 0);
            Vector3 endPos = new Vector3(0, 0, 0);

            float.TryParse(startCSV[0], out startPos.x);
            float.TryParse(startCSV[1], out startPos.y);
            float.TryParse(startCSV[2], out startPos.z);
            float.TryParse(midCSV[0], out midPos.x);
            float.TryParse(midCSV[1], out midPos.y);
            float.TryParse(midCSV[2], out midPos.z);
            float.TryParse(endCSV[0], out endPos.x);
            float.TryParse(endCSV[1], out endPos.y);
            float.TryParse(endCSV[2], out endPos.z);

            Vector3 tempResult = Qarp(startPos, midPos, endPos, t);
            result = tempResult.x + "," + tempResult.y + "," + tempResult.z;
        }
        else if (startCSV.Length > 1)
        {
            Vector2 startPos = new Vector2(0, 0);
            Vector2 midPos = new Vector2(0, 0);
            Vector2 endPos = new Vector2(0, 0);

            float.TryParse(startCSV[0], out startPos.x);
            float.TryParse(startCSV[1], out startPos.y);
            float.TryParse(midCSV[0], out midPos.x);
            float.TryParse(midCSV[1], out midPos.y);
            float.TryParse(endCSV[0], out endPos.x);
            float.TryParse(endCSV[1], out endPos.y);
            Vector2 tempResult = Qarp(startPos, midPos, endPos, t);
            result = tempResult.x + "," + tempResult.y;
        }


        return result;
    }
    private Vector2 Qarp(Vector2 a, Vector2 b, Vector2 c, float blend)
    {
        // Adding the slope scaled by blend equals Vector2.Lerp(intplA, intplB, blend), the same
        // quadratic blend used by qarp. Lerp already clamps blend to 0–1.
        var intplA = Vector2.Lerp(a, b, blend);
        var intplB = Vector2.Lerp(b, c, blend);
        var slope = intplB - intplA;
        var scaledSlope = slope * blend;
        return intplA + scaledSlope;
    }
    private Vector3 Qarp(Vector3 a, Vector3 b, Vector3 c, float blend)
    {
        // This is the three-component twin of the helper above, with the same arithmetic.
        var intplA = Vector3.Lerp(a, b, blend);
        var intplB = Vector3.Lerp(b, c, blend);
        var slope = intplB - intplA;
        var scaledSlope = slope * blend;
        return intplA + scaledSlope;
    }

    // collisions
    public int checkSphereTouch(string posA, float sizeA, string posB, float sizeB)
    {
        float xA = 0;
        float yA = 0;
        float zA = 0;
        float xB = 0;
        float yB = 0;
        float zB = 0;

        string[] posCSVA = posA.Split(',');
        string[] posCSVB = posB.Split(',');

        // A position with fewer than three parts leaves that centre at the origin.
        if (posCSVA.Length >= 3)
        {
            float.TryParse(posCSVA[0], out xA);
            float.TryParse(posCSVA[1], out yA);
            float.TryParse(posCSVA[2], out zA);
        }

        if (posCSVB.Length >= 3)
        {
            float.TryParse(posCSVB[0], out xB);
            float.TryParse(posCSVB[1], out yB);
            float.TryParse(posCSVB[2], out zB);
        }
        

        float xDiff = (xA - xB) * (xA - xB);
        float yDiff = (yA - yB) * (yA - yB);
        float zDiff = (zA - zB) * (zA - zB);

        // The distance is compared with the sum of half-sizes, so sizeA and sizeB act as diameters.
        // Example: centres 0,0,0 and 3,4,0 are 5 apart; sizes 4 and 6 give radii 2+3=5, which
        // returns 0.
        float distance = Mathf.Sqrt(xDiff + yDiff + zDiff);
        

        // Returns 1 when the spheres overlap and -1 when they are apart. The 0 result needs exact
        // float equality, so it only occurs for values that add up exactly.
        if (distance < (sizeA/2) + (sizeB / 2))
        {
            return 1;
        }
        else if (distance == (sizeA / 2) + (sizeB / 2))
        {
            return 0;
        }
        else
        {
            return -1;
        }
    }



}
