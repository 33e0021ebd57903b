/*
 * Each frame, sets the light's range to local X scale times m_DefaultScale; scale 2 gives 20.
 */
using UnityEngine;

public class LightRangeFromScale : MonoBehaviour
{
    [SerializeField]
    private Light m_Light;
    [SerializeField]
    private float m_DefaultScale = 10f;

    void Update()
    {
        if (m_Light != null)
        {
            m_Light.range = gameObject.transform.localScale.x * m_DefaultScale;
        }
    }
}
