/*
 * Every frame, also in edit mode, sets this object's forward to RenderCamera's forward so it faces
 * the view.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Billiboard : MonoBehaviour
{
    public Camera RenderCamera;
    
    void Start()
    {
        
    }

    void Update()
    {
        transform.forward = RenderCamera.transform.forward;
    }
}
