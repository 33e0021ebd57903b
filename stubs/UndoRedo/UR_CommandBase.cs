// Replacement for the undo/redo package's command base: succeeds by default; subclasses add the work.
namespace UndoRedo
{
    public abstract class UR_CommandBase : UR_ICommand
    {
        public UR_CommandBase()
        {
        }

        public virtual bool Execute()
        {
            return true;
        }

        public virtual bool Rollback()
        {
            return true;
        }

        public virtual long GetStoredBytes()
        {
            return 0;
        }

        public virtual bool CombineWithNext(UR_ICommand p_nextCmd)
        {
            return false;
        }
    }
}
