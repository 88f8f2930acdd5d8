/*
 * Passes requests from editor tools to the running game through static state. Static request
 * methods set a flag or value, and the game polls an instance with the is/get methods and clears
 * each request after acting on it. The level to play and the partial reset count use -1 to mean no
 * request. getAndClearLevelIndex reads and clears in one call, so a level load is taken only once.
 */
using UnityEngine;

namespace BubbleReaper
{
    public class EditorAdapter
    {
        /// <summary>
        /// Sentinel for the integer requests, so -1 itself cannot be requested as a level index or
        /// item count.
        /// </summary>
        const int notRequested = -1;

        /// <summary>
        /// Static, so requests set by the static methods are seen by any instance that polls them.
        /// </summary>
        static bool mapLevelRequested = false;
        static bool levelMapUpdateRequested = false;
        static bool levelMapResetRequested = false;
        static bool levelMapResetFillRequested = false;
        static int levelMapResetPartialRequested = notRequested;
        static int editorRequestedLevel = notRequested;



        /// <summary>
        /// Every request method calls this, but it has no body, so requests only set state.
        /// </summary>
        static void
        ensureFrontendRunning()
        {
            // nothing
        }


        public bool
        isLoadRequested()
        {
             return !(editorRequestedLevel == notRequested);
        }


        public int
        getAndClearLevelIndex()
        {
            int lvlInd = editorRequestedLevel;

            editorRequestedLevel = notRequested;

            return lvlInd;
        }


        public static void
        requestPlayLevel(int levelIndex)
        {
            ensureFrontendRunning();
            editorRequestedLevel = levelIndex;
        }


        public bool
        isLevelMapRequested()
        {
            return mapLevelRequested;
        }


        public static void
        requestLevelMap()
        {
            mapLevelRequested = true;
            ensureFrontendRunning();
        }


        public void
        clearLevelMapRequest()
        {
            mapLevelRequested = false;
        }


        public bool
        isLevelMapUpdateRequested()
        {
            return levelMapUpdateRequested;
        }


        public static void
        requestLevelMapUpdate()
        {
            levelMapUpdateRequested = true;
            ensureFrontendRunning();
        }


        public void
        clearLevelMapUpdateRequest()
        {
            levelMapUpdateRequested = false;
        }


        public bool
        isLevelMapResetRequested()
        {
            return levelMapResetRequested;
        }


        public static void
        requestLevelMapReset()
        {
            levelMapResetRequested = true;
            ensureFrontendRunning();
        }


        public void
        clearLevelMapResetRequest()
        {
            levelMapResetRequested = false;
        }


        public bool
        isLevelMapResetFillRequested()
        {
            return levelMapResetFillRequested;
        }


        public static void
        requestLevelMapResetFill()
        {
            levelMapResetFillRequested = true;
            ensureFrontendRunning();
        }


        public void
        clearLevelMapResetFillRequest()
        {
            levelMapResetFillRequested = false;
        }


        public int
        getLevelMapResetPartialRequested()
        {
            return levelMapResetPartialRequested;
        }


        public static void
        requestLevelMapResetPartial(int keepLevelItemCount)
        {
            // The count is stored as given; getLevelMapResetPartialRequested returns -1 while
            // nothing is pending.
            levelMapResetPartialRequested = keepLevelItemCount;
            ensureFrontendRunning();
        }


        public void
        clearLevelMapResetPartialRequest()
        {
            levelMapResetPartialRequested = notRequested;
        }


        public static CompactStorage
        getRightLevelStorage()
        {
            // Each call creates a new CompactStorage on LevelEditorSettings.saveFilePath.
            return new CompactStorage(LevelEditorSettings.saveFilePath);
        }
    }
}
