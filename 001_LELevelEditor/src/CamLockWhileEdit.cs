/*
 * Sets LevelHandler.ScriptEditorOpen while the input field has focus, then clears it once when
 * focus is lost. wasFocus means it only clears a flag it set itself, so it does not overwrite
 * other fields every frame.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CamLockWhileEdit : MonoBehaviour
{
    [SerializeField] private InputField m_Field;
    private bool wasFocus = false;

    void Start()
    {
        if (m_Field == null)
        {
            m_Field = GetComponent<InputField>();
        }
    }

    void Update()
    {
        if (m_Field != null)
        {
            if (m_Field.isFocused)
            {
                LevelHandler.ScriptEditorOpen = true;
                wasFocus = true;
            }
            else
            {
                if (wasFocus)
                {
                    LevelHandler.ScriptEditorOpen = false;
                    wasFocus = false;
                }
            }
        }
    }

}
