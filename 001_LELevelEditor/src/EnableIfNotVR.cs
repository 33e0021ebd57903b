using System.Collections.Generic;
using UnityEngine;

//Enable all objects if we aren't currently in VR (Set from a camera when game starts)
public class EnableIfNotVR : MonoBehaviour
{
    [SerializeField] private List<GameObject> m_Enables;

    void Start()
    {
        // Runs once at start; a null entry in the list throws and stops the rest.
        if (LevelHandler.WasVR == false)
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
