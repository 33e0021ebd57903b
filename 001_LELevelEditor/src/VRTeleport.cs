/*
 * Lets one VR hand aim a ray and teleport m_MoveObject to where it lands. Update turns
 * LevelHandler.vrTeleButton and m_Hand into an input value from an index trigger, a button or a
 * thumb-rest touch. While that value is above m_Deadzone, it raycasts forward and shows the
 * pointer and base marker at the hit. On the first frame below the deadzone, it moves m_MoveObject
 * to the marker plus m_MoveOffset and hides the markers. OnEnable, or PlayerVRTeleport being off,
 * resets all of this state.
 */
using UnityEngine;

public class VRTeleport : MonoBehaviour
{
	[SerializeField]
	private GameObject m_MoveObject;
	
	[SerializeField]
	private Vector3 m_MoveOffset = new Vector3(0.0f, 0.0f, 0.0f);
	
	[SerializeField]
	private LayerMask m_RayHitMask;
	
	[SerializeField]
	private GameObject m_TeleportPointer;
	
	[SerializeField]
	private GameObject m_TeleportBase;
	
	[SerializeField]
	private float m_MaxDist = 80.0f;
	
	/// <summary>
	/// Input must exceed this in absolute value, e.g. a trigger at 0.5 aims and one at 0.3
	/// releases.
	/// </summary>
	[SerializeField]
	private float m_Deadzone = 0.4f;
	
	private bool doingTeleport = false;
	
	/// <summary>
	/// Set once any aiming frame hits something; the marker keeps its last hit point if later
	/// frames miss.
	/// </summary>
	private bool foundTarget = false;
	
	/// <summary>
	/// 0 reads primary-side inputs and 1 secondary-side inputs; any other value never produces
	/// input.
	/// </summary>
	[SerializeField]
	private int m_Hand = -1;

	/// <summary>
	/// OnEnable is called when the object becomes enabled and active.
	/// </summary>
	void OnEnable()
	{
		//Reset and hide everything
		
		if(m_TeleportBase != null)
		{
			m_TeleportBase.SetActive(false);
			// Detached so the marker stays at the world hit point instead of moving with this
			// hand.
			m_TeleportBase.transform.parent = null;
			m_TeleportBase.transform.rotation = Quaternion.identity;
		}
		if(m_TeleportPointer != null)
		{
			m_TeleportPointer.SetActive(false);
		}
		doingTeleport = false;
		foundTarget = false;
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		if(LevelHandler.PlayerVRTeleport)
		{
			float inputValue = 0.0f;
			
			// Matching ignores case. "triggers" lets each hand use its own trigger, while the main
			// and secondary trigger modes each pick a single hand, which flipVRHands swaps.
			if(LevelHandler.vrTeleButton.ToLower().Contains("trigger"))
			{
				//Only read on triggers if any button is set to triggers
				if(LevelHandler.vrTeleButton.ToLower() == "triggers")
				{
					if(m_Hand == 0)
					{
						inputValue = OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.Active);
					}
					
					if(m_Hand == 1)
					{
						inputValue = OVRInput.Get(OVRInput.Axis1D.SecondaryIndexTrigger, OVRInput.Controller.Active);
					}
				}
				else if(LevelHandler.vrTeleButton.ToLower().Contains("maintrigger"))
				{
					if(LevelHandler.flipVRHands)
					{
						if(m_Hand == 0)
						{
							inputValue = OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.Active);
						}
					}
					else
					{
						if(m_Hand == 1)
						{
							inputValue = OVRInput.Get(OVRInput.Axis1D.SecondaryIndexTrigger, OVRInput.Controller.Active);
						}
					}
				}
				else if(LevelHandler.vrTeleButton.ToLower().Contains("secondarytrigger"))
				{
					if(!LevelHandler.flipVRHands)
					{
						if(m_Hand == 0)
						{
							inputValue = OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.Active);
						}
					}
					else
					{
						if(m_Hand == 1)
						{
							inputValue = OVRInput.Get(OVRInput.Axis1D.SecondaryIndexTrigger, OVRInput.Controller.Active);
						}
					}
				}
			}
			else
			{
				// Button modes fire only on the press frame (GetDown), so inputValue exceeds the deadzone
				// for that single frame and the teleport happens on the next frame.
				OVRInput.Button vrButton = OVRInput.Button.Any;
				bool doButton = false;
				
				// Each button belongs to one hand, e.g. "one" and "two" work only when m_Hand is
				// 1, and "start", "three" and "four" only when it is 0.
				if(m_Hand == 0 && LevelHandler.vrTeleButton.ToLower() == "start")
				{
					vrButton = OVRInput.Button.Start;
					doButton = true;
				}
				else if(m_Hand == 1 && LevelHandler.vrTeleButton.ToLower() == "one")
				{
					vrButton = OVRInput.Button.One;
					doButton = true;
				}
				else if(m_Hand == 1 && LevelHandler.vrTeleButton.ToLower() == "two")
				{
					vrButton = OVRInput.Button.Two;
					doButton = true;
				}
				else if(m_Hand == 0 && LevelHandler.vrTeleButton.ToLower() == "three")
				{
					vrButton = OVRInput.Button.Three;
					doButton = true;
				}
				else if(m_Hand == 0 && LevelHandler.vrTeleButton.ToLower() == "four")
				{
					vrButton = OVRInput.Button.Four;
					doButton = true;
				}
				else if(m_Hand == 0 && LevelHandler.vrTeleButton.ToLower().Contains("primarythumb"))
				{
					vrButton = OVRInput.Button.PrimaryThumbstick;
					doButton = true;
				}
				else if(m_Hand == 1 && LevelHandler.vrTeleButton.ToLower().Contains("secondarythumb"))
				{
					vrButton = OVRInput.Button.SecondaryThumbstick;
					doButton = true;
				}
				else if(m_Hand == 0 && LevelHandler.vrTeleButton.ToLower() == "touchl")
				{
					// A thumb-rest touch counts like a button press, on the touch frame only.
					if(OVRInput.GetDown(OVRInput.Touch.PrimaryThumbRest, OVRInput.Controller.Active))
					{
						inputValue = 1.0f;
					}
				}
				else if(m_Hand == 1 && LevelHandler.vrTeleButton.ToLower() == "touchr")
				{
					if(OVRInput.GetDown(OVRInput.Touch.SecondaryThumbRest, OVRInput.Controller.Active))
					{
						inputValue = 1.0f;
					}
				}
				
				if(doButton && OVRInput.GetDown(vrButton, OVRInput.Controller.Active))
				{
					inputValue = 1.0f;
				}
			}
			
			//Only do teleport ray cast if input is toggled
			if(Mathf.Abs(inputValue) > m_Deadzone)
			{
				doingTeleport = true;
				
				RaycastHit myHit;
				// Casts from this transform along its forward axis, limited to m_MaxDist and to
				// the layers in m_RayHitMask.
				if(Physics.Raycast(this.transform.position, this.transform.forward, out myHit, m_MaxDist, (int)m_RayHitMask))
				{
					if(m_TeleportBase != null)
					{
						m_TeleportBase.SetActive(true);
						m_TeleportBase.transform.position = myHit.point;
					}
					
					if(m_TeleportPointer != null)
					{
						m_TeleportPointer.SetActive(true);
					}
					
					foundTarget = true;
				}
				
				
			}
			else if(doingTeleport)
			{
				//Teleport player, reset all
				if(m_TeleportBase != null && foundTarget)
				{
					// The offset is added to the marker position, e.g. (0, 1, 0) lands the object
					// one unit above the hit point.
					m_MoveObject.transform.position = m_TeleportBase.transform.position + m_MoveOffset;
				}
				
				if(m_TeleportBase != null)
				{
					m_TeleportBase.SetActive(false);
				}
				if(m_TeleportPointer != null)
				{
					m_TeleportPointer.SetActive(false);
				}
				doingTeleport = false;
				foundTarget = false;
			}
		}
		else
		{
			// Turning teleport off while aiming cancels it without moving anything.
			if(m_TeleportBase != null)
			{
				m_TeleportBase.SetActive(false);
			}
			if(m_TeleportPointer != null)
			{
				m_TeleportPointer.SetActive(false);
			}
			doingTeleport = false;
			foundTarget = false;
		}
	}
}
