/*
 * Creates a 512x512 render texture with a 16-bit depth buffer. The camera renders into it and the
 * quad's material shows it, so the quad displays that camera's view.
 */
using UnityEngine;

public class CreateMirror : MonoBehaviour
{
    [SerializeField] private Camera m_Cam;
    [SerializeField] private MeshRenderer m_Quad;
    private RenderTexture currentRenderTexture;

    void Start()
    {
        currentRenderTexture = new RenderTexture(512, 512, 16);
        currentRenderTexture.Create();

        if (m_Cam != null)
        {
            m_Cam.targetTexture = currentRenderTexture;
        }

        if (m_Quad != null)
        {
            m_Quad.material.mainTexture = currentRenderTexture;
        }
    }

    // The texture is the mirror's own, so it goes with it.
    void OnDestroy()
    {
        if (currentRenderTexture != null)
        {
            Destroy(currentRenderTexture);
        }
    }
}
