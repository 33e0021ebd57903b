// Replacement for the level-editor core's command target link: the placed object a command acts on (null once removed).
using LE_LevelEditor.Core;

namespace LE_LevelEditor.Commands
{
    public class LE_CmdObjectLink
    {
        private LE_Object m_obj;

        public LE_Object Obj
        {
            get { return m_obj != null && !m_obj.IsRemoved ? m_obj : null; }
            set { m_obj = value; }
        }
    }
}
