using UnityEngine;
using UnityEngine.UI;

public class ClickBtnOnStart : MonoBehaviour
{
    public Button b;
    // Start is called before the first frame update
    void Start()
    {
        if(b != null)
        {
            // Invoke runs the listeners directly, without checking whether the button is
            // interactable.
            b.onClick.Invoke();
        }
    }
}
