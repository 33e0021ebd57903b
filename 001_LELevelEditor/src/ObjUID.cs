/*
 * Holds one integer identifier per object, starting at -1.
 */
using UnityEngine;

public class ObjUID : MonoBehaviour
{
    public int myUID = -1;
}
