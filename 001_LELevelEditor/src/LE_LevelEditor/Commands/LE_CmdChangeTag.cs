/*
 * Undoable command that sets a placed object's TagProperty, with Rollback restoring the tag
 * captured by the last Execute.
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
    /// Sets a placed object's tag. Rollback puts back the tag the object had before Execute.
    /// </summary>
    public class LE_CmdChangeTag : LE_CmdBase
    {
        #region Properties
        private LE_CmdObjectLink m_object = new LE_CmdObjectLink();
        /// <summary>
        /// Tag written by Execute; m_previous stays null until Apply first runs, so Rollback
        /// depends on a prior Execute to restore a real tag.
        /// </summary>
        private string m_tag;
        private string m_previous;
        #endregion Properties

        #region Constructor(s)/Destructor(s)
        public LE_CmdChangeTag(LE_Object p_object, string p_tag)
            : base()
        {
            m_object.Obj = p_object;
            m_tag = p_tag;
        }
        #endregion
        public override long GetStoredBytes()
        {
            // Constant figure, matching the name command.
            return 200;
        }
        public override bool Execute()
        {
            return base.Execute() && Apply(m_tag);
        }

        public override bool Rollback()
        {
            // Apply runs only after base.Rollback returns true; if the object link is empty, the
            // command logs an error and reports failure.
            return base.Rollback() && Apply(m_previous);
        }

        private bool Apply(string p_tag)
        {
            if(m_object.Obj == null)
            {
                Debug.LogError("LE_CmdChangeTag: Execute: could not execute, m_object is null!");
                return false;
            }
            m_previous = m_object.Obj.TagProperty;
            m_object.Obj.TagProperty = p_tag;
            return true;
        }
    }
}
