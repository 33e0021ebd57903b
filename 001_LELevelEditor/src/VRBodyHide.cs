/*
 * Each frame, mirrors LevelHandler's showVRBody flag onto the body renderer and showVRHands onto
 * both hand renderers, skipping any renderer that is unassigned.
 */
using UnityEngine;

public class VRBodyHide : MonoBehaviour
{
	[SerializeField]
	private Renderer LeftHand;
	
	[SerializeField]
	private Renderer RightHand;
	
	[SerializeField]
	private Renderer Body;

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		// Writing enabled only when it differs leaves the renderer untouched on frames with no
		// change.
		if(Body != null)
		{
			if(LevelHandler.showVRBody && !Body.enabled)
			{
				Body.enabled = true;
			}
			
			if(!LevelHandler.showVRBody && Body.enabled)
			{
				Body.enabled = false;
			}
		}
		
		if(RightHand != null)
		{
			if(LevelHandler.showVRHands && !RightHand.enabled)
			{
				RightHand.enabled = true;
			}
			
			if(!LevelHandler.showVRHands && RightHand.enabled)
			{
				RightHand.enabled = false;
			}
		}
		
		if(LeftHand != null)
		{
			if(LevelHandler.showVRHands && !LeftHand.enabled)
			{
				LeftHand.enabled = true;
			}
			
			if(!LevelHandler.showVRHands && LeftHand.enabled)
			{
				LeftHand.enabled = false;
			}
		}
	}
}
