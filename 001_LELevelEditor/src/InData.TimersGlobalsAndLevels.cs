/*
 * Helper methods on an InData instance that act on its own RunLUA script (myScript), on objects
 * held in storedObjs, and on the static LevelHandler. Light methods take an optional index: a
 * negative index acts on myScript's own light, while a non-negative one looks up storedObjs[index]
 * and its RunLUA component, and an index at or past the end does nothing. Timers and tag actions
 * are named entries in myScript's storedTimers and tagScripts dictionaries; setTimer and setAction
 * create or replace them, and the other methods read or change them by name, logging unknown
 * names. Global scripts, groups and typed values go through LevelHandler's static methods, so
 * every script reaches the same store. The remaining methods build or slice strings, draw random
 * values and noise, and change scenes, keeping an asset-bundle scene's bundle in one static slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop.LuaStateInterop;
using System.Linq;
using LE_LevelEditor;
using LE_LevelEditor.Example;
using LightBuzz.Archiver;
using Newtonsoft.Json;
using System.IO;
using Newtonsoft.Json.Converters;
using Siccity.GLTFUtility;

partial class InData
{
	//SetLightColor
	//COLOR STRING MUST BE r,g,b,a ex: "1,1,1,1"
	//just leave index blank
	public void setLightColor(string color, int index = -1)
	{
        // Expects four comma-separated parts in r,g,b,a order, each parsed as a float, so
        // "1,0,0,1" gives opaque red. With three or fewer parts every channel stays 0 and the
        // light is set to 0,0,0,0. A part that fails to parse leaves only that channel at 0. An
        // empty string changes nothing.
        if(color != "")
		{
			float r = 0.0f;
			float g = 0.0f;
			float b = 0.0f;
			float a = 0.0f;

			string[] rgb = color.Split(',');

			if(rgb.Length > 3)
			{
				float.TryParse(rgb[0], out r);
				float.TryParse(rgb[1], out g);
				float.TryParse(rgb[2], out b);
				float.TryParse(rgb[3], out a);
			}

			// A negative index, the default, targets myScript's own light.
			if(index < 0)
			{
				if(myScript != null && myScript.m_Light != null)
					myScript.m_Light.color = new Color(r,g,b,a);

				if(myScript != null && myScript.m_Light == null)
					debugLog("No light attached!");
			}
			else
			{
				// An index at or past storedObjs.Count does nothing and logs nothing. A null entry
				// logs the same message as a missing light.
				if(storedObjs.Count > index)
				{
					GameObject target = storedObjs[index];
					if(target != null)
					{
						RunLUA targetScript = target.GetComponent<RunLUA>();
						if(targetScript != null && targetScript.m_Light != null)
							targetScript.m_Light.color = new Color(r,g,b,a);
					}
					else
						debugLog("No light attached!");
				}
			}
		}
	}

	//SetLightIntensity
	//just leave index blank
	public void setLightIntensity(float intensity = 1.0f, int index = -1)
	{
		if(index < 0)
		{
			if(myScript != null && myScript.m_Light != null)
				myScript.m_Light.intensity = intensity;
			
			if(myScript != null && myScript.m_Light == null)
				debugLog("No light attached!");
		}
		else
		{
			if(storedObjs.Count > index)
			{
				GameObject target = storedObjs[index];
				if(target != null)
				{
					RunLUA targetScript = target.GetComponent<RunLUA>();
					if(targetScript != null && targetScript.m_Light != null)
						targetScript.m_Light.intensity = intensity;
				}
				else
					debugLog("No light attached!");
			}
		}
	}

	//SetLightShadow
	//just leave index blank
	public void setLightShadow(int shadow = 0, int index = -1)
	{
		// 0 maps to None, 1 to Hard and 2 to Soft, the same codes lightShadow returns. Any other
		// value leaves the shadow mode unchanged.
		if(index < 0)
		{
			if(myScript != null && myScript.m_Light != null)
			{
				if(shadow == 0)
				{
					myScript.m_Light.shadows = LightShadows.None;
				}
				else if(shadow == 1)
				{
					myScript.m_Light.shadows = LightShadows.Hard;
				}
				else if(shadow == 2)
				{
					myScript.m_Light.shadows = LightShadows.Soft;
				}
			}
			
			if(myScript != null && myScript.m_Light == null)
				debugLog("No light attached!");
		}
		else
		{
			if(storedObjs.Count > index)
			{
				GameObject target = storedObjs[index];
				if(target != null)
				{
					RunLUA targetScript = target.GetComponent<RunLUA>();
					if(targetScript != null && targetScript.m_Light != null)
					{
						if(shadow == 0)
						{
							targetScript.m_Light.shadows = LightShadows.None;
							return;
						}

						if(shadow == 1)
						{
							targetScript.m_Light.shadows = LightShadows.Hard;
							return;
						}

						if(shadow == 2)
						{
							targetScript.m_Light.shadows = LightShadows.Soft;
							return;
						}
					}
				}
				else
					debugLog("No light attached!");
			}
		}
	}

	//LightColor
	//returns string with r,g,b,a  ex: "1,1,1,1"
	//just leave index blank
	public string lightColor(int index = -1)
	{
		string rgb = "";

        // Builds "r,g,b,a" from each channel's float ToString, so a white light gives "1,1,1,1".
        // When no light is found it returns "", and setLightColor ignores that value if it is
        // passed back.
        if(index < 0)
		{
			if(myScript != null && myScript.m_Light != null)
				return myScript.m_Light.color.r.ToString()+","+myScript.m_Light.color.g.ToString()+","+myScript.m_Light.color.b.ToString()+","+myScript.m_Light.color.a.ToString();
			
			if(myScript != null && myScript.m_Light == null)
				debugLog("No light attached!");
		}
		else
		{
			if(storedObjs.Count > index)
			{
				GameObject target = storedObjs[index];
				if(target != null)
				{
					RunLUA targetScript = target.GetComponent<RunLUA>();
					if(targetScript != null && targetScript.m_Light != null)
						return targetScript.m_Light.color.r.ToString()+","+targetScript.m_Light.color.g.ToString()+","+targetScript.m_Light.color.b.ToString()+","+targetScript.m_Light.color.a.ToString();
				}
				else
					debugLog("No light attached!");
			}
		}

		return rgb;
	}

//LightIntensity
	//returns float;  
	//just leave index blank
	public float lightIntensity(int index = -1)
	{
		// -1 is returned when no light is found, including when the index is out of range.
		float intensity = -1.0f;

		if(index < 0)
		{
			if(myScript != null && myScript.m_Light != null)
				return myScript.m_Light.intensity;
			
			if(myScript != null && myScript.m_Light == null)
				debugLog("No light attached!");
		}
		else
		{
			if(storedObjs.Count > index)
			{
				GameObject target = storedObjs[index];
				if(target != null)
				{
					RunLUA targetScript = target.GetComponent<RunLUA>();
					if(targetScript != null && targetScript.m_Light != null)
						return targetScript.m_Light.intensity;
				}
				else
					debugLog("No light attached!");
			}
		}

		return intensity;
	}

//LightShadow
	//0 is none, 1 is hard, 2 is soft
	//just leave blank
	public int lightShadow(int index = -1)
	{
		// -1 is returned when no light is found or when the shadow mode is none of the three
		// mapped values.
		int shadow = -1;

		if(index < 0)
		{
			if(myScript != null && myScript.m_Light != null)
			{
				if(myScript.m_Light.shadows == LightShadows.None)
				{
					return 0;
				}
				else if(myScript.m_Light.shadows == LightShadows.Hard)
				{
					return 1;
				}
				else if(myScript.m_Light.shadows == LightShadows.Soft)
				{
					return 2;
				}
			}
			
			if(myScript != null && myScript.m_Light == null)
				debugLog("No light attached!");
		}
		else
		{
			if(storedObjs.Count > index)
			{
				GameObject target = storedObjs[index];
				if(target != null)
				{
					RunLUA targetScript = target.GetComponent<RunLUA>();
					if(targetScript != null && targetScript.m_Light != null)
					{
						if(targetScript.m_Light.shadows == LightShadows.None)
						{
							return 0;
						}

						if(targetScript.m_Light.shadows == LightShadows.Hard)
						{
							return 1;
						}

						if(targetScript.m_Light.shadows == LightShadows.Soft)
						{
							return 2;
						}
					}
				}
				else
					debugLog("No light attached!");
			}
		}

		return shadow;
	}

public void setLightCookie(string texture, int index = -1)
	{
        // The texture name is passed unchanged to the RunLUA's ReplaceLightCookieWithAsset. An
        // empty name only logs a message.
        if(texture != "")
		{
			if(index < 0)
			{
				if(myScript != null && myScript.m_Light != null)
					myScript.ReplaceLightCookieWithAsset(texture);
				
				if(myScript != null && myScript.m_Light == null)
					debugLog("No light attached!");
			}
			else
			{
				if(storedObjs.Count > index)
				{
					GameObject target = storedObjs[index];
					if(target != null)
					{
						RunLUA targetScript = target.GetComponent<RunLUA>();
						if(targetScript != null && targetScript.m_Light != null)
							targetScript.ReplaceLightCookieWithAsset(texture);
					}
					else
					{
						debugLog("No light attached!");
						return;
					}
				}
			}
		}
		else
			debugLog("No light cookie texture specified!");
	}

	//SetLightCookieScale
	//just leave index blank
	public void setLightCookieScale(float size, int index = -1)
	{
		if(index < 0)
		{
			// Writes Light.cookieSize, which Unity uses to size the cookie on a directional light.
			if(myScript != null && myScript.m_Light != null)
				myScript.m_Light.cookieSize = size;
			
			if(myScript != null && myScript.m_Light == null)
				debugLog("No light attached!");
		}
		else
		{
			if(storedObjs.Count > index)
			{
				GameObject target = storedObjs[index];
				if(target != null)
				{
					RunLUA targetScript = target.GetComponent<RunLUA>();
					if(targetScript != null && targetScript.m_Light != null)
						targetScript.m_Light.cookieSize = size;
				}
				else
					debugLog("No light attached!");
			}
		}
	}

	//LightCookieScale
	//returns float;  
	//just leave index blank
	public float lightCookieScale(int index = -1)
	{
		if(index < 0)
		{
			if(myScript != null && myScript.m_Light != null)
				return myScript.m_Light.cookieSize;
			
			if(myScript != null && myScript.m_Light == null)
				debugLog("No light attached!");
		}
		else
		{
			if(storedObjs.Count > index)
			{
				GameObject target = storedObjs[index];
				if(target != null)
				{
					RunLUA targetScript = target.GetComponent<RunLUA>();
					if(targetScript != null && targetScript.m_Light != null)
						return targetScript.m_Light.cookieSize;
				}
				else
					debugLog("No light attached!");
			}
		}

		// -1 here means no light was found.
		return -1.0f;
	}

//SET TIMER
	public void setTimer(string name, float targTime, string doneScript = "", bool loop = false, bool enabled = true)
	{
		// An existing name is replaced by a fresh LuaTimer, so any elapsed time on the old timer
		// is lost. The doneScript, loop and enabled values are stored on the new timer.
		if(myScript.storedTimers.ContainsKey(name))
			myScript.storedTimers[name] = new LuaTimer(targTime, doneScript, loop, enabled);
		else
			myScript.storedTimers.Add(name, new LuaTimer(targTime, doneScript, loop, enabled));
	}

	//TIMER DONE?
	public bool timerDone(string name)
    {
		// An unknown name returns false, the same as a timer that is not done. Only the log line
		// tells the two apart.
		if(myScript.storedTimers.ContainsKey(name))
			return myScript.storedTimers[name].timerDone;
		else
		{
			debugLog("No timer found by: "+name);
			return false;
		}
    }

	//RESET TIMER
	public void resetTimer(string name)
    {
		// The reset itself is done by LuaTimer.reset.
		if(myScript.storedTimers.ContainsKey(name))
			myScript.storedTimers[name].reset();
		else
			debugLog("No timer found by: "+name);
    }

	//DELETE TIMER
	public void deleteTimer(string name)
    {
		if(myScript.storedTimers.ContainsKey(name))
			myScript.storedTimers.Remove(name);
		else
			debugLog("No timer found by: "+name);
    }

	//LOOP TIMER
	public void loopTimer(string name, bool _tf)
    {
		if(myScript.storedTimers.ContainsKey(name))
			myScript.storedTimers[name].loopTimer = _tf;
		else
			debugLog("No timer found by: "+name);
    }

	//ENABLE TIMER
	public void enableTimer(string name, bool _tf)
    {
		if(myScript.storedTimers.ContainsKey(name))
			myScript.storedTimers[name].enabled = _tf;
		else
			debugLog("No timer found by: "+name);
    }

	//TIMER LOOPING
	public bool timerLooping(string name)
    {
		if(myScript.storedTimers.ContainsKey(name))
            return myScript.storedTimers[name].loopTimer;
        else
        {
            debugLog("No timer found by: "+name);
            return false;
        }
    }

	//TIMER ENABLED
	public bool timerEnabled(string name)
	{
		if(myScript.storedTimers.ContainsKey(name))
            return myScript.storedTimers[name].enabled;
        else
        {
            debugLog("No timer found by: "+name);
            return false;
        }
	}

	//LIST  TIMER KEYS
	public string listTimers()
	{
		string keys = "";

		// Writes one "name: key" line per timer, each ending in Environment.NewLine. With no
		// timers the result is "".
		foreach (KeyValuePair<string, LuaTimer> entry in myScript.storedTimers)
		{
			keys += "name: "+entry.Key+System.Environment.NewLine;
		}

		return keys;
	}

	/// <summary>
	/// -1 is returned when the name is unknown.
	/// </summary>
	public float getTimeLeft(string name)
	{
		if(myScript.storedTimers.ContainsKey(name))
			return myScript.storedTimers[name].timeLeft();
		else
		{
			debugLog("No timer found by: "+name);
			return -1.0f;
		}
	}

//ADD ACTION
	//tagsList = tags,seperated,by,commas
	public void setAction(string name, string tagsList, string tagScript = "", bool affectSelf = true, bool onTrigger = false)
	{
		// tagsList is split on commas with no trimming, so "a, b" gives the tags "a" and " b", and
		// "" gives one empty tag. An existing action with the same name is replaced whole.
		List<string> newList = new List<string>();

		foreach(string t in tagsList.Split(','))
		{
			newList.Add(t);
		}

		if(myScript.tagScripts.ContainsKey(name))
			myScript.tagScripts[name] = new IfTagDo(newList, tagScript, affectSelf, onTrigger);
		else
			myScript.tagScripts.Add(name, new IfTagDo(newList, tagScript, affectSelf, onTrigger));
	}

//DELETE ACTION
	public void deleteAction(string name)
	{
		if(myScript.tagScripts.ContainsKey(name))
			myScript.tagScripts.Remove(name);
		else
			debugLog("No action found by: "+name);
	}

//ADD TAG
	public void addActionTag(string name, string tag)
	{
		// The same message is logged when the tag is already in the list, and the list is left
		// unchanged, so this method never adds a duplicate.
		if(myScript.tagScripts.ContainsKey(name) && !myScript.tagScripts[name].tags.Contains(tag))
			myScript.tagScripts[name].tags.Add(tag);
		else
			debugLog("No action found by: "+name);
	}

//REMOVE TAG
	public void removeActionTag(string name, string tag)
	{
		// This also logs when the action exists but does not hold the tag.
		if(myScript.tagScripts.ContainsKey(name) && myScript.tagScripts[name].tags.Contains(tag))
			myScript.tagScripts[name].tags.Remove(tag);
		else
			debugLog("No action found by: "+name);
	}

//SET ONTRIGGER
	public void setActionOnTrigger(string name, bool _tf)
	{
		if(myScript.tagScripts.ContainsKey(name))
			myScript.tagScripts[name].onTrigger = _tf;
		else
			debugLog("No action found by: "+name);
	}

//SET AFFECT SELF
	public void setActionAffectSelf(string name, bool _tf)
	{
		if(myScript.tagScripts.ContainsKey(name))
			myScript.tagScripts[name].affectSelf = _tf;
		else
			debugLog("No action found by: "+name);
	}

//GET ONTRIGGER
	public bool actionOnTrigger(string name)
	{
		// Unlike the other getters, an unknown name returns false without logging.
		if(myScript.tagScripts.ContainsKey(name))
            return myScript.tagScripts[name].onTrigger;
        else
            return false;
	}

//GET AFFECT SELF
	public bool actionAffectSelf(string name)
	{
		if(myScript.tagScripts.ContainsKey(name))
            return myScript.tagScripts[name].affectSelf;
        else
        {
            debugLog("No action found by: "+name);
            return false;
        }
	}

//SET ACTION SCRIPT
	public void setActionScript(string name, string script)
	{
		if(myScript.tagScripts.ContainsKey(name))
			myScript.tagScripts[name].tagScript = script;
		else
			debugLog("No action found by: "+name);
	}

//GET ACTION SCRIPT
	public string actionScript(string name)
	{
		// An unknown name logs a message and returns "".
		if(myScript.tagScripts.ContainsKey(name))
			return myScript.tagScripts[name].tagScript;
		else
			debugLog("No action found by: "+name);

		return "";
	}

	//LIST  ACTION KEYS
	public string listActions()
	{
		string keys = "";

		// Each action gives one line, for example "name: jump; tags: player,enemy; isTrigger:
		// False", where the bool comes from ToString.
		foreach (KeyValuePair<string, IfTagDo> entry in myScript.tagScripts)
		{
			keys += "name: "+entry.Key+"; tags: ";
			string sep = "";

			//add tags
			foreach(string t in entry.Value.tags)
			{
				keys+= sep+t;
				sep = ",";
			}

			keys+= "; isTrigger: "+entry.Value.onTrigger.ToString();
			keys += System.Environment.NewLine;
		}

		return keys;
	}

//LIST COLLISIONS
	public string listCollisions()
	{
		string names = "";
		string sep = "";

		foreach (GameObject entry in myScript.collideObjects)
		{
			// Names are joined by commas: "a" then "b" gives "a,b". listTriggers builds its string
			// the same way.
			names += sep+entry.name;
			sep = ",";
		}

		return names;
	}

//LIST TRIGGERS
	public string listTriggers()
	{
		string names = "";
		string sep = "";

		foreach (GameObject entry in myScript.triggerObjects)
		{
			names += sep+entry.name;
			sep = ",";
		}

		return names;
	}



//CLEAR COLLISIONS
	public void clearColliders()
	{
		// Empties only myScript's collideObjects list; the trigger list is cleared separately by
		// clearTriggers.
		myScript.collideObjects.Clear();
	}

//CLEAR TRIGGERS
	public void clearTriggers()
	{
		myScript.triggerObjects.Clear();
	}

//HAVE COMPONENT
	//0 = Audio
	//1 = Animator
	//2 = Mesh
	//3 = Sprite
	//4 = Collider
	//5 = Rigidbody
	//6 = ParticleSystem
	//7 = TrailRenderer
	//8 = Camera
	//9 = Light
	//10 = LineRenderer

	public bool haveComponent(int component)
	{
		// Uses the codes listed above. A null myScript, or a code outside 0 to 10, returns false.
		if(component == 0)
		{
			if(myScript != null && myScript.m_AudioSource != null)
				return true;
		}
		else if(component == 1)
		{
			if(myScript != null && myScript.m_Animator != null)
				return true;
		}
		else if(component == 2)
		{
			if(myScript != null && myScript.m_Mesh != null)
				return true;
		}
		else if(component == 3)
		{
			if(myScript != null && myScript.m_Sprite != null)
				return true;
		}
		else if(component == 4)
		{
			if(myScript != null && myScript.m_Collider != null)
				return true;
		}
		else if(component == 5)
		{
			if(myScript != null && myScript.m_Rigidbody != null)
				return true;
		}
		else if(component == 6)
		{
			if(myScript != null && myScript.m_Particles != null)
				return true;
		}
		else if(component == 7)
		{
			if(myScript != null && myScript.m_Trail != null)
				return true;
		}
		else if(component == 8)
		{
			if(myScript != null && myScript.m_Camera != null)
				return true;
		}
		else if(component == 9)
		{
			if(myScript != null && myScript.m_Light != null)
				return true;
		}
		else if(component == 10)
		{
			if(myScript != null && myScript.m_Line != null)
				return true;
		}
		return false;
	}

//HAVE COMPONENT
	public bool haveComponent(string component)
	{
		int iComponent = -1;

		// The name is lowercased and then tested by substring in a fixed order, and the first
		// match wins. "lightmodel" contains "model", so it maps to 2 before the light test is
		// reached, while "SpotLight" maps to 9. "img", "rb" and "particles" must match whole, so
		// "particle" maps to -1 and the result is false.
		string comp = component.ToLower();

		if(comp.Contains("audio") || comp.Contains("sound"))
			iComponent = 0;
		else if(comp.Contains("anim"))
			iComponent = 1;
		else if(comp.Contains("mesh") || comp.Contains("model"))
			iComponent = 2;
		else if(comp == "img" || comp.Contains("image") || comp.Contains("sprite"))
			iComponent = 3;
		else if(comp.Contains("collide") || comp.Contains("collision") || comp.Contains("solid"))
			iComponent = 4;
		else if(comp == "rb" || comp.Contains("rigidbody") || comp.Contains("physics"))
			iComponent = 5;
		else if(comp == "particles" || comp.Contains("emitter"))
			iComponent = 6;
		else if(comp.Contains("trail"))
			iComponent = 7;
		else if(comp.Contains("cam"))
			iComponent = 8;
		else if(comp.Contains("light"))
			iComponent = 9;
		else if(comp.Contains("line"))
			iComponent = 10;

		return haveComponent(iComponent);
	}

	//SEND GLOBAL MESSAGE
    public void sendGlobalMessage(string data, bool messageSelf = false)
	{
		//loop all game objects
		RunLUA[] allScripts = GameObject.FindObjectsOfType<RunLUA>();

		// FindObjectsOfType returns only active RunLUA objects. The caller is skipped by instance
		// ID unless messageSelf is true, and when myScript is null no object receives the message.
		foreach(RunLUA lo in allScripts)
		{
			if(myScript != null && (lo.GetInstanceID() != myScript.GetInstanceID() || messageSelf))
				lo.globalMessage(data);
		}
	}

//ADD GLOBAL SCRIPT
	public void addGlobalScript(string name, string script, bool overwrite = false)
	{
		// Storage and the meaning of overwrite are handled by LevelHandler.addScript.
		LevelHandler.addScript(name, script, overwrite);
	}

	//RUN GLOBAL SCRIPT
	public void runGlobalScript(string name)
	{
		// The script is looked up in LevelHandler and run through myScript's ExecuteScript. An
		// empty result runs nothing.
		string script = LevelHandler.getScript(name);
		if(myScript != null && script != "")
			myScript.ExecuteScript(script, false, false);
	}

//DELETE GLOBAL SCRIPT
	public void deleteGlobalScript(string name)
	{
		LevelHandler.deleteScript(name);
	}

//JOIN GROUP
	public void addToGlobalGroup(string name)
	{
		// The group stores myScript itself, so the same script can later be removed with
		// removeFromGlobalGroup.
		if(myScript != null)
			LevelHandler.addToGroup(name, myScript);
	}

//LEAVE GROUP
	public void removeFromGlobalGroup(string name)
	{
		if(myScript != null)
			LevelHandler.removeFromGroup(name, myScript);
	}

//CHECK GROUPS
	public string getGlobalGroups()
	{
		if(myScript != null)
			return LevelHandler.checkGroups(myScript);

        return "";
	}

//RUN LUA ON ALL GROUP ITEMS
	public void runLuaOnGlobalGroup(string name, string command)
	{
		// Needs no myScript: the group name and the command go straight to LevelHandler.
		LevelHandler.sendGroupCommand(name, command);
	}


//DESTROY GROUP
	public void destroyGlobalGroup(string name)
	{
		LevelHandler.destroyGroup(name);
	}


//MOVE GROUP
	public void moveGlobalGroup(string groupName, string moveAmount)
	{
		// The amount is passed on as a string and is not parsed here; the move, rotate and scale
		// methods below work the same way.
		LevelHandler.moveGroup(groupName, moveAmount);
	}

//ROTATE GROUP
	public void rotateGlobalGroup(string groupName, string rotateAmount)
	{
		LevelHandler.rotateGroup(groupName, rotateAmount);
	}

//SCALE GROUP
	public void scaleGlobalGroup(string groupName, string scaleAmount)
	{
		LevelHandler.scaleGroup(groupName, scaleAmount);
	}

	public string substr(string input, int start, int number=-1)
	{
		string output = "";
		// -1 means read to the end: substr("hello", 1) sets number to 4 and returns "ello". If
		// start plus number is past the end, the result is "", as with substr("hello", 3, 5),
		// where 8 is greater than 5.
		if(number == -1)
			number = input.Length-start;

		if(input.Length >= start+number)
			output = input.Substring(start, number);

		return output;
	}

//DEVIDE STRING INTO EVEN NUMBERS
	// negative takes from the end
	public string divideString(string input, int divideBy)
	{
		int size = input.Length;

		string output = "";

		// The piece length is the input length divided by the absolute divisor, rounded up. For
		// "abcdefg", 2 gives ceil(3.5) = 4 and returns "abcd", while -2 takes the last four
		// characters, "defg".
		int tSize = Mathf.CeilToInt((float)size/Mathf.Abs(divideBy));

		if(divideBy > 0)
			output = input.Substring(0, tSize);
		else
			output = input.Substring(size-tSize, tSize);

		return output;
	}

//MULTIPLY STRING BY
	public string multiplyString(string input, int multBy)
	{
		string output = "";

		// A multBy of zero or less skips the loop and returns "".
		for(int j = 0; j < multBy; j++)
		{
			output += input;
		}

		return output;
	}


//TO VECTOR2
	public string toVector2(float x, float y)
	{
		// Gives the comma-separated "x,y" form. toColor below gives the "r,g,b,a" string that
		// setLightColor parses.
		return x+","+y;
	}

//TO VECTOR3
	public string toVector3(float x, float y, float z)
	{
		return x+","+y+","+z;
	}

//TO COLOR
	public string toColor(float r, float g, float b, float a=1.0f)
	{
		return r+","+g+","+b+","+a;
	}


//JOIN STRING
	public string joinString(string a, string b)
	{
		return a+b;
	}

	/// <summary>
	/// Concatenates up to nine strings, and any that are left out default to "".
	/// </summary>
	public string joinString(string a, string b, string c="", string d="", string e="", string f="", string g="", string h="", string i="")
	{
		return a+b+c+d+e+f+g+h+i;
	}
	
	//LEVEL CHANGE CONTROL

	//GO TO EDITOR FROM GAME
	public void GoToEditor()
	{
		// Does nothing unless myScript and its theGame are both set.
		if(myScript != null && myScript.theGame != null)
			myScript.theGame.GoEditor();
	}

	public void SetLoadTime(float time)
	{
		// The value is stored only in LevelHandler.LoadTime and is read back by GetLoadTime.
		LevelHandler.LoadTime = time;
	}

	public float GetLoadTime()
	{
		return LevelHandler.LoadTime;
	}

	public bool LevelLoaded()
	{
		return LevelHandler.sceneLoaded;
	}

	//GO TO LEVEL
	public void GoLevel(string level)
	{
		// An empty level leaves the previous NextLevel and EditorSaveLevel in place. Both are set
		// before the scene check, so they change even when no scene is loaded.
		if(level != "")
		{
			LevelHandler.NextLevel = level;
			LevelHandler.EditorSaveLevel = level;
		}

		if(myScript != null && myScript.theGame != null)
		{
			// WasVR chooses between "VRScene" and "RunScene". forceVR sets this flag.
			if(LevelHandler.WasVR)
				SceneManager.LoadScene("VRScene");
			else
				SceneManager.LoadScene("RunScene");
		}
	}


	//ASSET BUNDLE LEVELS

	//the bundle of the last scene loaded stays while that scene loads, and is unloaded before the next load
	static AssetBundle sceneBundle = null;

	//TO LEVEL IN BUNDLE
	public void GoAssetLevel(string assetbundle, string level)
	{
		
        if(level != "" && assetbundle != "")
		{
			// The previous bundle is unloaded first, even if the new load below fails.
			// Unload(false) keeps objects already loaded from that bundle.
			if(sceneBundle != null)
			{
				sceneBundle.Unload(false);
				sceneBundle = null;
			}

			// Bundle files are read from LevelHandler's data directory.
			AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(Path.Combine(LevelHandler.GetDataDir(), assetbundle));

			// Only bundles that hold scenes are used. A bundle that loads but holds no scenes is
			// not stored in sceneBundle.
			if(myLoadedAssetBundle != null && myLoadedAssetBundle.isStreamedSceneAssetBundle)
			{
				string[] scenePaths = myLoadedAssetBundle.GetAllScenePaths();

				bool hasLevel = false;

				foreach(string p in scenePaths)
				{
					// Scenes are matched by file name without extension, so a path ending in
					// "Cave.unity" matches the level "Cave".
					if(Path.GetFileNameWithoutExtension(p) == level)
					{
						hasLevel = true;
						break;
					}
				}

				if(hasLevel)
				{
					// The bundle is kept in sceneBundle because Unity needs it loaded while the
					// scene loads from it.
					SceneManager.LoadScene(level);
					sceneBundle = myLoadedAssetBundle;
				}
				else
					myLoadedAssetBundle.Unload(false);
			}
		}
	}

//MERGE LEVEL
	public void mergeLevel(string level)
	{
		// An object tagged "RealGame" takes priority. The editor is tried only when no object with
		// that tag exists, not when the tagged object lacks a RealGame component.
		GameObject realGameObj = GameObject.FindWithTag("RealGame");

		if(realGameObj != null)
		{
			RealGame rGame = realGameObj.GetComponent<RealGame>();
			if(rGame != null)
			{
				rGame.stackLevel(level);			
			}
		}
		else
		{
			realGameObj = GameObject.FindWithTag("RealEditor");

			if(realGameObj != null)
			{
				RealEditor rEditor = realGameObj.GetComponent<RealEditor>();
				if(rEditor != null)
				{
					rEditor.stackLevel(level);
				}
			}
		}
	}


	//FILE STUFF

	//DOWNLOAD FROM SERVER
	public void downloadZip(string fileName, bool isLevel=false, bool stackLevel=false)
	{
		if(myScript != null)
		{
			// The name only needs to contain ".zip" somewhere. The flags are passed unchanged to
			// myScript.ExtractLevel.
			if(fileName != "" && fileName.Contains(".zip"))
				myScript.ExtractLevel(fileName, isLevel, stackLevel);
			else
				debugLog("Level name cannot be blank and must be in a .zip format!");
		}
	}

	//GETALL SCENES IN ASSETBUNDLE
	public string GetAssetLevels(string assetbundle)
	{
		string levels = "";

		if(assetbundle != "")
		{
			// Scene names come back comma-separated and without extensions. A missing or non-scene
			// bundle gives "".
			AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(Path.Combine(LevelHandler.GetDataDir(), assetbundle));

			if(myLoadedAssetBundle != null && myLoadedAssetBundle.isStreamedSceneAssetBundle)
			{
				string[] scenePaths = myLoadedAssetBundle.GetAllScenePaths();

				string sep = "";

				foreach(string p in scenePaths)
				{
					// Names are joined by commas: "a" then "b" gives "a,b".
					levels += sep + Path.GetFileNameWithoutExtension (p);
					sep = ",";
				}
			}

			// Unloaded again, so a later load of the same file works.
			if(myLoadedAssetBundle != null)
				myLoadedAssetBundle.Unload(false);
		}
		
		return levels;
	}

//PICK RANDOM STRING FROM STRING LIST
	public string pick(string items)
	{
		if(items != "")
		{
			// The list is split on commas, and Random.Range with int bounds excludes the max, so
			// "a,b,c" yields index 0, 1 or 2 with no trimming of spaces.
			string[] array = items.Split(',');

			if(array.Length > 0)
			{
				int rand = UnityEngine.Random.Range(0, array.Length);
				return array[rand];
			}
		}
		else
			debugLog("Items must be a non-zero series of strings eg: X,Y,Z");

		
		return "";
	}

//RANDOM
	public float random(float min, float max, bool toInt=false)
	{
		// The float Range includes both ends. With toInt the result is floored but still returned
		// as a float, so random(1, 4, true) gives 1, 2 or 3, and gives 4 only when the draw is
		// exactly 4.
		float result = UnityEngine.Random.Range(min, max);
		
		if(toInt)
			return Mathf.FloorToInt(result);

		return result;
	}

//NOISE
	public float noise(float x)
	{
		// All noise and fbm methods forward to the Perlin class with the same arguments.
		return Perlin.Noise(x);
	}

//NOISE 2D
	public float noise2D(float x, float y)
	{
		return Perlin.Noise(x, y);
	}

//NOISE 3D
	public float noise3D(float x, float y, float z)
	{
		return Perlin.Noise(x, y, z);
	}

//FBM NOISE
	public float fbmNoise(float x, int octave)
	{
		return Perlin.Fbm(x, octave);
	}

//FBM NOISE 2D
	public float fbmNoise2D(float x, float y, int octave)
	{
		return Perlin.Fbm(x, y, octave);
	}

//FBM NOISE 3D
	public float fbmNoise3D(float x, float y, float z, int octave)
	{
		return Perlin.Fbm(x, y, z, octave);
	}



	//MEMORY
//SAVE DATA
	public void setGlobalInt(string name, int value)
	{
		// Each typed global is stored and read by name through LevelHandler's static methods, so
		// any script can read what another has set.
		LevelHandler.storeInt(name, value);
	}

	//LOAD DATA
	public int globalInt(string name)
	{
		return LevelHandler.getInt(name);
	}

	//DELETE DATA
	public void deleteGlobalInt(string name)
	{
		LevelHandler.deleteInt(name);
	}
	
	//SAVE DATA
	public void setGlobalStr(string name, string value)
	{
		LevelHandler.storeString(name, value);
	}

	//LOAD DATA
	public string globalStr(string name)
	{
		return LevelHandler.getStr(name);
	}

	//DELETE DATA
	public void deleteGlobalStr(string name)
	{
		LevelHandler.deleteStr(name);
	}

	//SAVE DATA
	public void setGlobalFloat(string name, float value)
	{
		LevelHandler.storeFloat(name, value);
	}

	//LOAD DATA
	public float globalFloat(string name)
	{
		return LevelHandler.getFloat(name);
	}

	//DELETE DATA
	public void deleteGlobalFloat(string name)
	{
		LevelHandler.deleteFloat(name);
	}

	//SAVE DATA
	public void setGlobalBool(string name, bool value)
	{
		LevelHandler.storeBool(name, value);
	}

	//LOAD DATA
	public bool globalBool(string name)
	{
		return LevelHandler.getBool(name);
	}

	//DELETE DATA
	public void deleteGlobalBool(string name)
	{
		LevelHandler.deleteBool(name);
	}

	//CLEAR ALL DATA
	public void clearGlobals()
	{
		// What is cleared is decided by LevelHandler.clearAll.
		LevelHandler.clearAll();
	}

	public bool isVR()
	{
		return LevelHandler.WasVR;
	}

	public void forceVR(bool hardForce = false)
	{
		// Setting WasVR makes the next GoLevel load "VRScene". Only hardForce, with a non-null
		// myScript, also calls myScript.ForceVR.
		LevelHandler.WasVR = true;

		if(hardForce && myScript != null)
			myScript.ForceVR();
	}
}
