/*
 * Hides a debug log panel at start; when showDebugLog is called, it turns the attached Toggle off
 * and shows the panel and its close button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleDebugLog : MonoBehaviour
{
    [SerializeField]
    private GameObject debugLog;
    [SerializeField]
    private GameObject closeBtn;
    Toggle myToggle;

    // Start is called before the first frame update
    void Start()
    {
        if(debugLog != null)
        {
            if (debugLog.activeInHierarchy)
            {
                debugLog.SetActive(false);
            }
        }
        // Can be null if this object has no Toggle; showDebugLog then skips the toggle step.
        myToggle = GetComponent<Toggle>();
    }

    public void showDebugLog()
    {
        if (debugLog != null)
        {
            if(myToggle != null)
            {
                // Setting isOn from code also invokes the Toggle's onValueChanged listeners.
                myToggle.isOn = false;
            }

            if (!debugLog.activeInHierarchy)
            {
                debugLog.SetActive(true);
            }
            if(closeBtn != null)
            {
                if (!closeBtn.activeInHierarchy)
                {
                    closeBtn.SetActive(true);
                }
            }
        }
    }
}
