using System.Collections.Generic;

namespace BubbleReaper
{
/// <summary>
/// Saves and loads the level list and the level map items.
/// </summary>
public interface StorageInterface
{
    void saveLevels (List<LevelPromise> levels);
    List<LevelPromise> loadLevels ();
    void saveLevelMap (List<LevelMapItem> levelMapItems);
    List<LevelMapItem> loadLevelMapItems ();
}
}
