/*
 * Mirrors this object's enabled state into LevelHandler.ScriptEditorOpen.
 */
using UnityEngine;

public class ScriptEditorOpenClose : MonoBehaviour
{
	void OnEnable()
	{
		LevelHandler.ScriptEditorOpen = true;
	}
	void OnDisable()
	{
		LevelHandler.ScriptEditorOpen = false;
	}
}
