/*
 * Debug panel for the RunLUA script that RealGame reports. It shows the script object's name,
 * editor name, ID, tag and transform, plus three indexed lists of stored, colliding and trigger
 * objects. OnEnable picks the script, Update rebuilds all texts every frame, and OnDisable clears
 * them. OpenEditor and ScriptClosed work as a pair: the script is resumed only if this panel
 * opened its editor.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using LE_LevelEditor.Example;

public class DebugMemView : MonoBehaviour
{
    [SerializeField] private RealGame rG;
    private RunLUA myScript;
    private ObjUID objID;
    [SerializeField]Text dataText;
    [SerializeField]Text storedObjs;
    [SerializeField]Text storedColliders;
    [SerializeField]Text storedTriggers;

    private bool iOpenedScriptEditor = false;
    private void OnEnable()
    {
        if (rG != null)
        {
            iOpenedScriptEditor = false;
            // The script is fetched once per enable, so the panel keeps showing the same script
            // until it is disabled and enabled again.
            myScript = rG.getDebugLua();
            objID = myScript.GetComponent<ObjUID>();
        }
    }

    private void OnDisable()
    {
        if (dataText != null)
        {
            dataText.text = "";
        }
        storedObjs.text = "";
        storedColliders.text = "";
        storedTriggers.text = "";
        myScript = null;
        objID = null;
    }

    void Update()
    {
        if (myScript == null)
        {
            // With no script, the panel deactivates itself, which runs OnDisable and clears the
            // texts.
            iOpenedScriptEditor = false;
            gameObject.SetActive(false);
            return;
        }

        if (dataText != null)
        {
            dataText.text = myScript.gameObject.name;
            if (myScript.editorName != "")
            {
                dataText.text += " (" + myScript.editorName + ")";
            }
            // A second line appears only when a tag or an ObjUID exists. For example, ID 7 with
            // tag Enemy gives "ID: 7 Tag: Enemy".
            if (myScript.gameObject.tag != "Untagged" || objID != null)
            {
                dataText.text += Environment.NewLine;
                if (objID != null)
                {
                    dataText.text += "ID: " + objID.myUID + " ";
                }
                if (myScript.gameObject.tag != "Untagged")
                {
                    dataText.text += "Tag: " + myScript.gameObject.tag;
                }
            }
            dataText.text += Environment.NewLine + "Position: " + myScript.transform.position.ToString() + Environment.NewLine + "Rotation: " + myScript.transform.localEulerAngles.ToString() + Environment.NewLine + "Scale: " + myScript.transform.localScale.ToString();
        }
        int i = 0;

        // Each list is rebuilt from empty every frame. A separator comes before every entry except
        // the first, giving text such as "0:Cube, 1:Door".
        storedObjs.text = "";
        storedColliders.text = "";
        storedTriggers.text = "";

        i = 0;
        foreach (var g in myScript.storedObjs)
        {
            if (storedObjs.text != "")
            {
                storedObjs.text += ", ";
            }
            storedObjs.text += i + ":" + g.name;
            i++;
        }

        i = 0;
        foreach (var g in myScript.collideObjects)
        {
            if (storedColliders.text != "")
            {
                storedColliders.text += ", ";
            }
            storedColliders.text += i + ":" + g.name;
            i++;
        }

        i = 0;
        foreach (var g in myScript.triggerObjects)
        {
            if (storedTriggers.text != "")
            {
                storedTriggers.text += ", ";
            }
            storedTriggers.text += i + ":" + g.name;
            i++;
        }
    }

    public void OpenEditor()
    {
        if (myScript != null)
        {
            // The flag records that this panel opened the editor, which ScriptClosed checks.
            iOpenedScriptEditor = true;
            myScript.OpenScript();
        }
    }

    public void ScriptClosed()
    {
        // Closing an editor that was opened elsewhere leaves RunScript untouched.
        if (myScript != null && iOpenedScriptEditor == true)
        {
            //Resume lua script running (after closing editor)
            myScript.RunScript = true;
            iOpenedScriptEditor = false;
        }
    }
}
