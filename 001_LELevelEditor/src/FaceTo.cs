/*
 * Turns the object toward a target every frame, by default the main camera, then adjusts the
 * result with optional yaw and pitch flips, a copied pitch and a fixed Euler offset. Update and
 * LateUpdate run the same steps, and m_LateUpdate picks which one acts, so the turn can come after
 * other scripts have moved the target that frame. The public setters only change fields, so each
 * change shows on the next frame.
 */
using UnityEngine;

public class FaceTo : MonoBehaviour
{
    [SerializeField] private GameObject m_target;
    [SerializeField] private bool m_LateUpdate = false;
    [SerializeField] private bool m_FlipYaw = false;
    [SerializeField] private bool m_FlipPitch = false;
    [SerializeField] private bool m_IgnoreParentRot = false;
    /// <summary>
    /// On by default, so the pitch from LookAt is replaced by the target's local pitch unless this
    /// is cleared.
    /// </summary>
    [SerializeField] private bool m_ClonePitch = true;
    [SerializeField] private Vector3 m_RotationOffset = new Vector3(0,0,0);


    void Start()
    {
        // A target set in the Inspector, or through setTarget before Start, is kept; only a
        // missing one falls back to the main camera.
        if(m_target == null)
        {
            //Automatically target our camera
            m_target = Camera.main.gameObject;
        }
    }

    
    void Update()
    {
        if(m_target != null && m_LateUpdate == false)
        {
            if(m_IgnoreParentRot)
            {
                this.transform.localEulerAngles = -1 * this.transform.parent.eulerAngles;
            }

            // LookAt sets the whole rotation, so the flips and the offset must come after it or it
            // would overwrite them.
            this.transform.LookAt(m_target.transform);

            if(m_FlipYaw)
            {
                this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x, this.transform.localEulerAngles.y + 180, this.transform.localEulerAngles.z);
            }

            if(m_FlipPitch)
            {
                this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x + 180, this.transform.localEulerAngles.y, this.transform.localEulerAngles.z);
            }

            // Runs after the pitch flip and replaces the x angle, so with both flags on the flip
            // has no effect on the result.
            if(m_ClonePitch)
            {
                this.transform.localEulerAngles = new Vector3(m_target.transform.localEulerAngles.x, this.transform.localEulerAngles.y, this.transform.localEulerAngles.z);
            }

            // The offset is added last, on top of the flips: a LookAt yaw of 30, a yaw flip and an
            // offset of (0,10,0) end at 220.
            this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x + m_RotationOffset.x, this.transform.localEulerAngles.y + m_RotationOffset.y, this.transform.localEulerAngles.z + m_RotationOffset.z);
        }
    }


    private void LateUpdate()
    {
        // Same steps as Update; only one of the two acts in a frame, chosen by m_LateUpdate.
        if(m_target != null && m_LateUpdate == true)
        {
            if(m_IgnoreParentRot)
            {
                this.transform.localEulerAngles = -1 * this.transform.parent.eulerAngles;
            }

            this.transform.LookAt(m_target.transform);

            if(m_FlipYaw)
            {
                this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x, this.transform.localEulerAngles.y + 180, this.transform.localEulerAngles.z);
            }

            if(m_FlipPitch)
            {
                this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x + 180, this.transform.localEulerAngles.y, this.transform.localEulerAngles.z);
            }

            if(m_ClonePitch)
            {
                this.transform.localEulerAngles = new Vector3(m_target.transform.localEulerAngles.x, this.transform.localEulerAngles.y, this.transform.localEulerAngles.z);
            }

            this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x + m_RotationOffset.x, this.transform.localEulerAngles.y + m_RotationOffset.y, this.transform.localEulerAngles.z + m_RotationOffset.z);
        }
    }

    public void targetCamera()
    {
        m_target = Camera.main.gameObject;
    }

    public void setTarget(GameObject obj)
    {
        m_target = obj;
    }
    
    public void lateUpdate(bool _tf)
    {
        m_LateUpdate = _tf;
    }
    
    public void flipYaw(bool _tf)
    {
        m_FlipYaw = _tf;
    }

    public void flipPitch(bool _tf)
    {
        m_FlipPitch = _tf;
    }

    public void copyPitch(bool _tf)
    {
        m_ClonePitch = _tf;
    }

    public void setRotOff(Vector3 offset)
    {
        m_RotationOffset = offset;
    }

    public void ignoreParentRot(bool _tf)
    {
        m_IgnoreParentRot = _tf;
    }
}
