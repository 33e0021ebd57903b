/*
 * Deactivates its own object on each enable when no active object tagged IsEditor exists.
 */
using UnityEngine;

public class EditorOnlyObj : MonoBehaviour
{
    void OnEnable()
    {
        if (GameObject.FindWithTag("IsEditor") == null)
        {
            gameObject.SetActive(false);
        }
    }
}
