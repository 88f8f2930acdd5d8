using System.Collections.Generic;
using UnityEngine;

namespace BubbleReaper.LevelMap
{
    /// <summary>
    /// The level map screen: builds one button per level item and one dot per dot item inside the
    /// container and removes them again when the screen is left.
    /// </summary>
    public class LevelMapController : MonoBehaviour
    {
        public LevelButton levelButtonPrefab;
        public LevelMapDot levelMapDotPrefab;
        /// <summary>
        /// Items are placed at their stored position as local positions of this container, so
        /// LevelMapItem.getMapItemsFromContainer reads the same positions back.
        /// </summary>
        public Transform container;

        private List<GameObject> shownItems = new List<GameObject>();

        /// <summary>
        /// Levels past the highest unlocked one are shown locked. The positions are local to the
        /// container, which is scaled with the screen already, so canvasScale is not applied again.
        /// </summary>
        public void enableController(List<LevelPromise> levels, List<LevelMapItem> items, float canvasScale)
        {
            gameObject.SetActive(true);
            PlayerPreferencesWrapper prefs = PlayerPreferencesWrapper.getInstance();
            int highestUnlockedLevel = prefs.getHighestUnlockedLevel();
            foreach (LevelMapItem item in items)
            {
                if (item.type == LevelMapItem.types.levelButton)
                {
                    LevelButton levelButton = Object.Instantiate(levelButtonPrefab, container);
                    showItem(levelButton.gameObject, item);
                    levelButton.showLevel(item.levelIndex, prefs.getLevelStarCount(item.levelIndex), item.levelIndex > highestUnlockedLevel);
                }
                else
                {
                    showItem(Object.Instantiate(levelMapDotPrefab, container).gameObject, item);
                }
            }
        }

        private void showItem(GameObject itemObject, LevelMapItem item)
        {
            itemObject.transform.localPosition = item.position;
            itemObject.SetActive(true);
            shownItems.Add(itemObject);
        }

        public void disableController()
        {
            foreach (GameObject itemObject in shownItems)
            {
                Destroy(itemObject);
            }
            shownItems.Clear();
            gameObject.SetActive(false);
        }
    }
}
