using System.Collections.Generic;
using UnityEngine;

//Disable all objects if we aren't currently in VR (Set from a camera when game starts)
public class DisableIfNotVR : MonoBehaviour
{
    [SerializeField] private List<GameObject> m_Disables;

    void Start()
    {
        // Only objects listed here are affected, and only once at start; a later VR change does
        // not re-run it.
        if (LevelHandler.WasVR == false)
        {
            foreach(GameObject obj in m_Disables)
            {
                obj.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
