/*
 * Keeps this object at the target's position plus m_Offset. It does so in Update, or in LateUpdate
 * when m_LateUpdate is set, so the copy can follow movement made during other Updates. The setters
 * let code change the target, the timing and the offset at runtime.
 */
using UnityEngine;

public class CopyPosition : MonoBehaviour
{
    /// <summary>
    /// The offset is added in world space, so it does not turn with the target.
    /// </summary>
    [SerializeField] Vector3 m_Offset = new Vector3(0, 0, 0); //location relative to target
    [SerializeField] private GameObject m_target;
    [SerializeField] private bool m_LateUpdate = false;

    void Update()
    {
        // Position
        if (m_target != null && m_LateUpdate == false)
        {
            transform.position = m_target.transform.position + m_Offset;
        }
    }

    void LateUpdate()
    {
        // Position
        if (m_target != null && m_LateUpdate == true)
        {
            transform.position = m_target.transform.position + m_Offset;
        }
    }

    public void setTarget(GameObject obj)
    {
        m_target = obj;
    }

    public void setLateUpdate(bool _tf)
    {
        m_LateUpdate = _tf;
    }

    public void setOffset(Vector3 off)
    {
        m_Offset = off;
    }

    public Vector3 getOffset()
    {
        return m_Offset;
    }
}
