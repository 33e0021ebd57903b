/*
 * Mirrors another renderer's material onto this object's own material. Each frame it copies the
 * shader, the colour, the main texture (unless skipTexture is set), the texture offset and the
 * texture scale. The scale can be negated on X and/or Y so the copy shows flipped. Start applies
 * the same flip once to this object's own starting scale.
 */
using UnityEngine;

public class CopyMaterial : MonoBehaviour
{
    [SerializeField] private bool flipX = true;
    [SerializeField] private Renderer copyFrom;
    [SerializeField] private bool skipTexture;
    [SerializeField] private bool flipY;

    private Renderer myRender;

    // Start is called before the first frame update
    void Start()
    {
        myRender = GetComponent<Renderer>();
        if (myRender != null)
        {
            // Reading .material gives this renderer its own material instance, so the changes made
            // here leave a shared material asset alone.
            Vector2 mySize = myRender.material.mainTextureScale;
            if (flipX)
            {
                mySize.x *= -1.0f;
            }
            if (flipY)
            {
                mySize.y *= -1.0f;
            }
            myRender.material.mainTextureScale = mySize;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (copyFrom != null && myRender != null)
        {
            if (copyFrom.material.shader != null)
            {
                if (copyFrom.material.shader != myRender.material.shader)
                {
                    myRender.material.shader = copyFrom.material.shader;
                }
            }
            try
            {
                // The colour is copied only when both materials expose _Color. Any exception
                // thrown here is swallowed, so the remaining steps still run.
                if (copyFrom.material != null && copyFrom.material.HasProperty("_Color") && myRender.material != null && myRender.material.HasProperty("_Color"))
                {
                    if (copyFrom.material.color != myRender.material.color)
                    {
                        myRender.material.color = copyFrom.material.color;
                    }
                }
            }
            catch { }

            // A source with no main texture leaves this object's current texture in place.
            if (skipTexture == false && copyFrom.material.mainTexture != null)
            {
                if (copyFrom.material.mainTexture != myRender.material.mainTexture)
                {
                    myRender.material.mainTexture = copyFrom.material.mainTexture;
                }
            }

            if (copyFrom.material.mainTextureOffset != myRender.material.mainTextureOffset)
            {
                myRender.material.mainTextureOffset = copyFrom.material.mainTextureOffset;
            }

            // The source scale is compared against this object's already flipped scale. With flipX
            // set, a source of (1,1) never equals (-1,1), so this branch runs every frame and
            // keeps assigning (-1,1).
            if (copyFrom.material.mainTextureScale != myRender.material.mainTextureScale)
            {
                Vector2 mySize = copyFrom.material.mainTextureScale;
                if (flipX)
                {
                    mySize.x *= -1.0f;
                }
                if (flipY)
                {
                    mySize.y *= -1.0f;
                }
                myRender.material.mainTextureScale = mySize;
            }
        }
    }
}
