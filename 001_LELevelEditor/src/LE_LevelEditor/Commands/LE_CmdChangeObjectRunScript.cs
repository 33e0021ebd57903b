/*
 * Undoable command that toggles a placed object's RunScriptProperty between the value passed to
 * the constructor and the value the object held when Execute ran.
 */
using UndoRedo;
using UnityEngine;

using LE_LevelEditor.SaveProcessor;
using LE_LevelEditor.Managers;
using LE_LevelEditor.Ui;
using LE_LevelEditor.Core;


namespace LE_LevelEditor.Commands
{
    /// <summary>
    /// Sets a placed object's script auto-run flag. Rollback puts back the flag it had before
    /// Execute.
    /// </summary>
    public class LE_CmdChangeObjectRunScript : LE_CmdBase
    {
        #region Properties
        private LE_CmdObjectLink m_object = new LE_CmdObjectLink();
        /// <summary>
        /// Target flag applied by Execute; m_previous starts as false and only carries the object's
        /// real flag after Apply has run once.
        /// </summary>
        private bool m_runscript;
        private bool m_previous;
        #endregion Properties

        #region Constructor(s)/Destructor(s)
        public LE_CmdChangeObjectRunScript(LE_Object p_object, bool p_runscript)
            : base()
        {
            m_object.Obj = p_object;
            m_runscript = p_runscript;
        }
        #endregion
        public override long GetStoredBytes()
        {
            // Constant figure, the same for every instance.
            return 24;
        }
        public override bool Execute()
        {
            return base.Execute() && Apply(m_runscript);
        }

        public override bool Rollback()
        {
            // Apply runs only if base.Rollback succeeds.
            return base.Rollback() && Apply(m_previous);
        }

        /// <summary>
        /// When the link yields no object it logs and returns false, leaving both the object and
        /// m_previous untouched; otherwise it saves the old flag and then swaps in
        /// p_runscriptstart.
        /// </summary>
        private bool Apply(bool p_runscriptstart)
        {
            if(m_object.Obj == null)
            {
                Debug.LogError("LE_CmdChangeObjectRunScript: Execute: could not execute, m_object is null!");
                return false;
            }
            m_previous = m_object.Obj.RunScriptProperty;
            m_object.Obj.RunScriptProperty = p_runscriptstart;
            return true;
        }
    }
}
