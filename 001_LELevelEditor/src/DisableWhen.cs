/*
 * Each frame, every pairing with both objects set keeps a's active state opposite to b's. With
 * inverse set, a's state is kept equal to b's instead.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable so that pairings can be edited as a list in the Inspector.
/// </summary>
[System.Serializable]
public class DisableAIfB
{
    public GameObject a;
    public GameObject b;
    public bool inverse;
}

public class DisableWhen : MonoBehaviour
{
    [SerializeField] private List<DisableAIfB> m_Pairings = new List<DisableAIfB>();

    void Update()
    {
        foreach (DisableAIfB p in m_Pairings)
        {
            if (p.a != null && p.b != null)
            {
                if (p.inverse == true)
                {
                    // activeInHierarchy is used, so a b hidden by an inactive parent counts as
                    // inactive.
                    if (p.b.activeInHierarchy == true && p.a.activeInHierarchy == false)
                    {
                        p.a.SetActive(true);
                    }
                    else if (p.b.activeInHierarchy == false && p.a.activeInHierarchy == true)
                    {
                        p.a.SetActive(false);
                    }
                }
                else
                {
                    // For example, with b and a both active, a is turned off; with both inactive,
                    // a is turned on.
                    if (p.b.activeInHierarchy == true && p.a.activeInHierarchy == true)
                    {
                        p.a.SetActive(false);
                    }
                    else if (p.b.activeInHierarchy == false && p.a.activeInHierarchy == false)
                    {
                        p.a.SetActive(true);
                    }
                }
            }
        }
    }
}
