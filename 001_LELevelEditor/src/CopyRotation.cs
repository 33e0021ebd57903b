/*
 * Copies the target's world rotation each frame, in Update or in LateUpdate according to
 * m_LateUpdate; only one of the two runs per frame.
 */
using UnityEngine;

public class CopyRotation : MonoBehaviour
{
    [SerializeField] private GameObject m_target;
    [SerializeField] private bool m_LateUpdate = false;

    private void Update()
    {
        // Rotation
        if (m_target != null && m_LateUpdate == false)
        {
            transform.rotation = m_target.transform.rotation;
        }
    }

    private void LateUpdate()
    {
        // Rotation
        if (m_target != null && m_LateUpdate == true)
        {
            transform.rotation = m_target.transform.rotation;
        }
    }
}
