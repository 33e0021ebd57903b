/*
 * Abstract base for the editor's undo/redo commands: the constructor stamps each command with
 * Unity's real time since startup and the frame count, exposed read-only through RealTime and
 * Frame.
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
    /// Base command class.
    /// </summary>
    public abstract class LE_CmdBase : UR_CommandBase
	{
		#region Properties

		protected float m_time;
		public float RealTime
		{
			get { return m_time; }
		}

		protected int m_frame;
		public int Frame
		{
			get { return m_frame; }
		}
		
		#endregion Properties

        #region Constructor(s)/Destructor(s)

		// Constructor.
		public LE_CmdBase()
			: base()
		{
			m_time = Time.realtimeSinceStartup;
			m_frame = Time.frameCount;
		}

        #endregion Constructor(s)/Destructor(s)

		/// <summary>
		/// Returns false for every command, so no command is ever merged into the one after it.
		/// </summary>
		public override bool CombineWithNext(UR_ICommand p_nextCmd)
		{
			return false;
		}
    }
}
