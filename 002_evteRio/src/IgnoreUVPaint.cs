/*
 * Empty MonoBehaviour with no members, so a GameObject can carry it as a type alone.
 */
using UnityEngine;
namespace evteRio {
public class IgnoreUVPaint:MonoBehaviour {}
}
