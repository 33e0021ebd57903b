/*
 * Undoable command that changes a placed object's NameProperty; Execute applies the name given to
 * the constructor and Rollback reapplies the name captured during Execute.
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
    /// Sets a placed object's name. Rollback puts back the name the object had before Execute.
    /// </summary>
    public class LE_CmdChangeName : LE_CmdBase
    {
        #region Properties
        private LE_CmdObjectLink m_object = new LE_CmdObjectLink();
        private string m_name;
        private string m_previous;
        #endregion Properties

        #region Constructor(s)/Destructor(s)
        public LE_CmdChangeName(LE_Object p_object, string p_name)
            : base()
        {
            m_object.Obj = p_object;
            m_name = p_name;
        }
        #endregion
        public override long GetStoredBytes()
        {
            // Constant figure, independent of the actual name lengths.
            return 200;
        }
        public override bool Execute()
        {
            return base.Execute() && Apply(m_name);
        }

        public override bool Rollback()
        {
            return base.Rollback() && Apply(m_previous);
        }

        /// <summary>
        /// Shared by Execute and Rollback; it reads the current name into m_previous before
        /// writing, so after Execute m_previous holds the old name and after Rollback it holds the
        /// executed one, which Execute ignores since it always applies m_name.
        /// </summary>
        private bool Apply(string p_name)
        {
            if(m_object.Obj == null)
            {
                Debug.LogError("LE_CmdChangeName: Execute: could not execute, m_object is null!");
                return false;
            }
            m_previous = m_object.Obj.NameProperty;
            m_object.Obj.NameProperty = p_name;
            return true;
        }
    }
}
