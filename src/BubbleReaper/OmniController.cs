/*
 * Main scene controller that owns screen navigation, level data, the level map and global input.
 * Start initializes the purchaser, loads levels and then the map, sets up drag sensitivity and
 * audio, and opens the level map. Each view change goes through switchScreen: the overlay
 * animation runs, and in its callback every screen and pop-up layer is turned off before the
 * target screen is enabled. Each frame, editor requests and the Escape key are handled; pop-ups
 * can turn the Escape handling off. Level map buttons and dots can be rebuilt, refilled or trimmed
 * in memory from editor requests.
 */
using BubbleReaper.AndroidStore;
using BubbleReaper.LevelMap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;

namespace BubbleReaper
{
    public class OmniController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so other scripts can use it once this object has awoken.
        /// </summary>
        public static OmniController Instance;

        public HomeScreenController homeScreenController;
        public PlayLevelController playLevelController;
        public LevelMapController levelMapController;
        public TutorialHelper tutorialHelper;
        public QuitGamePopUp quitGamePopup;

        public ModestPopupManager.PopUpController popUpController;

        public GameObject menuPanel;

        public ScreenSwitchOverlay screenSwitchOverlay;

        public GameObject[] audioEnableButtons;
        public GameObject[] audioDisableButtons;

        /// <summary>
        /// Loaded levels; level indices used by viewPlayLevel and the map index into this list.
        /// </summary>
        private List<LevelPromise> levels;
        /// <summary>
        /// Turned off by pop-ups such as LosePopUp so Escape doesn't navigate away while they are
        /// open.
        /// </summary>
        private bool escapeClickEnabled = true;
        private EditorAdapter editorAdapter = new EditorAdapter();
        /// <summary>
        /// Map entries in display order: level buttons with their connecting dots. The reset
        /// methods edit this list in place.
        /// </summary>
        public List<LevelMapItem> levelMapItems { get; private set; }

        public void viewHomeScreen()
        {
            switchScreen(delegate ()
            {
                homeScreenController.enableController();
            });
        }
        
        public void LoadMainScene()
        {
            SceneManager.LoadScene("menu");
        }

        private void Awake()
        {
            Instance = this;
        }

        public void viewLevelMap()
        {
            switchScreen(delegate ()
            {
                // The map receives both lists and the scale, so it relies on reloadLevels and
                // reloadLevelMap having run.
                levelMapController.enableController(levels, levelMapItems, transform.localScale.x);
                GoogleAnalyticsWrapper.Instance.screenLevelMap(true);
            });
        }

        public void viewPlayLevel(LevelPromise levelToInit, int levelIndex)
        {
            switchScreen(delegate ()
            {
                playLevelController.enableController(levelToInit, levelIndex, transform.localScale.x);
                GoogleAnalyticsWrapper.Instance.recordLevelStart(true, levelIndex);
            });
        }

        /// <summary>
        /// Throws if levelIndex is outside the loaded levels.
        /// </summary>
        public void viewPlayLevel(int levelIndex)
        {
            viewPlayLevel(levels[levelIndex], levelIndex);
        }

        /// <summary>
        /// Turns off every screen, hides tutorial pointers and closes every pop-up layer, so each
        /// switch starts from a blank state.
        /// </summary>
        private void disableAll()
        {
            homeScreenController.disableController();
            playLevelController.disableController();
            levelMapController.disableController();
            tutorialHelper.hideAll();
            popUpController.closeAllPopUpLayers();
            menuPanel.SetActive(false);
        }
        
        /// <summary>
        /// The target is enabled only inside the overlay callback, after disableAll, so a screen
        /// that just opened is never closed by the same switch.
        /// </summary>
        private void switchScreen(Action afterCallback)
        {
            screenSwitchOverlay.startAnimation(delegate()
            {
                disableAll();
                afterCallback();
            });
        }

        /// <summary>
        /// Levels load before the map, and both before viewLevelMap, which passes both to the map
        /// controller.
        /// </summary>
        public void Start()
        {
            BoosterPurchaser.getInstance().init();
            reloadLevels();
            reloadLevelMap();
            setupDragDpi();
            setupAudioButtons(PlayerPreferencesWrapper.getInstance().isAudioMuted());
            viewLevelMap();
        }

        public void Update()
        {
            processEditorRequests();
            processKeyboardInput();
        }

        /// <summary>
        /// Handles at most one of each editor request per frame, clearing each flag before acting
        /// so it isn't repeated next frame. A level load reloads storage first, so edited levels
        /// are played.
        /// </summary>
        private void processEditorRequests()
        {
            if (editorAdapter.isLoadRequested())
            {
                int levelIndex = editorAdapter.getAndClearLevelIndex();
                reloadLevels();
                viewPlayLevel(levels[levelIndex], levelIndex);
            }
            if (editorAdapter.isLevelMapRequested())
            {
                editorAdapter.clearLevelMapRequest();
                viewLevelMap();
            }
            if (editorAdapter.isLevelMapUpdateRequested())
            {
                editorAdapter.clearLevelMapUpdateRequest();
                reloadLevelMap();
                viewLevelMap();
            }
            if (editorAdapter.isLevelMapResetRequested())
            {
                editorAdapter.clearLevelMapResetRequest();
                resetLevelMap();
                viewLevelMap();
            }
            if (editorAdapter.isLevelMapResetFillRequested())
            {
                editorAdapter.clearLevelMapResetFillRequest();
                resetFillLevelMap();
                viewLevelMap();
            }
            // A count of zero or less means no partial reset was requested.
            int resetPartialcount = editorAdapter.getLevelMapResetPartialRequested();
            if (resetPartialcount > 0)
            {
                editorAdapter.clearLevelMapResetPartialRequest();
                resetPartialLevelMap(resetPartialcount);
                viewLevelMap();
            }
        }

        private void processKeyboardInput()
        {
            //keyboard esc
            if (escapeClickEnabled && Input.GetKeyDown(KeyCode.Escape))
            {
                backButtonPressed();
            }
        }

        public void disableEscapeClick()
        {
            escapeClickEnabled = false;
        }

        public void enableEscapeClick()
        {
            escapeClickEnabled = true;
        }

        /// <summary>
        /// Back closes the top pop-up layer first; with none open it goes from play to the level
        /// map, and from the map to the menu scene. Other screens ignore it.
        /// </summary>
        private void backButtonPressed()
        {
            if (popUpController.getOpenedLayerCount() > 0)
            {
                popUpController.closeCurrentPopUpLayer();
                return;
            }

            if (playLevelController.gameObject.activeSelf)
            {
                viewLevelMap();
                return;
            }
            
            if (levelMapController.gameObject.activeSelf)
            {
                LoadMainScene();
                return;
            }
        }

        private void reloadLevels()
        {
            // Level storage is picked through EditorAdapter, while the map always comes from a
            // compact file at the saved path.
            StorageInterface storage = EditorAdapter.getRightLevelStorage();
            levels = storage.loadLevels();
        }

        private void reloadLevelMap()
        {
            StorageInterface storage = new CompactStorage(LevelEditorSettings.saveLevelMapFilePath);
            levelMapItems = storage.loadLevelMapItems();
        }

        private void resetLevelMap()
        {
            levelMapItems = new List<LevelMapItem>();
            // Rebuilds the map from scratch with one button per level, from level 0 upward,
            // starting at y = 100.
            addButtonsToMap(levels.Count, 0, 100);
        }

        /// <summary>
        /// Finds the index of the button that makes the count reach keepLevelItemCount, or of the
        /// last button if there are fewer. Everything from that index to the end is removed. With
        /// no buttons the index stays 0 and the list is emptied.
        /// </summary>
        private void resetPartialLevelMap(int keepLevelItemCount)
        {
            // remove tail
            int levelMapSize = levelMapItems.Count;
            int actualLevelItemCount = 0;
            int tailItemIndex = 0;
            for (int i = 0; i < levelMapSize; i++)
            {
                if (levelMapItems[i].type == LevelMapItem.types.levelButton)
                {
                    tailItemIndex = i;
                    actualLevelItemCount++;
                }
                if (actualLevelItemCount >= keepLevelItemCount)
                {
                    break;
                }
            }

            levelMapItems.RemoveRange(tailItemIndex, levelMapSize - tailItemIndex);
        }

        /// <summary>
        /// Appends buttons for levels not yet on the map, starting three spaces of 42 above the
        /// highest existing button, past its two dots; with no buttons it starts at y = 1.
        /// </summary>
        private void resetFillLevelMap()
        {
            // find last
            int levelMapSize = levelMapItems.Count;
            int actualLevelItemCount = 0;
            float startingY = 0;
            for (int i = 0; i < levelMapSize; i++)
            {
                if (levelMapItems[i].type == LevelMapItem.types.levelButton)
                {
                    actualLevelItemCount++;                    
                    // Keeps the largest button y; since the start is 0, buttons below 0 leave
                    // startingY at 0.
                    startingY = startingY >= levelMapItems[i].position.y ? startingY : levelMapItems[i].position.y;                    
                }
            }
            
            // E.g. 8 levels with 5 buttons, highest at y = 226: 3 buttons are added for levels 5
            // to 7, starting at 226 + 126 = 352.
            addButtonsToMap(levels.Count- actualLevelItemCount, actualLevelItemCount,  startingY + (actualLevelItemCount > 0 ? 3 * 42.0f : 1.0f));
        }

        /// <summary>
        /// Each level adds a button and then two dots, all at x = 270 and 42 apart, so buttons end
        /// up 126 apart. E.g. startingY 100 puts a button at 100, dots at 142 and 184, and the next
        /// button at 226. Levels are numbered from startingLevel upward.
        /// </summary>
        private void addButtonsToMap(int numberOfButtons, int startingLevel, float startingY)
        {
            float levelMapItemsVerticalSpace = 42.0f;
            float levelMapItemsXAxis = 270.0f;

            int actualLevelNumber = startingLevel;
            int yAxisIndex = 0;
            for (int i = 0; i < numberOfButtons; i++)
            {
                levelMapItems.Add(new LevelMapItem(LevelMapItem.types.levelButton, new Vector2(levelMapItemsXAxis, startingY + (yAxisIndex++ * levelMapItemsVerticalSpace)), actualLevelNumber++));
                levelMapItems.Add(new LevelMapItem(LevelMapItem.types.connectingDot, new Vector2(levelMapItemsXAxis, startingY + (yAxisIndex++ * levelMapItemsVerticalSpace))));
                levelMapItems.Add(new LevelMapItem(LevelMapItem.types.connectingDot, new Vector2(levelMapItemsXAxis, startingY + (yAxisIndex++ * levelMapItemsVerticalSpace))));
            }
        }

        public void audioSwitch(bool enable)
        {
            // The mute preference is saved and then applied, so the next Start restores it.
            PlayerPreferencesWrapper.getInstance().setAudioMute(!enable);
            setupAudioButtons(!enable);
        }

        private void setupDragDpi()
        {
            // drag detection based on DPI 
            float referenceDPI = 160.0f;
            int origPixelDragThreshold = EventSystem.current.pixelDragThreshold;
            // The threshold is scaled by screen DPI over 160, e.g. 10 px at 480 DPI becomes 30.
            // Max keeps the original on low-DPI screens or when Screen.dpi reports 0.
            EventSystem.current.pixelDragThreshold = Mathf.Max(origPixelDragThreshold, ((int)(origPixelDragThreshold * Screen.dpi / referenceDPI)));
        }

        private void setupAudioButtons(bool isMuted)
        {
            // While muted, the enable buttons are shown and the disable buttons hidden; when audio
            // is on, this is reversed.
            AudioWrapper.audioSwitch(!isMuted);
            if (isMuted)
            {
                changeButtonsState(audioEnableButtons, true);
                changeButtonsState(audioDisableButtons, false);
            } else
            {
                changeButtonsState(audioEnableButtons, false);
                changeButtonsState(audioDisableButtons, true);
            }
        }

        private void changeButtonsState(GameObject[] objects, bool active)
        {
            foreach (GameObject buttonToUpdate in objects)
            {
                buttonToUpdate.SetActive(active);
            }
        }
    }
}
