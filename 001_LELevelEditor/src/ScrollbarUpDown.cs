/*
 * Steps a ScrollRect vertically by btnChangeAmt per call and keeps the position inside 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollbarUpDown : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scrollPanel;
    [SerializeField]
    private float btnChangeAmt = 0.1f;

    public void ChangePage(float dir) 
    {
        if (scrollPanel != null)
        {
            // A negative dir moves toward 0, the bottom; zero or a positive dir moves toward 1,
            // the top.
            if (dir < 0)
            {
                scrollPanel.verticalNormalizedPosition -= btnChangeAmt;
            }
            else
            {
                scrollPanel.verticalNormalizedPosition += btnChangeAmt;
            }

            // The position is clamped after the step: 0.95 plus 0.1 gives 1.05, which is set back
            // to 1.
            if (scrollPanel.verticalNormalizedPosition < 0)
            {
                scrollPanel.verticalNormalizedPosition = 0;
            }

            if (scrollPanel.verticalNormalizedPosition > 1)
            {
                scrollPanel.verticalNormalizedPosition = 1;
            }
        }
    }
}
