/*
 * Gives a Lua script, run by the RunLUA component in myScript, key-value stores of strings,
 * numbers and bools, a list of referenced GameObjects, and per-object saved states;
 * MoonSharpUserData registers the class so MoonSharp lets Lua call these methods. Objects are
 * named by their position in storedObjs, and storedIndexes holds each object's instance ID at the
 * same position. In most methods a negative index means the script's own GameObject. Methods that
 * add or remove objects also apply the change to myScript's matching lists, and saveToScript and
 * loadFromScript copy every collection in one direction or the other, so the two sides mirror each
 * other. Lookup methods append a new object at the end or return its existing position; removals
 * shift later positions down. passToScript and getFromScript move the whole set, plus timers and
 * tag scripts, to or from another scripted object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LightBuzz.Archiver;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Shapes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using MoonSharp.Interpreter;

[MoonSharpUserData]
internal partial class InData
{
    /// <summary>
    /// Component whose collections this instance mirrors. The dictionary setters, the clear
    /// methods, destroyAll, clearNullStored and the list-appending store methods use it without a
    /// null check, so they need it set.
    /// </summary>
    public RunLUA myScript;

    /// <summary>
    /// Finds the own GameObject's instance ID in storedIndexes and returns that position. This
    /// relies on storedIndexes and storedObjs sharing positions. It returns -1 when there is no
    /// script, or when the own object has not been stored, for example before storeSelf.
    /// </summary>
    public int self()
    {
        if (myScript != null)
        {
            int myInstanceID = myScript.gameObject.GetInstanceID();

            if (storedIndexes.Contains(myInstanceID))
            {
                return storedIndexes.IndexOf(myInstanceID);
            }
            else
            {
                return -1;
            }
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Replaces each of myScript's five collections with this instance's entries. Order is kept, so
    /// object and ID pairs keep their positions. Timers and tag scripts are not touched here.
    /// </summary>
    public void saveToScript()
    {
        if (myScript != null)
        {
            // Clearing before adding matters: Dictionary.Add throws on an existing key, and keys
            // removed here must also disappear from the component.
            myScript.storedStrings.Clear();
            foreach (KeyValuePair<string, string> pair in storedStrings)
            {
                myScript.storedStrings.Add(pair.Key, pair.Value);
            }

            myScript.storedNumbers.Clear();
            foreach (KeyValuePair<string, float> pair in storedNumbers)
            {
                myScript.storedNumbers.Add(pair.Key, pair.Value);
            }

            myScript.storedBools.Clear();
            foreach (KeyValuePair<string, bool> pair in storedBools)
            {
                myScript.storedBools.Add(pair.Key, pair.Value);
            }

            myScript.storedObjs.Clear();
            foreach (GameObject obj in storedObjs)
            {
                myScript.storedObjs.Add(obj);
            }

            myScript.storedIndexes.Clear();
            foreach (int indx in storedIndexes)
            {
                myScript.storedIndexes.Add(indx);
            }
        }
    }

    /// <summary>
    /// The reverse of saveToScript: overwrites this instance's five collections with the
    /// component's copies. It does nothing when no script is set.
    /// </summary>
    public void loadFromScript()
    {
        if (myScript != null)
        {
            storedStrings.Clear();
            foreach (KeyValuePair<string, string> pair in myScript.storedStrings)
            {
                storedStrings.Add(pair.Key, pair.Value);
            }

            storedNumbers.Clear();
            foreach (KeyValuePair<string, float> pair in myScript.storedNumbers)
            {
                storedNumbers.Add(pair.Key, pair.Value);
            }

            storedBools.Clear();
            foreach (KeyValuePair<string, bool> pair in myScript.storedBools)
            {
                storedBools.Add(pair.Key, pair.Value);
            }

            storedObjs.Clear();
            foreach (GameObject obj in myScript.storedObjs)
            {
                storedObjs.Add(obj);
            }

            storedIndexes.Clear();
            foreach (int indx in myScript.storedIndexes)
            {
                storedIndexes.Add(indx);
            }
        }
    }

    /// <summary>
    /// Gives the stored object at index the same data this script holds. The target's five
    /// collections are replaced by this instance's, and its timers and tag scripts by copies of
    /// myScript's. If the index is negative or past the end, or the target has no RunLUA, only the
    /// save step runs.
    /// </summary>
    public void passToScript(int index)
    {
        // Runs before any index check, so the own component is brought up to date on every call.
        saveToScript();
        
        if (index >= 0)
        {
            if (index < storedObjs.Count)
            {
                RunLUA storeScript = storedObjs[index].GetComponent<RunLUA>();

                if (storeScript != null)
                {
                    storeScript.storedStrings.Clear();
                    foreach (KeyValuePair<string, string> pair in storedStrings)
                    {
                        storeScript.storedStrings.Add(pair.Key, pair.Value);
                    }

                    storeScript.storedNumbers.Clear();
                    foreach (KeyValuePair<string, float> pair in storedNumbers)
                    {
                        storeScript.storedNumbers.Add(pair.Key, pair.Value);
                    }

                    storeScript.storedBools.Clear();
                    foreach (KeyValuePair<string, bool> pair in storedBools)
                    {
                        storeScript.storedBools.Add(pair.Key, pair.Value);
                    }

                    storeScript.storedObjs.Clear();
                    // The target gets the same GameObject references in the same order, so a
                    // position valid here names the same object in the target component's lists.
                    foreach (GameObject obj in storedObjs)
                    {
                        storeScript.storedObjs.Add(obj);
                    }

                    storeScript.storedIndexes.Clear();
                    foreach (int indx in storedIndexes)
                    {
                        storeScript.storedIndexes.Add(indx);
                    }

                    storeScript.storedTimers.Clear();
                    // Timers come from myScript, not from this instance. Each one is rebuilt with
                    // new from its fields, so the target holds its own LuaTimer objects rather
                    // than references to this script's.
                    foreach (KeyValuePair<string, LuaTimer> pair in myScript.storedTimers)
                    {
                        LuaTimer newTimer = new LuaTimer(pair.Value.targetTime, pair.Value.doneScript, pair.Value.loopTimer, pair.Value.enabled);
                        storeScript.storedTimers.Add(pair.Key, newTimer);
                    }

                    storeScript.tagScripts.Clear();
                    // Tag scripts get the same treatment: each IfTagDo is rebuilt from its fields
                    // before it goes into the target.
                    foreach (KeyValuePair<string, IfTagDo> pair in myScript.tagScripts)
                    {
                        IfTagDo newDo = new IfTagDo(pair.Value.tags, pair.Value.tagScript, pair.Value.affectSelf, pair.Value.onTrigger);
                        storeScript.tagScripts.Add(pair.Key, newDo);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes over the data of the stored object at index. Its five collections replace this
    /// instance's, saveToScript pushes them into myScript, and then the target's timers and tag
    /// scripts replace myScript's. storedObjs becomes the target's list, so positions returned
    /// before the call can now name different objects.
    /// </summary>
    public void getFromScript(int index)
    {
        if (index >= 0)
        {
            if (index < storedObjs.Count)
            {
                RunLUA storeScript = storedObjs[index].GetComponent<RunLUA>();

                if (storeScript != null)
                {
                    storedStrings.Clear();
                    foreach (KeyValuePair<string, string> pair in storeScript.storedStrings)
                    {
                        storedStrings.Add(pair.Key, pair.Value);
                    }

                    storedNumbers.Clear();
                    foreach (KeyValuePair<string, float> pair in storeScript.storedNumbers)
                    {
                        storedNumbers.Add(pair.Key, pair.Value);
                    }

                    storedBools.Clear();
                    foreach (KeyValuePair<string, bool> pair in storeScript.storedBools)
                    {
                        storedBools.Add(pair.Key, pair.Value);
                    }

                    storedObjs.Clear();
                    foreach (GameObject obj in storeScript.storedObjs)
                    {
                        storedObjs.Add(obj);
                    }

                    storedIndexes.Clear();
                    foreach (int indx in storeScript.storedIndexes)
                    {
                        storedIndexes.Add(indx);
                    }

                    // Must come after the five collections are loaded, so myScript receives the
                    // target's data and not the old set.
                    saveToScript();

                    // Unlike saveToScript, this step has no null check on myScript.
                    myScript.storedTimers.Clear();
                    foreach (KeyValuePair<string, LuaTimer> pair in storeScript.storedTimers)
                    {
                        LuaTimer newTimer = new LuaTimer(pair.Value.targetTime, pair.Value.doneScript, pair.Value.loopTimer, pair.Value.enabled);
                        myScript.storedTimers.Add(pair.Key, newTimer);
                    }

                    myScript.tagScripts.Clear();
                    foreach (KeyValuePair<string, IfTagDo> pair in storeScript.tagScripts)
                    {
                        IfTagDo newDo = new IfTagDo(pair.Value.tags, pair.Value.tagScript, pair.Value.affectSelf, pair.Value.onTrigger);
                        myScript.tagScripts.Add(pair.Key, newDo);
                    }
                }
            }
        }
    }

    // dicts
    public void clearDictStrings()
    {
        // Both copies are cleared together, so a later save or load cannot bring the keys back.
        this.storedStrings.Clear();
        this.myScript.storedStrings.Clear();
    }

    public void clearDictNumbers()
    {
        this.storedNumbers.Clear();
        this.myScript.storedNumbers.Clear();
    }

    public void clearDictBools()
    {
        this.storedBools.Clear();
        this.myScript.storedBools.Clear();
    }

    /// <summary>
    /// Adds the key if it is new, or overwrites it if it exists. The component is written through
    /// the indexer, which also adds or overwrites, so it works whatever keys the component holds.
    /// For example, setDictString("door","open") followed by setDictString("door","shut") leaves
    /// one entry, "shut", on both sides.
    /// </summary>
    public void setDictString(string key, string value)
    {
        if (!storedStrings.ContainsKey(key))
        {
            this.storedStrings.Add(key, value);
            this.myScript.storedStrings[key] = value;
        }
        else
        {
            this.storedStrings[key] = value;
            this.myScript.storedStrings[key] = value;
        }
    }

    /// <summary>
    /// Uses the same add-or-overwrite rule as setDictString, for float values.
    /// </summary>
    public void setDictNumber(string key, float value)
    {
        if (!storedNumbers.ContainsKey(key))
        {
            this.storedNumbers.Add(key, value);
            this.myScript.storedNumbers[key] = value;
        }
        else
        {
            this.storedNumbers[key] = value;
            this.myScript.storedNumbers[key] = value;
        }
    }

    /// <summary>
    /// Uses the same add-or-overwrite rule, for bool values.
    /// </summary>
    public void setDictBool(string key, bool value)
    {
        if (!storedBools.ContainsKey(key))
        {
            this.storedBools.Add(key, value);
            this.myScript.storedBools[key] = value;
        } else
        {
            this.storedBools[key] = value;
            this.myScript.storedBools[key] = value;
        }
    }

    /// <summary>
    /// Reads only this instance's dictionary, not myScript's. A missing key logs a message and
    /// returns the empty string.
    /// </summary>
    public string getDictString(string key)
    {
        if (storedStrings.ContainsKey(key))
        {
            return this.storedStrings[key];
        }
        else
        {
            debugLog("String key '" + key + "' does not exist!");
            return "";
        }
    }

    /// <summary>
    /// A missing key returns -1, so a key that holds -1 reads the same as one that is absent; only
    /// the log line tells the two apart.
    /// </summary>
    public float getDictNumber(string key)
    {
        if (storedNumbers.ContainsKey(key))
        {
            return this.storedNumbers[key];
        }
        else
        {
            debugLog("Number key '" + key + "' does not exist!");
            return -1;
        }
    }

    /// <summary>
    /// A missing key returns false, the same value a stored false gives.
    /// </summary>
    public bool getDictBool(string key)
    {
        if (storedBools.ContainsKey(key))
        {
            return this.storedBools[key];
        }
        else
        {
            debugLog("Bool key '" + key + "' does not exist!");
            return false;
        }
    }

    /// <summary>
    /// Drops every stored object reference from both pairs of lists and trims storedStates down to
    /// the own object's entry. Keys are instance IDs as strings, as in pushState. For example, with
    /// states for the own object (ID 1200) and two others, only "1200" remains. If the own object
    /// has no entry, every state is removed.
    /// </summary>
    public void clearStored()
    {
        string key = this.myScript.gameObject.GetInstanceID().ToString();
        if (!storedStates.ContainsKey(key))
        {
            this.storedStates.Clear();
        }
        else
        {
            // Keys are gathered first because removing from a Dictionary while enumerating it
            // throws InvalidOperationException.
            List<string> keysToRemove = new List<string>();
            foreach(KeyValuePair<string, ObjState> pair in storedStates)
            {
                if(pair.Key != key)
                {
                    keysToRemove.Add(pair.Key);
                }
            }
            foreach(string keyToRemove in keysToRemove)
            {
                storedStates.Remove(keyToRemove);
            }
        }
        // Only the references are dropped; the GameObjects stay in the scene.
        this.storedObjs.Clear();
        this.storedIndexes.Clear();
        this.myScript.storedObjs.Clear();
        this.myScript.storedIndexes.Clear();
    }

    /// <summary>
    /// Removes positions whose GameObject has been destroyed. Unity's == null reports destroyed
    /// objects as null even while a reference still exists.
    /// </summary>
    public void clearNullStored()
    {
        if (storedObjs.Count > 0)
        {
            // Walking backwards means each RemoveAt shifts only entries already visited, so none
            // is skipped. For example, with [A, null, null], index 2 goes, then index 1, and A
            // stays at 0.
            for (int index = storedObjs.Count - 1; index >= 0; index--)
            {
                if(storedObjs[index] == null)
                {
                    // Both lists lose the same position so each object stays paired with its
                    // instance ID, and so do the script's copies where they hold the same entry.
                    storedIndexes.RemoveAt(index);
                    storedObjs.RemoveAt(index);
                    // The bound check keeps the lookup inside the component's list when that list
                    // is shorter than this one.
                    if (index < myScript.storedObjs.Count && myScript.storedObjs[index] == null)
                    {
                        myScript.storedIndexes.RemoveAt(index);
                        myScript.storedObjs.RemoveAt(index);
                    }
                }
            }
        }
    }

    // object searching
    public int storedIndexOf(int UID)
    {
        // Searches only stored objects, comparing ObjUID.myUID, and returns the first matching
        // position. Objects without an ObjUID are skipped. A UID below 0 skips the search and
        // logs. Unlike findUIDInScene, it never stores anything.
        if (UID > -1)
        {
            int index = 0;
            foreach (GameObject obj in storedObjs)
            {
                ObjUID objData = obj.GetComponent<ObjUID>();
                if (objData != null)
                {
                    if (objData.myUID == UID)
                    {
                        return index;
                    }
                }

                index++;
            }
        }
        debugLog("No object found with UID: " + UID);
        return -1;
    }

    // find UID in scene even if it hasn't been stored
    public int findUIDInScene(int UID, bool onlyActive = true)
    {
        if (UID > -1)
        {
            // The stored list is checked first, so an object already held keeps its position and
            // is not added a second time.
            if (storedObjs.Count > 0)
            {
                for (int index = 0; index < storedObjs.Count; index++)
                {
                    GameObject obj = storedObjs[index];
                    if (obj.GetComponent<ObjUID>() != null && obj.GetComponent<ObjUID>().myUID == UID)
                    {
                        // With onlyActive, objects whose activeInHierarchy is false are passed
                        // over: those switched off themselves and those under an inactive parent.
                        if (!onlyActive || obj.activeInHierarchy)
                        {
                            return index;
                        }
                    }
                }
            }

            // Resources.FindObjectsOfTypeAll returns loaded objects of the type, including
            // inactive ones. That lets onlyActive=false reach disabled objects that GameObject
            // searches miss.
            foreach (ObjUID result in Resources.FindObjectsOfTypeAll<ObjUID>())
            {
                if (result.myUID == UID)
                {
                    if (!onlyActive || result.gameObject.activeInHierarchy)
                    {
                        // The first match is appended to both pairs of lists, and its new
                        // position, Count - 1, is returned. For example, with three objects
                        // already stored it returns 3.
                        storedObjs.Add(result.gameObject);
                        storedIndexes.Add(result.gameObject.GetInstanceID());
                        myScript.storedObjs.Add(result.gameObject);
                        myScript.storedIndexes.Add(result.gameObject.GetInstanceID());
                        return storedObjs.Count - 1;
                    }
                }
            }
        }
        debugLog("No object found with UID in scene: " + UID);
        return -1;
    }

    /// <summary>
    /// Searches stored objects only and returns the first position in storage order. The loose
    /// check uses string.Contains, which is case-sensitive: "Door" matches "BackDoor_2" but not
    /// "door". Otherwise the name must be equal. A loose search for an empty name matches the first
    /// stored object, because every name contains "".
    /// </summary>
    public int findWithName(string name, bool looseCheck = true)
    {
        for (int index = 0; index < storedObjs.Count; index++)
        {
            GameObject obj = storedObjs[index];
            if (looseCheck)
            {
                if (obj.name.Contains(name))
                {
                    return index;
                }
            }
            else
            {
                if (obj.name == name)
                {
                    return index;
                }
            }
        }
        debugLog("No object found with name: " + name);
        return -1;
    }

    /// <summary>
    /// Exact tag comparison over stored objects only, returning the first position. tryStore is the
    /// one that searches the scene by tag.
    /// </summary>
    public int findWithTag(string tag)
    {
        int index = 0;
        foreach (GameObject obj in storedObjs)
        {
            if (obj.tag == tag)
            {
                return index;
            }

            index++;
        }
        debugLog("No object found with tag: " + tag);
        return -1;
    }

    /// <summary>
    /// Returns the transform as 15 comma-joined numbers: world position xyz, world Euler rotation
    /// xyz, local position xyz, local Euler rotation xyz, and local scale xyz. A negative index
    /// reads the own object. For example, a root object at (1,2,3) with no rotation and unit scale
    /// gives "1,2,3,0,0,0,1,2,3,0,0,0,1,1,1". When no object is found the result is the empty
    /// string.
    /// </summary>
    public string getStored(int index)
    {
        string stored = "";
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        } else
        {
            if(index >= 0 && storedObjs.Count > index)
            {
                obj = storedObjs[index];
            }
            else
            {
                debugLog("No object found at index: " + index);
            }
        }

        if(obj != null)
        {
            Vector3 pos = obj.transform.position;
            // Euler angles come back normalised by Unity, so a rotation set to -90 reads as 270.
            Vector3 rot = obj.transform.eulerAngles;
            Vector3 localPos = obj.transform.localPosition;
            Vector3 localRot = obj.transform.localEulerAngles;
            Vector3 localScale = obj.transform.localScale;

            stored = stored + pos.x + "," + pos.y + "," + pos.z + "," + 
                                rot.x + "," + rot.y + "," + rot.z + "," +
                                localPos.x + "," + localPos.y + "," + localPos.z + "," +
                                localRot.x + "," + localRot.y + "," + localRot.z + "," +
                                localScale.x + "," + localScale.y + "," + localScale.z;
        }

        return stored;
    }

    /// <summary>
    /// Returns RunLUA.editorName, not the GameObject name (see getStoredName). A missing object, or
    /// one without a RunLUA, logs and returns the empty string.
    /// </summary>
    public string getStoredCustomName(int index = -1)
    {
        string name = "";
        if(index < 0)
        {
            if (myScript != null)
            {
                return myScript.editorName;
            }
            else
            {
                debugLog("No object found at index: " + index);
                return name;
            }
        } else
        {
            if (storedObjs.Count > index)
            {
                RunLUA script = storedObjs[index].GetComponent<RunLUA>();
                if(script != null)
                {
                    return script.editorName;
                }
                else
                {
                    debugLog("No object found at index: " + index);
                    return name;
                }
            }
            else
            {
                debugLog("No object found at index: " + index);
                return name;
            }
        }
    }

    /// <summary>
    /// An object without a RunLUA is left unchanged without a log; only an index past the end logs.
    /// </summary>
    public void setStoredCustomName(int index = -1, string name="")
    {
        if (index < 0)
        {
            if (myScript != null)
            {
                myScript.editorName = name;
            }
        }
        else
        {
            if (storedObjs.Count > index)
            {
                RunLUA script = storedObjs[index].GetComponent<RunLUA>();
                if (script != null)
                {
                    script.editorName = name;
                }
            }
            else
            {
                debugLog("No object found at index: " + index);
            }
        }
    }

    /// <summary>
    /// Returns the GameObject's own name, the one findWithName compares against.
    /// </summary>
    public string getStoredName(int index = -1)
    {
        string name = "";
        if (index < 0)
        {
            if (myScript != null)
            {
                return myScript.gameObject.name;
            }
            else
            {
                debugLog("No object found at index: " + index);
                return name;
            }
        }
        else
        {
            if (storedObjs.Count > index)
            {
                return storedObjs[index].name;
            }
            else
            {
                debugLog("No object found at index: " + index);
                return name;
            }
        }
    }

    /// <summary>
    /// Renaming changes what later findWithName calls match, but leaves editorName unchanged.
    /// </summary>
    public void setStoredName(int index = -1, string name = "")
    {
        if (index < 0)
        {
            if (myScript != null)
            {
                myScript.gameObject.name = name;
            }
        }
        else
        {
            if (storedObjs.Count > index)
            {
                storedObjs[index].name = name;
            }
            else
            {
                debugLog("No object found at index: " + index);
            }
        }
    }

    public string getStoredTag(int index = -1)
    {
        string tag = "";
        if (index < 0)
        {
            if (myScript != null)
            {
                return myScript.gameObject.tag;
            }
            else
            {
                debugLog("No object found at index: " + index);
                return tag;
            }
        }
        else
        {
            if (storedObjs.Count > index)
            {
                return storedObjs[index].tag;
            }
            else
            {
                debugLog("No object found at index: " + index);
                return tag;
            }
        }
    }
    /// <summary>
    /// Resolves the tag against LevelHandler.validTags, ignoring case, and uses the listed
    /// spelling; with no match it falls back to "Untagged". For example, if the list holds "Enemy",
    /// the input "ENEMY" sets "Enemy" and "Foo" sets "Untagged". The loop does not stop at a match,
    /// so the last listed spelling wins. forceTag skips this and uses the argument as given.
    /// </summary>
    public void setStoredTag(int index = -1, string tag = "", bool affectCollider = false, bool forceTag = false)
    {
        string setTag = "Untagged";
        foreach(string validTag in LevelHandler.validTags)
        {
            if (validTag.ToLower() == tag.ToLower()) setTag = validTag;
        }

        if (forceTag) setTag = tag;

        if (index < 0)
        {
            if (myScript != null)
            {
                myScript.gameObject.tag = setTag;
                if (affectCollider)
                {
                    // affectCollider also tags the GameObject that holds the script's m_Collider,
                    // which may be a different object from the scripted one.
                    if(this.myScript.m_Collider != null)
                    {
                        this.myScript.m_Collider.gameObject.tag = setTag;
                    }
                }
            }
        }
        else
        {
            if (storedObjs.Count > index)
            {
                GameObject obj = storedObjs[index];
                obj.tag = setTag;
                if (affectCollider)
                {
                    RunLUA script = obj.GetComponent<RunLUA>();
                    if (script != null)
                    {
                        if (script.m_Collider != null)
                        {
                            script.m_Collider.gameObject.tag = setTag;
                        }
                    }
                }
            }
            else
            {
                debugLog("No object found at index: " + index);
            }
        }
    }

    /// <summary>
    /// Applies the same tag resolution as setStoredTag to every stored object, with no collider
    /// handling. The own object changes only if it has been stored.
    /// </summary>
    public void setAllTags(string tag, bool forceTag = false)
    {
        string setTag = "Untagged";
        foreach (string validTag in LevelHandler.validTags)
        {
            if (validTag.ToLower() == tag.ToLower()) setTag = validTag;
        }
        
        if (forceTag) setTag = tag;

        foreach (GameObject obj in storedObjs)
        {
            obj.tag = setTag;
        }
    }

    /// <summary>
    /// Deactivating an object also makes it fail onlyActive checks, such as in findUIDInScene,
    /// until it is reactivated.
    /// </summary>
    public void setStoredActive(int index = -1, bool _tf = true)
    {
        if (index < 0)
        {
            if (myScript != null)
            {
                myScript.gameObject.SetActive(_tf);
            }
        }
        else
        {
            if(index >= 0 && storedObjs.Count > index)
            {
                storedObjs[index].SetActive(_tf);
            }
            else
            {
                debugLog("No object found at index: " + index);
            }

        }
    }

    /// <summary>
    /// Acts on every stored object, including the own object if it was stored.
    /// </summary>
    public void setAllActive(bool _tf)
    {
        foreach (GameObject obj in storedObjs)
        {
            obj.SetActive(_tf);
        }
    }

    /// <summary>
    /// A negative index destroys the own object and leaves every list untouched. Otherwise the
    /// object's saved states are dropped, its position is removed from all four lists, and it is
    /// destroyed, which Unity defers to the end of the frame. Later positions shift down by one:
    /// with [A,B,C], destroyStored(0) leaves B at 0 and C at 1.
    /// </summary>
    public void destroyStored(int index = -1)
    {
        if (index < 0)
        {
            if (myScript != null)
            {
                GameObject.Destroy(myScript.gameObject);
            }
        }
        else
        {
            if (index >= 0 && storedObjs.Count > index)
            {
                UnityEngine.Object obj = storedObjs[index];
                string key = obj.GetInstanceID().ToString();
                if (storedStates.ContainsKey(key))
                {
                    storedStates.Remove(key);
                }

                storedObjs.RemoveAt(index);
                storedIndexes.RemoveAt(index);
                // The same position is removed from myScript's lists on the assumption that they
                // line up with this instance's, as the store methods keep them.
                myScript.storedObjs.RemoveAt(index);
                myScript.storedIndexes.RemoveAt(index);
                UnityEngine.GameObject.Destroy(obj);
            }
            else
            {
                debugLog("No object found at index: " + index);
            }
        }
    }

    /// <summary>
    /// Destroys each stored object, the own one too if stored. It then empties both pairs of lists
    /// and every saved state, including the own object's.
    /// </summary>
    public void destroyAll()
    {
        for (int i = this.storedObjs.Count-1; i >= 0; i--)
        {
            GameObject.Destroy(this.storedObjs[i]);
        }
        this.storedObjs.Clear();
        this.storedIndexes.Clear();
        this.myScript.storedObjs.Clear();
        this.myScript.storedIndexes.Clear();
        this.storedStates.Clear();
    }

    /// <summary>
    /// Does the same list and state removal as destroyStored but leaves the object in the scene; a
    /// negative index only logs. Later positions shift down the same way.
    /// </summary>
    public void deleteStored(int index)
    {
        if (index >= 0 && storedObjs.Count > index)
        {
            UnityEngine.Object obj = storedObjs[index];
            string key = obj.GetInstanceID().ToString();
            if (storedStates.ContainsKey(key))
            {
                storedStates.Remove(key);
            }

            storedObjs.RemoveAt(index);
            storedIndexes.RemoveAt(index);
            myScript.storedObjs.RemoveAt(index);
            myScript.storedIndexes.RemoveAt(index);
        }
        else
        {
            debugLog("No object found at index: " + index);
        }
    }

    // stored objects
    public int storeCollision()
    {
        if (myScript != null)
        {
            if (myScript.collideObjects.Count > 0)
            {
                if (myScript.lastCollideObj > -1)
                {
                    GameObject obj = myScript.collideObjects[myScript.lastCollideObj];
                    RunLUA storeScript = obj.GetComponent<RunLUA>();
                    if (storeScript == null)
                    {
                        Transform lastObj = obj.transform.parent;
                        // The walk ends at the root or once a script is found, when lastObj is set
                        // to null. For example, a hit on "Wheel" under "Car" (with RunLUA) under
                        // "Level" checks Car, finds the script and stops, so Car is stored.
                        while(lastObj != null)
                        {
                            storeScript = lastObj.gameObject.GetComponent<RunLUA>();
                            lastObj = lastObj.parent;

                            if (storeScript != null) lastObj = null;
                        }
                    }
                    if(storeScript != null)
                    {
                        obj = storeScript.gameObject;
                    }
                    // Duplicates are detected by instance ID, so the same object is never stored
                    // at two positions.
                    if (!storedIndexes.Contains(obj.GetInstanceID()))
                    {
                        storedObjs.Add(obj);
                        storedIndexes.Add(obj.GetInstanceID());
                        myScript.storedObjs.Add(obj);
                        myScript.storedIndexes.Add(obj.GetInstanceID());
                        return storedObjs.Count - 1;
                    }
                    else
                    {
                        // Finds the existing position, the same result storedIndexes.IndexOf would
                        // give.
                        for (int i = 0; i < storedIndexes.Count; i++)
                        {
                            if (storedIndexes[i] == obj.GetInstanceID())
                            {
                                return i;
                            }
                        }
                    }
                }
            }
        }
        debugLog("No last collider to store!");
        return -1;
    }

    /// <summary>
    /// Follows the same rule as storeCollision, using triggerObjects and lastTriggerObj.
    /// </summary>
    public int storeTrigger()
    {
        if (myScript != null)
        {
            if (myScript.triggerObjects.Count > 0)
            {
                if (myScript.lastTriggerObj > -1)
                {
                    GameObject obj = myScript.triggerObjects[myScript.lastTriggerObj];
                    RunLUA storeScript = obj.GetComponent<RunLUA>();
                    if (storeScript == null)
                    {
                        Transform lastObj = obj.transform.parent;
                        while (lastObj != null)
                        {
                            storeScript = lastObj.gameObject.GetComponent<RunLUA>();
                            lastObj = lastObj.parent;

                            if (storeScript != null) lastObj = null;
                        }
                    }
                    if (storeScript != null)
                    {
                        obj = storeScript.gameObject;
                    }
                    if (!storedIndexes.Contains(obj.GetInstanceID()))
                    {
                        storedObjs.Add(obj);
                        storedIndexes.Add(obj.GetInstanceID());
                        myScript.storedObjs.Add(obj);
                        myScript.storedIndexes.Add(obj.GetInstanceID());
                        return storedObjs.Count - 1;
                    }
                    else
                    {
                        for (int i = 0; i < storedIndexes.Count; i++)
                        {
                            if (storedIndexes[i] == obj.GetInstanceID())
                            {
                                return i;
                            }
                        }
                    }
                }
            }
        }
        debugLog("No last trigger to store!");
        return -1;
    }

    /// <summary>
    /// Searches the scene with GameObject.FindGameObjectsWithTag, which returns only active
    /// objects. With compareUID -1, the first object in that result is used whether or not it is
    /// already stored, so repeated calls return the same object rather than stepping through every
    /// tagged one. With a UID, the first tagged object whose ObjUID matches is used. The result is
    /// its position, or -1.
    /// </summary>
    public int tryStore(string tag, int compareUID = -1)
    {
        if (tag != "")
        {
            GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);
            foreach (GameObject obj in objs)
            {
                // Only -1 means "no UID"; any other value, including other negatives, is compared
                // with myUID.
                if (compareUID == -1)
                {
                    if (!storedIndexes.Contains(obj.GetInstanceID()))
                    {
                        storedObjs.Add(obj);
                        storedIndexes.Add(obj.GetInstanceID());
                        myScript.storedObjs.Add(obj);
                        myScript.storedIndexes.Add(obj.GetInstanceID());
                        return storedObjs.Count - 1;
                    }
                    else
                    {
                        for (int i = 0; i < storedIndexes.Count; i++)
                        {
                            if (storedIndexes[i] == obj.GetInstanceID())
                            {
                                return i;
                            }
                        }
                    }
                }
                else
                {
                    ObjUID objData = obj.GetComponent<ObjUID>();
                    if (objData != null)
                    {
                        if (objData.myUID == compareUID)
                        {
                            if (!storedIndexes.Contains(obj.GetInstanceID()))
                            {
                                storedObjs.Add(obj);
                                storedIndexes.Add(obj.GetInstanceID());
                                myScript.storedObjs.Add(obj);
                                myScript.storedIndexes.Add(obj.GetInstanceID());
                                return storedObjs.Count - 1;
                            }
                            else
                            {
                                for (int i = 0; i < storedIndexes.Count; i++)
                                {
                                    if (storedIndexes[i] == obj.GetInstanceID())
                                    {
                                        return i;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            debugLog("No object found with tag: " + tag + " and/or ID: " + compareUID);
        }
        else
        {
            debugLog("Tag cannot be empty!");
        }
        return -1;
    }

    /// <summary>
    /// Stores the own object and returns its position, or its existing position if already stored.
    /// A compareUID above -1 acts as a filter: if the own ObjUID holds a different UID, nothing is
    /// stored and -1 is returned. An object without an ObjUID passes the filter.
    /// </summary>
    public int storeSelf(int compareUID = -1)
    {
        int toReturn = -1;
        if(myScript != null)
        {
            GameObject obj = myScript.gameObject;
            if (obj != null)
            {
                if (compareUID > -1)
                {
                    ObjUID objData = obj.GetComponent<ObjUID>();
                    if (objData != null)
                    {
                        if (objData.myUID != compareUID)
                        {
                            // Clearing obj is the signal that skips both later steps.
                            obj = null;
                        }
                    }
                }
                if(obj != null)
                {
                    if (storedIndexes.Contains(obj.GetInstanceID()))
                    {
                        for (int i = 0; i < storedIndexes.Count; i++)
                        {
                            if (storedIndexes[i] == obj.GetInstanceID())
                            {
                                toReturn = i;
                                // The existing position is recorded, and clearing obj stops the
                                // append below.
                                obj = null;
                                break;
                            }
                        }
                    }
                }
                if(obj != null)
                {
                    storedObjs.Add(obj);
                    storedIndexes.Add(obj.GetInstanceID());
                    myScript.storedObjs.Add(obj);
                    myScript.storedIndexes.Add(obj.GetInstanceID());
                    toReturn = storedObjs.Count - 1;
                }
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Transform.Find looks among direct children by name and also accepts a slash-separated path
    /// for deeper ones, such as "Body/Arm". A negative index searches under the own object. The
    /// found child is appended, or its existing position is returned; otherwise the call logs and
    /// returns -1.
    /// </summary>
    public int findChild(string child, int index=-1)
    {
        int toReturn = -1;
        Transform childObj = null;
        if(index < 0)
        {
            childObj = myScript.gameObject.transform.Find(child);
        } else
        {
            if(index < storedObjs.Count)
            {
                childObj = storedObjs[index].transform.Find(child);
            }
        }
        if(childObj != null)
        {
            GameObject obj = childObj.gameObject;
            int _indx = storedIndexes.IndexOf(obj.GetInstanceID());
            if(_indx > -1)
            {
                toReturn = _indx;
            }
            else
            {
                storedObjs.Add(obj);
                storedIndexes.Add(obj.GetInstanceID());
                myScript.storedObjs.Add(obj);
                myScript.storedIndexes.Add(obj.GetInstanceID());
                toReturn = storedObjs.Count - 1;
            }
        }

        if(toReturn == -1)
        {
            debugLog("No child object '" + child + "' found at index: " + index);
        }
        return toReturn;
    }

    /// <summary>
    /// Stores the direct parent of this or a stored object and returns its index. An already stored
    /// parent returns its existing index, and an object at the scene root gives -1.
    /// </summary>
    public int storeParent(int index=-1)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
        }
        else if (index >= 0)
        {
            if (storedObjs.Count > index)
            {
                obj = storedObjs[index];
            }
        }

        if(obj != null)
        {
            if(obj.transform.parent != null)
            {
                GameObject objParent = obj.transform.parent.gameObject;
                int _indx = storedIndexes.IndexOf(objParent.GetInstanceID());
                if (_indx > -1) return _indx;
                // A new parent goes at the end of both pairs of lists, so positions already handed
                // out stay valid.
                storedObjs.Add(objParent);
                storedIndexes.Add(objParent.GetInstanceID());
                myScript.storedObjs.Add(objParent);
                myScript.storedIndexes.Add(objParent.GetInstanceID());
                return storedObjs.Count - 1;
            } else
            {
                debugLog("No parent of object found at index: " + index);
                return -1;
            }
        } else
        {
            debugLog("No parent of object found at index: " + index);
            return -1;
        }
    }

    /// <summary>
    /// Makes object A a child of object B. Only one side can be the own object: a negative indexA
    /// takes precedence, and indexB is read as the own object only when indexA is non-negative.
    /// With both negative, B stays unresolved and the call logs that an object was not found.
    /// Assigning Transform.parent keeps the world position, rotation and scale and changes the
    /// local values.
    /// </summary>
    public void setParent(int indexA, int indexB)
    {
        Transform objA = null;
        Transform objB = null;
        if (indexA < 0)
        {
            if (myScript != null)
            {
                objA = myScript.gameObject.transform;
            }
        }
        else if (indexB < 0)
        {
            if (myScript != null)
            {
                objB = myScript.gameObject.transform;
            }
        }

        if (objA == null)
        {
            if (indexA >= 0)
            {
                if (storedObjs.Count > indexA)
                {
                    objA = storedObjs[indexA].transform;
                }
            }
        }
        if (objB == null)
        {
            if (indexB >= 0)
            {
                if (storedObjs.Count > indexB)
                {
                    objB = storedObjs[indexB].transform;
                }
            }
        }


        if (objA != null)
        {
            if (objB != null)
            {
                Transform prevObj = objA.parent;
                objA.parent = objB;
                // The parent is compared before and after the assignment. If it is unchanged and
                // is not B, the change did not take effect. If A was already under B, prevObj
                // equals objB and nothing is logged.
                if(objA.parent == prevObj)
                {
                    if(objA.parent != objB)
                    {
                        debugLog("Unable to change parent on: " + objA.name + " to: " + objB.name + ". This could be due to physics engine errors on attempting change! Try removing the collider(s) on: " + objA.name);
                        return;
                    }
                }
            }
            else
            {
                debugLog("One or both objects not found");
            }
        }
        else
        {
            debugLog("One or both objects not found");
        }
    }

    /// <summary>
    /// Moves the object to the scene root; as with setParent, its world transform is kept.
    /// </summary>
    public void nullParent(int index = -1)
    {
        if(index < 0)
        {
            if(myScript != null)
            {
                myScript.gameObject.transform.parent = null;
            }
            else
            {
                debugLog("No object found at index: " + index);
            }
        } else
        {
            if(index >= 0 && index < storedObjs.Count)
            {
                storedObjs[index].transform.parent = null;
            }
            else
            {
                debugLog("No object found at index: " + index);
            }
        }
    }

    // object states

    public void pushState(int index = -1)
    {
        // Pushes a snapshot onto the object's ObjState, keyed by instance ID as a string, and
        // creates the entry on the first push. What a snapshot holds is decided by ObjState.push.
        GameObject obj = null;
        if(index < 0)
        {
            if(myScript != null)
            {
                obj = myScript.gameObject;
            }
            else
            {
                debugLog("No object found at index: " + index);
            }
        } else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if(obj != null)
        {
            string key = obj.GetInstanceID().ToString();
            if (storedStates.ContainsKey(key))
            {
                // An existing entry whose obj reads as null is bound to this object again before
                // the push.
                if(storedStates[key].obj == null)
                {
                    storedStates[key].obj = obj;
                }
                storedStates[key].push();
            } else
            {
                ObjState objState = new ObjState(obj);
                objState.push();
                storedStates.Add(key, objState);
            }
        }
    }

    /// <summary>
    /// Calls pop on the object's entry. If the object has no entry, nothing happens and nothing is
    /// logged.
    /// </summary>
    public void popState(int index = -1)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
            else
            {
                debugLog("No object found at index: " + index);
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
            string key = obj.GetInstanceID().ToString();
            if (storedStates.ContainsKey(key))
            {
                if (storedStates[key].obj == null)
                {
                    storedStates[key].obj = obj;
                }
                storedStates[key].pop();
            }
        }
    }

    /// <summary>
    /// Removes the object's entire entry, discarding all of its pushed snapshots; the next
    /// pushState starts a fresh ObjState.
    /// </summary>
    public void clearStates(int index = -1)
    {
        GameObject obj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                obj = myScript.gameObject;
            }
            else
            {
                debugLog("No object found at index: " + index);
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
            string key = obj.GetInstanceID().ToString();
            if (storedStates.ContainsKey(key))
            {
                storedStates.Remove(key);
            }
        }
    }

    /// <summary>
    /// Removes every entry, including the own object's, which clearStored would keep.
    /// </summary>
    public void clearAllStates()
    {
        storedStates.Clear();
    }

    // misc
    public void setLayer(string layer, int index = -1)
    {
        // LayerMask.NameToLayer turns the layer name into its number. Setting GameObject.layer
        // changes only that object, not its children.
        if(index < 0)
        {
            if(myScript != null)
            {
                myScript.gameObject.layer = LayerMask.NameToLayer(layer);
            }
        } else { 
            if(index < storedObjs.Count)
            {
                storedObjs[index].layer = LayerMask.NameToLayer(layer);
            }
            else
            {
                debugLog("No object found at index: " + index);
            }
        }
    }
}
