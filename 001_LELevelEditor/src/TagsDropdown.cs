/*
 * Fills a Dropdown from LevelHandler.validTags and keeps it in sync, in both directions, with an
 * InputField that names a tag; index 0 stands for an empty or "Untagged" tag. Update compares each
 * control with its last seen value and pushes a change made in one into the other.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TagsDropdown : MonoBehaviour
{
    [SerializeField]
    private Dropdown m_Dropdown;
    [SerializeField]
    private InputField m_Input;

    int lastValue = 0;
    string lastInputText = "null";

    // Start is called before the first frame update
    void Start()
    {
        if (m_Dropdown != null)
        {
            List<string> options = new List<string>();
            foreach(string localTag in LevelHandler.validTags)
            {
                options.Add(localTag);
            }
            // Options are appended, so dropdown indices match validTags indices only if the
            // dropdown starts empty.
            m_Dropdown.AddOptions(options);
        }
        if (m_Input != null)
        {
            lastInputText = m_Input.text;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_Dropdown != null && m_Input != null && m_Dropdown.options.Count > 0)
        {
            // A dropdown change is handled first and resets lastInputText, so the input check
            // below sees no change in that frame.
            if(m_Dropdown.value != lastValue)
            {
                m_Input.text = LevelHandler.validTags[m_Dropdown.value];
                if (m_Input.text == "Untagged")
                {
                    m_Input.text = "";
                }
                lastValue = m_Dropdown.value;
                lastInputText = m_Input.text;
            }

            if (lastInputText != m_Input.text)
            {
                if (m_Input.text == "" || m_Input.text == "Untagged")
                {
                    m_Input.text = "";
                    m_Dropdown.value = 0;
                    lastValue = 0;
                    lastInputText = "";
                    return;
                }
                // The search starts at 1 because index 0 is handled above. Text that matches no
                // tag leaves lastInputText unchanged, so the search repeats every frame until the
                // text matches or is cleared.
                for (int i = 1; i < LevelHandler.validTags.Length; i++)
                {
                    if (LevelHandler.validTags[i] == m_Input.text)
                    {
                        m_Dropdown.value = i;
                        lastValue = i;
                        lastInputText = m_Input.text;
                        break;
                    }
                }
            }
        }
    }
}
