/*
 * Mirrors this object's texture by copying another renderer's main texture scale and negating its
 * x and/or y. Start does this once; Update repeats it every frame only when flipOnce is cleared,
 * which either setter does for good.
 */
using UnityEngine;

public class FlipTexture : MonoBehaviour
{
    [SerializeField] private Renderer copyFrom = null;
    [SerializeField] private bool flipX = true;
    [SerializeField] private bool flipY = false;
    [SerializeField] private bool flipOnce = true;
    private Renderer myRender = null;
    private Vector2 lastScale = Vector2.zero;

    void Start()
    {
        myRender = GetComponent<Renderer>();
        if(myRender != null && copyFrom != null)
        {
            Vector2 scale = copyFrom.material.mainTextureScale;
            if(flipX) { scale.x *= -1; }
            if(flipY) { scale.y *= -1; }
            // lastScale starts at zero, so the first non-zero scale is always written; for example
            // a source scale of (2,1) with flipX becomes (-2,1).
            if(scale != lastScale)
            {
                myRender.material.mainTextureScale = scale;
                lastScale = scale;
            }
        }
    }

    
    void Update()
    {
        if(myRender != null && copyFrom != null && flipOnce == false)
        {
            Vector2 scale = copyFrom.material.mainTextureScale;
            if(flipX) { scale.x *= -1; }
            if(flipY) { scale.y *= -1; }
            if(scale != lastScale)
            {
                myRender.material.mainTextureScale = scale;
                lastScale = scale;
            }
        }
    }


    public void setFlipX(bool _tf)
    {
        flipX = _tf;
        flipOnce = false;
    }

    public void setFlipY(bool _tf)
    {
        flipY = _tf;
        flipOnce = false;
    }
}
