/*
 * Gives an LE_Object a preset script and marks it to run, falling back to the LE_Object on the
 * same GameObject.
 */
using UnityEngine;
using LE_LevelEditor.Core;

public class InjectLUA : MonoBehaviour
{
    [SerializeField] LE_Object myObj = null;
    [SerializeField] [TextArea(10,15)] string injectText = "";


    // Start is called before the first frame update
    void Start()
    {
        if(myObj == null)
        {
            myObj = this.GetComponent<LE_Object>();
        }

        // Only an empty script is filled; an existing one, or null, is left alone.
        if(myObj != null && myObj.ScriptProperty == "")
        {
            myObj.ScriptProperty = injectText;
            myObj.RunScriptProperty = true;
        }
    }
}
