/*
 * Unlocks and shows a hidden cursor on Escape, and also restores it whenever this component is
 * disabled or destroyed.
 */
using UnityEngine;

public class CaptureMouse : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown("escape") && Cursor.visible == false){
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    private void OnDisable()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    private void OnDestroy()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }
}
