/*
 * Component exposing three public Shader fields for other code to read.
 */
using UnityEngine;
using System.Xml.Serialization;
namespace evteRio {
public class ShadeCont : MonoBehaviour {
	
	public Shader PC;
	public Shader PCTwoSides;
	public Shader RestorePC;




}
}
