// Replacement for the level-editor core's extension points: the delegates that store and fetch a level's bytes.
using System;

namespace LE_LevelEditor.Extensions
{
    public static class LE_ExtensionInterface
    {
        public delegate void SaveDelegate(object p_sender, byte[] p_levelData, byte[] p_levelMeta, int p_removedDuplicatesCount);
        public delegate void LoadDelegate(object p_sender, Action<byte[][]> p_onLoadedCallback, bool p_isReload, string p_levelName);

        public class Slot<T> where T : System.Delegate
        {
            public T Delegate;
        }

        public static readonly Slot<SaveDelegate> Save = new Slot<SaveDelegate>();
        public static readonly Slot<LoadDelegate> Load = new Slot<LoadDelegate>();
    }
}
