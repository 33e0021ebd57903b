// Replacement for the level-editor core's events: the Save/Load button events and their arguments.
using System;

namespace LE_LevelEditor.Events
{
    /// <summary>
    /// Only the save and load events exist here. The editor core also raises events for placed
    /// objects and for terrain.
    /// </summary>
    public static class LE_EventInterface
    {
        public static event EventHandler<LE_SaveEvent> OnSave;
        public static event EventHandler<LE_LoadEvent> OnLoad;

        public static void UnregisterAll()
        {
            OnSave = null;
            OnLoad = null;
        }

        internal static void RaiseSave(object p_sender, LE_SaveEvent p_args)
        {
            if (OnSave != null) OnSave(p_sender, p_args);
        }

        internal static void RaiseLoad(object p_sender, LE_LoadEvent p_args)
        {
            if (OnLoad != null) OnLoad(p_sender, p_args);
        }
    }

    public class LE_SaveEvent : EventArgs
    {
        public byte[] SavedLevelData { get; private set; }
        public byte[] SavedLevelMeta { get; private set; }
        public int RemovedDuplicatesCount { get; private set; }

        public LE_SaveEvent(byte[] p_data, byte[] p_meta, int p_removedDuplicates)
        {
            SavedLevelData = p_data;
            SavedLevelMeta = p_meta;
            RemovedDuplicatesCount = p_removedDuplicates;
        }
    }

    public class LE_LoadEvent : EventArgs
    {
        public Action<byte[]> LoadLevelDataFromBytesCallback { get; private set; }
        public Action<byte[]> LoadLevelMetaFromBytesCallback { get; private set; }

        public LE_LoadEvent(Action<byte[]> p_loadData, Action<byte[]> p_loadMeta)
        {
            LoadLevelDataFromBytesCallback = p_loadData;
            LoadLevelMetaFromBytesCallback = p_loadMeta;
        }
    }
}
