/*
 * At start, activates the display at index displayNo if that many displays exist; otherwise logs
 * and deactivates this object.
 */
using UnityEngine;

public class MultiDisplayCam : MonoBehaviour
{
    [SerializeField]
    private int displayNo;

    // Start is called before the first frame update
    void Start()
    {
        // Index 1 needs at least two displays.
        if (Display.displays.Length > displayNo)
        {
            Display.displays[displayNo].Activate();
        }
        else
        {
            Debug.Log("[" + gameObject.name + "] Not enough displays! Tried to use display on: " + displayNo + ". Disabling object");
            gameObject.SetActive(false);
        }
    }
}
