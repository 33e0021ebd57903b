/*
 * Enables or disables the listed mesh and skinned mesh renderers to follow
 * LevelHandler.HidePlayer, and touches them only when that flag changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowHidePlayer : MonoBehaviour
{
    [SerializeField]
    private List<MeshRenderer> playerRenderers = new List<MeshRenderer>();
    [SerializeField]
    private List<SkinnedMeshRenderer> playerSkinRenderers = new List<SkinnedMeshRenderer>();
    /// <summary>
    /// Both states start at -1, which equals neither 0 nor 1, so the first Update always applies
    /// the current flag to the renderers.
    /// </summary>
    int hideState = -1;
    int lastState = -1;

    // Update is called once per frame
    void Update()
    {
        if (LevelHandler.HidePlayer)
        {
            hideState = 1;
        }
        else
        {
            hideState = 0;
        }
        if(hideState != lastState)
        {
            lastState = hideState;
            updateRenderers();
        }
    }

    void updateRenderers()
    {
        // A hideState of 0 shows every listed renderer; 1 hides them all.
        foreach (MeshRenderer renderer in playerRenderers)
        {
            if(hideState == 0)
            {
                renderer.enabled = true;
            }else
            {
                renderer.enabled = false;
            }
        }
        foreach (SkinnedMeshRenderer skinrender in playerSkinRenderers)
        {
            if(hideState == 0)
            {
                skinrender.enabled = true;
            }else
            {
                skinrender.enabled = false;
            }
        }
    }
}
