using System;

namespace BubbleReaper.LevelMap.WorldLockManager
{
    /// <summary>
    /// Element of the inspector array LevelEditorSettings.worldLocks; nothing reads its entries yet.
    /// </summary>
    [Serializable]
    public class WorldLock
    {
    }
}
