using UnityEngine;

/// <summary>
/// Removes its own object at start, so anything placed with it never survives into play.
/// </summary>
public class DestroyGameObject : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Destroy(gameObject);
    }
}
