using UnityEngine;

/// <summary>
/// Runs in edit mode too, so the camera produces a depth texture in the Scene view as well as in
/// play.
/// </summary>
[ExecuteInEditMode]
public class DepthTexture : MonoBehaviour
{
    private Camera cam;
    // Start is called before the first frame update
    void Start()
    {
        cam = GetComponent<Camera>();
        cam.depthTextureMode = DepthTextureMode.Depth;
    }
}
