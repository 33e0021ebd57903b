using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Maps dropdown index 0 to forced uniform scaling, 1 to forced non-uniform, and anything else to
/// neither.
/// </summary>
public class UniformScaleGUI : MonoBehaviour
{
	[SerializeField]
	private Dropdown m_ScaleType;
	
	[SerializeField]
	private Toggle m_TestAllScripts;

	/// <summary>
	/// Start is called on the frame when a script is enabled just before
	/// any of the Update methods is called the first time.
	/// </summary>
	void Start()
	{
		LevelHandler.ForceUniform = true;
		LevelHandler.ForceNonUniform = false;
		
		if(m_TestAllScripts != null)
		{
			m_TestAllScripts.isOn = false;
		}
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		if(m_ScaleType != null)
		{
			if(m_ScaleType.value == 0)
			{
				LevelHandler.ForceUniform = true;
				LevelHandler.ForceNonUniform = false;
			}
			else if(m_ScaleType.value == 1)
			{
				LevelHandler.ForceUniform = false;
				LevelHandler.ForceNonUniform = true;
			}
			else
			{
				LevelHandler.ForceUniform = false;
				LevelHandler.ForceNonUniform = false;
			}
		}
		
		// The toggle is forced off every frame, so it acts as a momentary button and its work is
		// done by toggleTestAllScript.
		if(m_TestAllScripts != null)
		{
			m_TestAllScripts.isOn = false;
		}
	}
	
	public void toggleTestAllScript()
	{
		RunLUA[] myLuaObjs = FindObjectsOfType<RunLUA>();
		foreach(RunLUA myLuaObj in myLuaObjs)
		{
			myLuaObj.EditorScript();
		}
	}
}
