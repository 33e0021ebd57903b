using System.Collections.Generic;
using UnityEngine;

//Disable all objects if we are currently in VR (Set from a camera when game starts)
public class DisableIfVR : MonoBehaviour
{
    [SerializeField] private List<GameObject> m_Disables;

    void Start()
    {
        // Runs once at start from the VR flag; objects in the list must not be null.
        if (LevelHandler.WasVR == true)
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
