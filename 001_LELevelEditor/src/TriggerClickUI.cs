/*
 * Turns clicks and trigger presses into calls of RunLUA.TriggerClick on the object under the
 * pointer or in front of the controller. The code passed names the input: 0 left mouse, 3 right
 * mouse, 4 middle mouse, 5 and 6 the left and right gamepad triggers, 1 and 2 the left and right
 * VR index triggers. Mouse clicks cast from the cursor through mainCam, gamepad triggers cast
 * straight ahead from the camera, and VR triggers cast a short ray from the tagged hand. Triggers
 * fire once per press through the was flags. SetCamera lets other code replace the camera used for
 * these rays.
 */
using UnityEngine;

public class TriggerClickUI : MonoBehaviour
{
    /// <summary>
    /// Used for mouse and gamepad rays; if it is null when a press happens, Camera.main is taken
    /// instead.
    /// </summary>
    [SerializeField]
    private Camera mainCam;
    /// <summary>
    /// Each flag holds whether its trigger was past 0.5 on the previous check, so a held trigger
    /// counts as one press, on the frame it crosses the threshold.
    /// </summary>
    bool wasRT = false;
    bool wasLT = false;
    bool wasVRT = false;
    bool wasVLT = false;

    // Update is called once per frame
    void Update()
    {
        if (mainCam != null)
        {
            // An assigned camera that has gone inactive is replaced by the object tagged
            // MainCamera, so the rays follow the camera in use.
            if (!mainCam.gameObject.activeInHierarchy)
            {
                mainCam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
            }
        }

        bool rightTrigger;
        bool leftTrigger;
        // GetMouseButtonDown is true only in the frame the button goes down, so holding it
        // produces one call.
        if (Input.GetMouseButtonDown(0))//left click
        {
            if (mainCam == null)
            {
                mainCam = Camera.main;
            }
            Ray ray = mainCam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // The ray has no length limit and reports only the nearest collider.
            if(Physics.Raycast(ray, out hit))
            {
                GameObject hitObj = hit.transform.gameObject;
                RunLUA runLua = hitObj.GetComponent<RunLUA>();
                // Only the hit object and its direct parent are searched, so a script one more
                // level up is not reached.
                if(runLua == null && hitObj != null && hitObj.transform.parent != null)
                {
                    runLua = hitObj.transform.parent.GetComponent<RunLUA>();
                }

                if(runLua != null)
                {
                    // Any exception from the script is swallowed, so a failing script does not
                    // stop the rest of this frame's input handling.
                    try
                    {
                        runLua.TriggerClick(0);
                    }
                    catch
                    {
                    }
                }
            }
        }
        if (Input.GetMouseButtonDown(1)) //right click
        {
            if (mainCam == null)
            {
                mainCam = Camera.main;
            }
            Ray ray = mainCam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                GameObject hitObj = hit.transform.gameObject;
                RunLUA runLua = hitObj.GetComponent<RunLUA>();
                if (runLua == null && hitObj != null && hitObj.transform.parent != null)
                {
                    runLua = hitObj.transform.parent.GetComponent<RunLUA>();
                }

                if (runLua != null)
                {
                    try
                    {
                        runLua.TriggerClick(3);
                    }
                    catch
                    {
                    }
                }
            }
        }
        if (Input.GetMouseButtonDown(2)) //middle click
        {
            if (mainCam == null)
            {
                mainCam = Camera.main;
            }
            Ray ray = mainCam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                GameObject hitObj = hit.transform.gameObject;
                RunLUA runLua = hitObj.GetComponent<RunLUA>();
                if (runLua == null && hitObj != null && hitObj.transform.parent != null)
                {
                    runLua = hitObj.transform.parent.GetComponent<RunLUA>();
                }

                if (runLua != null)
                {
                    try
                    {
                        runLua.TriggerClick(4);
                    }
                    catch
                    {
                    }
                }
            }
        }

        // Reset before each input group so a flag set by the gamepad block cannot fire the VR
        // block.
        rightTrigger = false;
        leftTrigger = false;
        // The gamepad was flags are updated only while this is enabled, so they keep their last
        // values while it is off.
        if (LevelHandler.enableTriggerClick)
        {
            // Example: an axis reading of 0.8 after 0.2 sets rightTrigger for this frame only;
            // later frames at 0.8 leave it false until the reading drops to 0.5 or below.
            if (Input.GetAxis("Right Trigger") > 0.5f)
            {
                if (!wasRT)
                {
                    rightTrigger = true;
                }
                wasRT = true;
            }
            else
            {
                wasRT = false;
            }
            if (Input.GetAxis("Left Trigger") > 0.5f)
            {
                if (!wasLT)
                {
                    leftTrigger = true;
                }
                wasLT = true;
            }
            else
            {
                wasLT = false;
            }
            if (leftTrigger)
            {
                if (mainCam == null)
                {
                    mainCam = Camera.main;
                }
                // The ray starts 3 units in front of the camera, so colliders closer than that are
                // not hit.
                Vector3 ray_origin = mainCam.transform.position + (mainCam.transform.forward * 3.0f);
                Ray ray = new Ray(ray_origin, mainCam.transform.forward);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    GameObject hitObj = hit.transform.gameObject;
                    RunLUA runLua = hitObj.GetComponent<RunLUA>();
                    if (runLua == null && hitObj != null && hitObj.transform.parent != null)
                    {
                        runLua = hitObj.transform.parent.GetComponent<RunLUA>();
                    }

                    if (runLua != null)
                    {
                        try
                        {
                            runLua.TriggerClick(5);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            if (rightTrigger)
            {
                if (mainCam == null)
                {
                    mainCam = Camera.main;
                }
                Vector3 ray_origin = mainCam.transform.position + (mainCam.transform.forward * 3.0f);
                Ray ray = new Ray(ray_origin, mainCam.transform.forward);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    GameObject hitObj = hit.transform.gameObject;
                    RunLUA runLua = hitObj.GetComponent<RunLUA>();
                    if (runLua == null && hitObj != null && hitObj.transform.parent != null)
                    {
                        runLua = hitObj.transform.parent.GetComponent<RunLUA>();
                    }

                    if (runLua != null)
                    {
                        try
                        {
                            runLua.TriggerClick(6);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        rightTrigger = false;
        leftTrigger = false;
        // VR trigger state is tracked every frame even when LevelHandler.WasVR is false, so the
        // was flags are current when VR becomes active.
        if (OVRInput.Get(OVRInput.Axis1D.SecondaryIndexTrigger) > 0.5f)
        {
            if (!wasVRT)
            {
                rightTrigger = true;
            }
            wasVRT = true;
        }
        else
        {
            wasVRT = false;
        }
        if(OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger) > 0.5f)
        {
            if (!wasVLT)
            {
                leftTrigger = true;
            }
            wasVLT = true;
        }
        else
        {
            wasVLT = false;
        }

        if (LevelHandler.WasVR & rightTrigger)
        {
            // The hand is looked up by tag on each press; if no such object exists, the press is
            // ignored.
            GameObject rightHand = GameObject.FindWithTag("VR_Hand_Right");
            RaycastHit hit;
            if (rightHand != null)
            {
                // Reach is limited to 1 unit from the hand, along its forward direction.
                if (Physics.Raycast(rightHand.transform.position, rightHand.transform.forward, out hit, 1.0f))
                {
                    GameObject hitObj = hit.transform.gameObject;
                    // A hit on the hand's own collider is skipped rather than treated as a target.
                    if(hitObj.GetInstanceID() != rightHand.GetInstanceID())
                    {
                        RunLUA runLua = hitObj.GetComponent<RunLUA>();
                        if (runLua == null && hitObj != null && hitObj.transform.parent != null)
                        {
                            runLua = hitObj.transform.parent.GetComponent<RunLUA>();
                        }

                        if (runLua != null)
                        {
                            try
                            {
                                runLua.TriggerClick(2);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }
        if (LevelHandler.WasVR & leftTrigger)
        {
            GameObject leftHand = GameObject.FindWithTag("VR_Hand_Left");
            RaycastHit hit;
            if (leftHand != null)
            {
                if (Physics.Raycast(leftHand.transform.position, leftHand.transform.forward, out hit, 1.0f))
                {
                    GameObject hitObj = hit.transform.gameObject;
                    if (hitObj.GetInstanceID() != leftHand.GetInstanceID())
                    {
                        RunLUA runLua = hitObj.GetComponent<RunLUA>();
                        if (runLua == null && hitObj != null && hitObj.transform.parent != null)
                        {
                            runLua = hitObj.transform.parent.GetComponent<RunLUA>();
                        }

                        if (runLua != null)
                        {
                            try
                            {
                                runLua.TriggerClick(1);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces the camera for later mouse and gamepad rays; the next Update still swaps it for the
    /// MainCamera object if it is inactive.
    /// </summary>
    public void SetCamera(Camera cam)
    {
        mainCam = cam;
    }
}
