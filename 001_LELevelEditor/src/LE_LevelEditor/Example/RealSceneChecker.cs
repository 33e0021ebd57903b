/*
 * Draws a popup with m_errorMsg through immediate-mode GUI while that text is non-empty, and
 * removes itself when Close is pressed. Start destroys the component right away.
 */
using UnityEngine;
namespace LE_LevelEditor.Example
{
    public class RealSceneChecker : MonoBehaviour
    {
        string m_errorMsg;

        void Start()
        {
            Destroy(this);
        }

        void OnGUI()
        {
            if (!string.IsNullOrEmpty(m_errorMsg) )
            {
                GUI.depth = -10000;
                // The popup covers 80% of the screen, starting 10% from the left and 5% from the
                // top. The label is inset 35 pixels, and Close occupies the strip from 85% to 95%
                // of the screen height.
                Rect popupRect = new Rect(Screen.width * 0.1f, Screen.height * 0.05f, Screen.width * 0.8f, Screen.height * 0.8f);
                GUI.Box(popupRect, "");
                GUI.Box(popupRect, "");
                GUI.Box(popupRect, "");
                GUI.Box(popupRect, "");

                Rect labelRect = new Rect(popupRect);
                labelRect.xMin += 35;
                labelRect.xMax -= 35;
                labelRect.yMin += 35;
                labelRect.yMax -= 35;

                GUI.Label(labelRect, m_errorMsg);

                Rect closeRect = new Rect(popupRect);
                closeRect.yMin = closeRect.yMax;
                closeRect.height = Screen.height * 0.1f;

                if (GUI.Button(closeRect,"Close"))
                {
                    Destroy(this);
                }
            }
        }

    }

}
