/*
 * Describes one item on the level map, either a level button with its level index or a connecting
 * dot, and builds such items from a container's children.
 */
using System.Collections.Generic; 
using UnityEngine; 
using BubbleReaper.LevelMap; 

namespace BubbleReaper
{
public class LevelMapItem
{
    public Vector2 position;
    /// <summary>
    /// Items are saved as this enum's int value, so reordering the members changes how existing
    /// saved files read back.
    /// </summary>
    public enum types : int
    {
        levelButton,
        connectingDot
    };
    public types type;
    public int levelIndex;

    public LevelMapItem (types type, Vector2 position)
    {
        this.type = type;
        this.position = position;
    }
    public LevelMapItem (types type, Vector2 position, int levelIndex)
    {
        this.type = type;
        this.position = position;
        this.levelIndex = levelIndex;
    }
    public static List<LevelMapItem> getMapItemsFromContainer (GameObject container)
    {
        List<LevelMapItem> mapItems = new List<LevelMapItem>();
        // Only direct children are visited: a LevelButton takes precedence over a LevelMapDot,
        // children with neither are skipped, and the z of localPosition is dropped.
        foreach (Transform item in container.transform) {
            LevelButton levelButton = item.gameObject.GetComponent<LevelButton>();
            if (levelButton != null) {
                mapItems.Add(new LevelMapItem(types.levelButton, item.transform.localPosition, levelButton.getLevelIndex()));
            } else if (item.gameObject.GetComponent<LevelMapDot>()) {
                mapItems.Add(new LevelMapItem(types.connectingDot, item.transform.localPosition));
            }
        }
        return mapItems;
    }
}
}
