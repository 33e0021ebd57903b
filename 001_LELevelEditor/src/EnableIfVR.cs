using System.Collections.Generic;
using UnityEngine;

//Enable all objects if we are currently in VR (Set from a camera when game starts)
public class EnableIfVR : MonoBehaviour
{
    [SerializeField] private List<GameObject> m_Enables;

    void Start()
    {
        // Runs once at start from the VR flag; nothing is disabled again later.
        if (LevelHandler.WasVR == true)
        {
            foreach (GameObject obj in m_Enables)
            {
                obj.SetActive(true);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
