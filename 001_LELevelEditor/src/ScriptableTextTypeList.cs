/*
 * An asset that holds the list of ScriptableText entries. listSize gives the entry count, and
 * GetName returns the textTypeName at an index that must be in range.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableText / new List")]
public class ScriptableTextTypeList : ScriptableObject
{
    public List<ScriptableText> scriptableText = new List<ScriptableText>();

    public int listSize
    {
        get{return scriptableText.Count; }
    }

    public string GetName(int index)
    {
        return scriptableText[index].textTypeName;
    }
}
