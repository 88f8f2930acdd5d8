using UnityEngine;

namespace BubbleReaper.LevelMap
{
    /// <summary>
    /// Marks a connecting dot between level buttons on the map; LevelMapItem.getMapItemsFromContainer
    /// reads a child with this component back as a dot.
    /// </summary>
    public class LevelMapDot : MonoBehaviour
    {
    }
}
