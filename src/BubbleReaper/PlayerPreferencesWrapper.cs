using UnityEngine;

namespace BubbleReaper
{
    /// <summary>
    /// The player's progress and settings kept in PlayerPrefs: stars per level, the last played
    /// level, the audio mute flag and whether the player has rated the game. Nothing is cached, so
    /// every read sees the latest write.
    /// </summary>
    public class PlayerPreferencesWrapper
    {
        private const string levelStarsKey = "levelStars_";
        private const string levelSlotCountKey = "levelSlotCount";
        private const string lastPlayedLevelKey = "lastPlayedLevel";
        private const string audioMutedKey = "audioMuted";
        private const string rateUsUsedKey = "rateUsUsed";

        private static PlayerPreferencesWrapper instance;

        public static PlayerPreferencesWrapper getInstance()
        {
            if (instance == null)
            {
                instance = new PlayerPreferencesWrapper();
            }
            return instance;
        }

        public int getLevelStarCount(int level)
        {
            return PlayerPrefs.GetInt(levelStarsKey + level, 0);
        }

        /// <summary>
        /// Callers store only a better result, so the stored value is the level's best. The slot
        /// count grows to cover the level, so the total also counts levels won out of order.
        /// </summary>
        public void setLevelStarCount(int level, int stars)
        {
            PlayerPrefs.SetInt(levelStarsKey + level, stars);
            if (PlayerPrefs.GetInt(levelSlotCountKey, 0) <= level)
            {
                PlayerPrefs.SetInt(levelSlotCountKey, level + 1);
            }
            PlayerPrefs.Save();
        }

        public int getStarTotalCount()
        {
            int total = 0;
            int levelSlotCount = PlayerPrefs.GetInt(levelSlotCountKey, 0);
            for (int level = 0; level < levelSlotCount; level++)
            {
                total += getLevelStarCount(level);
            }
            return total;
        }

        /// <summary>
        /// Index of the first level without a star: level i+1 opens once level i has one.
        /// </summary>
        public int getHighestUnlockedLevel()
        {
            int level = 0;
            while (getLevelStarCount(level) > 0)
            {
                level++;
            }
            return level;
        }

        public void setLastPlayedLevel(int level)
        {
            PlayerPrefs.SetInt(lastPlayedLevelKey, level);
            PlayerPrefs.Save();
        }

        public bool isAudioMuted()
        {
            return PlayerPrefs.GetInt(audioMutedKey, 0) == 1;
        }

        public void setAudioMute(bool muted)
        {
            PlayerPrefs.SetInt(audioMutedKey, muted ? 1 : 0);
            PlayerPrefs.Save();
        }

        public void rateUsRecord()
        {
            PlayerPrefs.SetInt(rateUsUsedKey, 1);
            PlayerPrefs.Save();
        }

        public bool rateUsAlreadyUsed()
        {
            return PlayerPrefs.GetInt(rateUsUsedKey, 0) == 1;
        }
    }
}
