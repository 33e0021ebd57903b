/*
 * Plain class, not a MonoBehaviour, declared with no members at all.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
namespace evteRio {
public class UVPaint_Options{

}
}
