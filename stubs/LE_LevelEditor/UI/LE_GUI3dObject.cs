// Replacement for the level-editor core's 3D object panel: the selected placed object, shared with LevelHandler's editor RunLUA.
using LE_LevelEditor.Core;
using UnityEngine;

namespace LE_LevelEditor.UI
{
    public class LE_GUI3dObject : MonoBehaviour
    {
        private LE_Object m_selectedObject;

        // Removed objects, and a selection cleared through LevelHandler.SetEditorRunLua, read as no selection.
        public LE_Object SelectedObject
        {
            get
            {
                if (m_selectedObject != null && (m_selectedObject.IsRemoved || LevelHandler.GetEditorRunLua() != m_selectedObject.GetComponent<RunLUA>()))
                {
                    m_selectedObject = null;
                }
                return m_selectedObject;
            }
        }

        public void SelectObject(LE_Object p_object)
        {
            m_selectedObject = p_object != null && !p_object.IsRemoved ? p_object : null;
            LevelHandler.SetEditorRunLua(m_selectedObject != null ? m_selectedObject.GetComponent<RunLUA>() : null);
        }
    }
}
