using UnityEngine;

/// <summary>
/// Copies another TextMesh's text each frame, writing only when it differs.
/// </summary>
public class CopyText : MonoBehaviour
{
    [SerializeField]private TextMesh copyFrom;

    private TextMesh self;

    // Start is called before the first frame update
    void Start()
    {
        self = GetComponent<TextMesh>();
    }

    // Update is called once per frame
    void Update()
    {
        if (self != null && copyFrom != null)
        {
            if (self.text != copyFrom.text)
            {
                self.text = copyFrom.text;
            }
        }
    }
}
