/*
 * Component holding a public texture array and a list of string-keyed texture maps.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace evteRio {
public class RestoreContainer : MonoBehaviour {
	
		
    public Texture[] Textures;



	/// <summary>
	/// Starts as an empty list, not null.
	/// </summary>
	public List<Dictionary<string,Texture>>  Texture_by_Property = new List<Dictionary<string, Texture>>();



}
}
