/*
 * Switches between two sets of scene lights from a Toggle: when it is on, editor lights are
 * deactivated and preview lights activated, and when it is off the reverse. Update reapplies this
 * every frame from the toggle's state, so a light switched by other code is switched back on the
 * next frame. buttonClicked applies the same rule at once for a click handler. Start forces the
 * toggle off, so the editor lights are the ones shown at launch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TogglePreviewLighting : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> m_EditorLights = new List<GameObject>();
    [SerializeField]
    private List<GameObject> m_PreviewLights = new List<GameObject>();
    [SerializeField]
    private Toggle m_LightShow;

    void Start()
    {
        // Falls back to a Toggle on this same object when none is assigned; with neither, Update
        // and buttonClicked do nothing.
        if(m_LightShow == null)
        {
            m_LightShow = GetComponent<Toggle>();
        }

        if(m_LightShow != null)
        {
            m_LightShow.isOn = false;
        }
    }

    void Update()
    {
        if(m_LightShow != null)
        {
            if (m_LightShow.isOn)
            {
                foreach (GameObject editorLight in m_EditorLights)
                {
                    // SetActive is called only when the object's hierarchy state differs from the
                    // wanted one. An object whose parent is inactive reads as inactive, so it gets
                    // SetActive(true) every frame.
                    if (editorLight.activeInHierarchy)
                    {
                        editorLight.SetActive(false);
                    }
                }
                foreach (GameObject previewLight in m_PreviewLights)
                {
                    if (!previewLight.activeInHierarchy)
                    {
                        previewLight.SetActive(true);
                    }
                }
            }
            else
            {
                foreach (GameObject editorLight in m_EditorLights)
                {
                    if (!editorLight.activeInHierarchy)
                    {
                        editorLight.SetActive(true);
                    }
                }
                foreach (GameObject previewLight in m_PreviewLights)
                {
                    if (previewLight.activeInHierarchy)
                    {
                        previewLight.SetActive(false);
                    }
                }
            }
        }
    }

    public void buttonClicked()
    {
        if (m_LightShow != null)
        {
            // Uses the same branch logic as Update, so the lights change in the click's frame
            // instead of waiting for the next Update.
            if (m_LightShow.isOn)
            {
                foreach (GameObject editorLight in m_EditorLights)
                {
                    if (editorLight.activeInHierarchy)
                    {
                        editorLight.SetActive(false);
                    }
                }
                foreach (GameObject previewLight in m_PreviewLights)
                {
                    if (!previewLight.activeInHierarchy)
                    {
                        previewLight.SetActive(true);
                    }
                }
            }
            else
            {
                foreach (GameObject editorLight in m_EditorLights)
                {
                    if (!editorLight.activeInHierarchy)
                    {
                        editorLight.SetActive(true);
                    }
                }
                foreach (GameObject previewLight in m_PreviewLights)
                {
                    if (previewLight.activeInHierarchy)
                    {
                        previewLight.SetActive(false);
                    }
                }
            }
        }
    }

}
