/*
 * Undoable command that replaces the ScriptProperty text of a placed object, restoring on Rollback
 * the text that Execute overwrote.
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
    /// Replaces the script text attached to a placed object. Rollback puts back the text it had
    /// before Execute.
    /// </summary>
    public class LE_CmdChangeObjectScript : LE_CmdBase
    {
        #region Properties
        private LE_CmdObjectLink m_object = new LE_CmdObjectLink();
        /// <summary>
        /// New script text; the command does no checking, so null or empty text is passed straight
        /// to ScriptProperty.
        /// </summary>
        private string m_script;
        private string m_previous;
        #endregion Properties

        #region Constructor(s)/Destructor(s)
        public LE_CmdChangeObjectScript(LE_Object p_object, string p_script)
            : base()
        {
            m_object.Obj = p_object;
            m_script = p_script;
        }
        #endregion
        public override long GetStoredBytes()
        {
            // Same constant as the editor-name command, not computed from the script length.
            return 1000000;
        }
        public override bool Execute()
        {
            return base.Execute() && Apply(m_script);
        }

        public override bool Rollback()
        {
            return base.Rollback() && Apply(m_previous);
        }

        /// <summary>
        /// Example: script "a" replaced by "b": Execute saves "a" and writes "b"; Rollback then
        /// saves "b" and writes "a" back.
        /// </summary>
        private bool Apply(string p_script)
        {
            if(m_object.Obj == null)
            {
                Debug.LogError("LE_CmdChangeObjectScript: Execute: could not execute, m_object is null!");
                return false;
            }
            m_previous = m_object.Obj.ScriptProperty;
            m_object.Obj.ScriptProperty = p_script;
            return true;
        }
    }
}
