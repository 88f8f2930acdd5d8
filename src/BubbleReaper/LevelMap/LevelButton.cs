using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper.LevelMap
{
    /// <summary>
    /// A level on the map: shows the level number (index + 1) and the best star count, and a click
    /// on the Button on the same object starts the level unless it is locked.
    /// </summary>
    public class LevelButton : MonoBehaviour
    {
        public Text levelText;
        /// <summary>
        /// One object per star, in order; the first starCount of them are shown.
        /// </summary>
        public GameObject[] stars;
        public GameObject lockedIcon;

        private int levelIndex;
        private bool locked;

        public void Awake()
        {
            GetComponent<Button>().onClick.AddListener(onClick);
        }

        public void showLevel(int levelIndex, int starCount, bool locked)
        {
            this.levelIndex = levelIndex;
            this.locked = locked;
            levelText.text = string.Empty + (levelIndex + 1);
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].SetActive(i < starCount);
            }
            lockedIcon.SetActive(locked);
        }

        public int getLevelIndex()
        {
            return levelIndex;
        }

        /// <summary>
        /// A locked level ignores the click.
        /// </summary>
        public void onClick()
        {
            if (!locked)
            {
                OmniController.Instance.viewPlayLevel(levelIndex);
            }
        }
    }
}
