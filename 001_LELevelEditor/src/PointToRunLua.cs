/*
 * Holds a single assignable RunLUA reference.
 */
using UnityEngine;

public class PointToRunLua : MonoBehaviour
{
    public RunLUA myRunLua;
}
