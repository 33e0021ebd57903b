/*
 * Keeps up to three renderers' material color in step with the shared LevelHandler.playerColor.
 */
using UnityEngine;

public class SetPlayerColor : MonoBehaviour
{
    [SerializeField]
    private Renderer m_PlayerBody;
    [SerializeField]
    private Renderer m_SecondMesh;
    [SerializeField]
    private Renderer m_ThirdMesh;
    Color lastColor = new Color(0,0,0);

    // Start is called before the first frame update
    void Start()
    {
        if (m_PlayerBody != null)
        {
            // The body's material color seeds the shared value at start and replaces any color
            // already stored there.
            LevelHandler.playerColor = m_PlayerBody.material.color;
        }
        lastColor = LevelHandler.playerColor;
    }

    // Update is called once per frame
    void Update()
    {
        // Materials are written only when the shared color differs from the last one applied, and
        // nothing is updated without a body renderer.
        if (m_PlayerBody != null && LevelHandler.playerColor != lastColor)
        {
            m_PlayerBody.material.color = LevelHandler.playerColor;
            if (m_SecondMesh != null)
            {
                m_SecondMesh.material.color = LevelHandler.playerColor;
            }
            if (m_ThirdMesh != null)
            {
                m_ThirdMesh.material.color = LevelHandler.playerColor;
            }
            lastColor = LevelHandler.playerColor;
        }
    }
}
