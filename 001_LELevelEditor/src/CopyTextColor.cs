/*
 * Each frame sets the MeshRenderer's material colour to the TextMesh colour on the same object.
 * Both components are fetched lazily. If either is missing, the object deactivates itself.
 */
using UnityEngine;

public class CopyTextColor : MonoBehaviour
{
    private MeshRenderer m_Renderer;
    private TextMesh m_Text;

    private void Update()
    {
        if (m_Renderer == null)
        {
            m_Renderer = GetComponent<MeshRenderer>();
        }
        if (m_Text == null)
        {
            m_Text = GetComponent<TextMesh>();
        }

        if (m_Renderer != null && m_Text != null)
        {
            m_Renderer.material.color = m_Text.color;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
