/*
 * Shows or hides a camera-navigation object and a caption panel based on keyed values read through
 * LevelHandler. Start clears the m_UIBool flag; each frame, while the flag is set and the m_UIMode
 * integer equals 1, the nav object is shown and the current m_CamViews entry is written under the
 * m_CamView key, with its caption shown if non-empty. Any other mode hides both, and a cleared
 * flag also resets the view index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PainClinicUI : MonoBehaviour
{
    [SerializeField]
    private string m_UIBool = "PainClinicUI";
    [SerializeField]
    private string m_UIMode = "PainClinicMode";
    [SerializeField]
    private GameObject m_CamNav;
    [SerializeField]
    private string m_CamView = "PainClinicCam";
    [SerializeField]
    private string m_ShowLabels = "PainClinicLabels";

    [SerializeField]
    List<string> m_CamViews = new List<string>();
    [SerializeField]
    List<string> m_CamViewText = new List<string>();
    [SerializeField]
    int m_CurrentCamView;
    [SerializeField]
    GameObject m_CamTextPanel;
    [SerializeField]
    Text m_CamTextObj;

    // Start is called before the first frame update
    void Start()
    {
        LevelHandler.storeBool(m_UIBool, false);
    }

    // Update is called once per frame
    void Update()
    {
        if (gameObject.activeInHierarchy && LevelHandler.getBool(m_UIBool))
        {
            if (LevelHandler.getInt(m_UIMode) == 1)
            {
                if (m_CamNav != null && !m_CamNav.activeInHierarchy)
                {
                    m_CamNav.SetActive(true);
                }
                // Exceptions here are ignored, so a negative index, an empty m_CamViews or a
                // shorter m_CamViewText skips the rest of the update that frame.
                try
                {
                    // An index past the end wraps to 0, so setCamView(5) with three views shows
                    // view 0.
                    if (m_CurrentCamView >= m_CamViews.Count)
                    {
                        m_CurrentCamView = 0;
                    }
                    LevelHandler.storeString(m_CamView, m_CamViews[m_CurrentCamView]);
                    string textUpdate = m_CamViewText[m_CurrentCamView];

                    // An empty caption leaves the panel and its text as they were.
                    if (textUpdate != "")
                    {
                        if (m_CamTextPanel != null)
                        {
                            m_CamTextPanel.SetActive(true);
                        }
                        if (m_CamTextObj != null)
                        {
                            m_CamTextObj.text = m_CamViewText[m_CurrentCamView];
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                if (m_CamNav != null && m_CamNav.activeInHierarchy)
                {
                    m_CamNav.SetActive(false);
                }
                if (m_CamTextPanel != null)
                {
                    m_CamTextPanel.SetActive(false);
                }
            }
        }
        else
        {
            if (m_CamNav != null)
            {
                m_CamNav.SetActive(false);
            }
            if (m_CamTextPanel != null)
            {
                m_CamTextPanel.SetActive(false);
            }
            // The next activation starts from the first view.
            m_CurrentCamView = 0;
            if (m_CamNav != null && m_CamNav.activeInHierarchy)
            {
                m_CamNav.SetActive(false);
            }
        }
    }

    public void setCamView(int view)
    {
        m_CurrentCamView = view;
    }

    public void toggleLabels()
    {
        // Flips the stored boolean under m_ShowLabels.
        LevelHandler.storeBool(m_ShowLabels, !LevelHandler.getBool(m_ShowLabels));
    }
}
