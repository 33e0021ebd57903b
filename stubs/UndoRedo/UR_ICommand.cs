// Replacement for the undo/redo package's command interface: what a command can do and report.
namespace UndoRedo
{
    public interface UR_ICommand
    {
        bool Execute();
        bool Rollback();
        long GetStoredBytes();
        bool CombineWithNext(UR_ICommand p_nextCmd);
    }
}
