using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves focus between chained input fields: Tab goes to Next_Field and Shift+Tab to
/// Previous_Field, and only while this field is focused.
/// </summary>
public class UITabSelect : MonoBehaviour
{
	[SerializeField]
	private InputField Self_Field;
	
	[SerializeField]
	private InputField Previous_Field;

	[SerializeField]
	private InputField Next_Field;

	/// <summary>
	/// Start is called on the frame when a script is enabled just before
	/// any of the Update methods is called the first time.
	/// </summary>
	void Start()
	{
		// The field on this object replaces the serialized Self_Field, so assigning it in the
		// inspector has no effect.
		Self_Field = GetComponent<InputField>();
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		bool foundSelf = false;
		bool doPrevious = false;
		bool doNext = false;
		
		if(Self_Field != null)
		{
			if(Self_Field.isFocused)
			{
				foundSelf = true;
			}
			
			if(foundSelf)
			{
				bool shiftHeld = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
				bool keydown = Input.GetKeyDown(KeyCode.Tab);
				
				if(shiftHeld && keydown)
				{
					doPrevious = true;
				}
				else if(keydown)
				{
					doNext = true;
				}
				
				if(doPrevious && Previous_Field != null)
				{
					Previous_Field.Select();
				}
				else if(doNext && Next_Field != null)
				{
					Next_Field.Select();
				}
			}
		}
	}
}
