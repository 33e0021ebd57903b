/*
 * Serializable helper types for Lua-scripted level objects, run through RunLUA.ExecuteScript.
 * LuaTimer counts up by frame time and runs its script when it expires. IfTagDo runs a script on
 * its own object or on another one when a tag matches. ObjState keeps a capped stack of snapshots
 * that restore an object's activity, parent and pose, and the last two classes only hold waypoint
 * and path-following fields.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LuaTimer
{
    public LuaTimer(float _targetTime, string _doneScript, bool _loopTimer = false, bool _enabled = true)
    {
        enabled = _enabled;
        targetTime = _targetTime;
        currentTime = 0;
        doneScript = _doneScript;
        loopTimer = _loopTimer;
        timerDone = false;
    }

    /// <summary>
    /// Adds Time.deltaTime on each call, so it tracks real time only if called once per frame.
    /// Expiry is seen on the call after the target is reached: with a target of 2 and a delta of
    /// 0.5, four calls reach 2.0 and the fifth fires the script.
    /// </summary>
    public void increment(RunLUA script)
    {
        if (!timerDone && enabled)
        {
            if (currentTime >= targetTime)
            {
                timerDone = true;
                // Clamps any overshoot, such as 2.1 back to 2, so getTime never reports more than
                // the target.
                currentTime = targetTime;
                // If script is null or doneScript is empty, timerDone stays true and even a
                // looping timer stops here for good.
                if (script != null && doneScript != "")
                {
                    if (doneScript != "")
                    {
                        script.ExecuteScript(doneScript, false);
                    }

                    if (loopTimer == true)
                    {
                        // Restarts from zero, dropping any overshoot, so each loop lasts the full
                        // target time.
                        timerDone = false;
                        currentTime = 0f;
                    }
                }
            }
            else
            {
                currentTime += Time.deltaTime * 1f;
            }
        }
    }
        
    //returns the time left on the timer
    public float timeLeft()
    {
        // Returns 0 once finished, even if a loop restart is pending.
        if (timerDone == true)
            return 0;
        else
            return targetTime - currentTime;
    }
    
    //returns the time elapsed on the timer
    public float getTime()
    {
        return currentTime;
    }


    //resets the timer
    public void reset()
    {
        // Leaves enabled unchanged, so resetting a disabled timer does not start it.
        currentTime = 0;
        timerDone = false;
    }
    
    public float targetTime;
    /// <summary>
    /// Private and without SerializeField, so Unity does not serialize it, unlike the public
    /// fields.
    /// </summary>
    float currentTime;
    public bool loopTimer;
    public bool timerDone;
    public bool enabled = true;
    public string doneScript = "";
}

[System.Serializable]
public class IfTagDo
{
    public IfTagDo(List<string> _tags, string _tagScript, bool _affectSelf = true, bool _onTrigger = false)
    {
        // Copies the items into this object's own list, so later changes to _tags have no effect;
        // a null list throws.
        foreach (string t in _tags)
        {
            tags.Add(t);
        }
        tagScript = _tagScript;
        affectSelf = _affectSelf;
        onTrigger = _onTrigger;
    }

    /// <summary>
    /// Returns true only when a script was actually executed. onTrigger is not read here. With
    /// affectSelf false, a RunLUA is added to other even when tagScript is empty.
    /// </summary>
    public bool checkTag(string tag, RunLUA script, GameObject other = null)
    {
        if (tags.Contains(tag) == true)
        {
            //do script
            if (affectSelf == true && script != null && tagScript != "")
            {
                script.ExecuteScript(tagScript, false);
                return true;
            }
            else if (affectSelf == false && other != null)
            {
                RunLUA otherScript = other.GetComponent<RunLUA>();
                if(otherScript == null)
                {
                    otherScript = other.AddComponent<RunLUA>();
                }
                if (otherScript != null && tagScript != "")
                {
                    otherScript.ExecuteScript(tagScript, false);
                    return true;
                }
            }
        }

        return false;
    }

    public bool onTrigger;
    public List<string> tags = new List<string>();
    public string tagScript = "";
    public bool affectSelf = true;
}

[System.Serializable]
public class ObjState
{
    public ObjState()
    {
        obj = null;
        stack = new List<ObjStateData>();
    }

    public ObjState(GameObject o)
    {
        obj = o;
        stack = new List<ObjStateData>();
    }

    /// <summary>
    /// Saves world position and rotation but local scale. Only the newest 20 snapshots are kept, so
    /// a 21st push drops the oldest.
    /// </summary>
    public void push()
    {
        if (obj != null)
        {
            ObjStateData s = new ObjStateData();
            s.isActive = obj.activeInHierarchy;
            s.parent = obj.transform.parent;
            s.position = obj.transform.position;
            s.rotation = obj.transform.rotation;
            s.scale = obj.transform.localScale;
            stack.Add(s);
            if(stack.Count > 20)
            {
                stack.RemoveAt(0);
            }
        }
    }

    public void pop()
    {
        if (obj != null && stack.Count > 0)
        {
            ObjStateData s = stack[stack.Count - 1];
            obj.SetActive(s.isActive);
            // The parent is set before the world position and rotation, so the saved world pose is
            // what remains. Scale is local, so it holds under the restored parent.
            obj.transform.parent = s.parent;
            obj.transform.position = s.position;
            obj.transform.rotation = s.rotation;
            obj.transform.localScale = s.scale;
            stack.RemoveAt(stack.Count - 1);
        }
    }

    public GameObject obj;
    public List<ObjStateData> stack;
}

[System.Serializable]
public class ObjStateData
{
    public ObjStateData()
    {
        parent = null;
    }

    public bool isActive;
    public Transform parent;
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;
}

[System.Serializable]
public class WaypointData
{
    public WaypointData()
    {
    }

    public int pathNo = -1;
    public int pointNo = -1;
    public bool isActive;
    public float minWait;
    public float maxWait;
    public bool isJunction;
    public List<int> endPathsFwd = new List<int>();
    public List<int> endPathsBak = new List<int>();
    public string arriveScript = "";
}

[System.Serializable]
public class PathFollower
{
    /// <summary>
    /// Holds only data; nothing in this class moves an object.
    /// </summary>
    public bool isActive;
    public int pathNo = -1;
    public int currPoint = -1;
    public float waitTime;
    public float moveSpd;
    public GameObject targetPoint;

    public float forceAng = -1;
    public bool moveForward = true;
    public bool moveRandom;
}
