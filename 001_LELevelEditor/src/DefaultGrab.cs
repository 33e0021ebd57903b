/*
 * Per-hand VR grab for RunLUA objects, active only while LevelHandler.defaultVRGrab is set.
 * Trigger or collision contact records the last touched RunLUA. Squeezing the hand trigger past
 * 0.1 while touching sets that object's m_VRHand to 1 for the left hand or 2 for the right. Easing
 * below 0.1 sets it back to 0. gripDown follows the trigger state, and grabbedobj marks an active
 * hold.
 */
using UnityEngine;

public class DefaultGrab : MonoBehaviour
{
    [SerializeField] private bool leftHand = true;
    private bool gripDown;
    private bool grabbedobj;
    private RunLUA lastTouched;
    // Update is called once per frame
    void Update()
    {
        if (LevelHandler.defaultVRGrab)
        {
            float inVal = 0;
            if (leftHand == true)
            {
                // The left hand reads the primary hand trigger and the right hand reads the
                // secondary one, taken as absolute values from the active controller.
                inVal = Mathf.Abs(OVRInput.Get(OVRInput.Axis1D.PrimaryHandTrigger, OVRInput.Controller.Active));
            }
            else
            {
                inVal = Mathf.Abs(OVRInput.Get(OVRInput.Axis1D.SecondaryHandTrigger, OVRInput.Controller.Active));
            }

            // gripDown is still false here only on the frame the trigger first crosses 0.1. A grip
            // already held before touching therefore never grabs, and contacts during a grip are
            // not recorded either.
            if (lastTouched != null && gripDown == false && grabbedobj == false && inVal > 0.1f)
            {
                if (leftHand == true)
                {
                    lastTouched.m_VRHand = 1;
                }
                else
                {
                    lastTouched.m_VRHand = 2;
                }
                grabbedobj = true;
            }

            if (gripDown == false)
            {
                if (inVal > 0.1f)
                {
                    gripDown = true;
                }
            }

            if (gripDown == true)
            {
                if (inVal < 0.1f)
                {
                    // Release clears the hand and the touched object, so a new touch is needed to
                    // grab again. A held object destroyed meanwhile still frees the hand.
                    if (grabbedobj == true)
                    {
                        if (lastTouched != null)
                        {
                            lastTouched.m_VRHand = 0;
                        }
                        grabbedobj = false;
                        lastTouched = null;
                    }
                    gripDown = false;
                }
            }
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (LevelHandler.defaultVRGrab && gripDown == false && grabbedobj == false)
        {
            FindRunLUA(other.gameObject);
        }
    }
    /// <summary>
    /// Leaving contact clears the touch only while nothing is held, so a held object stays
    /// referenced until release. Any exit clears it, even one from another collider.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (LevelHandler.defaultVRGrab && grabbedobj == false)
        {
            lastTouched = null;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (LevelHandler.defaultVRGrab && gripDown == false && grabbedobj == false)
        {
            FindRunLUA(collision.gameObject);
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (LevelHandler.defaultVRGrab && grabbedobj == false)
        {
            lastTouched = null;
        }
    }

    /// <summary>
    /// The lookup order is: the object's own RunLUA, then a PointToRunLua's myRunLua, then a RunLUA
    /// on the direct parent. When none is found, lastTouched keeps its previous value.
    /// </summary>
    private void FindRunLUA(GameObject obj)
    {
        RunLUA rL = obj.GetComponent<RunLUA>();
        if (rL == null)
        {
            PointToRunLua p2L = obj.GetComponent<PointToRunLua>();
            if (p2L != null)
            {
                lastTouched = p2L.myRunLua;
            }
            else if (obj.transform.parent != null)
            {
                rL = obj.transform.parent.gameObject.GetComponent<RunLUA>();
                if (rL != null)
                {
                    lastTouched = rL;
                }
            }
        }
        else
        {
            lastTouched = rL;
        }
    }
}
