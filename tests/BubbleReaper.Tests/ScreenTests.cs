/*
 * Starts the game and checks the screens around the levels: the map's buttons and locks, the home
 * screen, the back-key chain, the quit panel, audio muting kept across starts, the editor's play
 * and map requests, the ads, and starts with missing data files. Each test calls start(), or
 * passes a setup action that changes preferences or file paths beforehand, and then acts through
 * run(...). Results are read from shown objects, Unity static flags such as requestedScene and
 * quitRequested, and the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BubbleReaper.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace BubbleReaper.Tests
{
    /// <summary>
    /// The start, the map and home screens, the back key, quitting, audio, the editor's requests
    /// and the ads.
    /// </summary>
    public class ScreenTests : GameTest
    {
        static GameObject levelButton(int number)
        {
            // Map buttons are labelled from 1, so levelButton(1) is the button for level index 0.
            return Game.active().First(o => o.name == "LevelButton(Clone)" && o.GetComponentInChildren<Text>().text == "" + number);
        }

        static bool[] parts(GameObject go, params string[] names)
        {
            // Returns whether each named child is active, in the order the names were given.
            return names.Select(n => child(go, n).activeSelf).ToArray();
        }

        [Fact]
        public void startLoadsTheLevelsAndTheMapAndSetsUpDragAndAudio()
        {
            start();
            List<LevelMapItem> items = new CompactStorage(LevelEditorSettings.saveLevelMapFilePath).loadLevelMapItems();

            // The map builds one button or dot for each item of that type in the saved map file.
            Assert.Equal(items.Count(i => i.type == LevelMapItem.types.levelButton), Game.active().Count(o => o.name == "LevelButton(Clone)"));
            Assert.Equal(items.Count(i => i.type == LevelMapItem.types.connectingDot), Game.active().Count(o => o.name == "Dot(Clone)"));
            Assert.Equal(20, EventSystem.current.pixelDragThreshold);
            // Audio starts on, so the button that turns it off is the one shown.
            Assert.True(shows("AudioOff"));
            Assert.False(shows("AudioOn"));
        }

        [Fact]
        public void mapShowsStarsAndLocksAndClosesWhatThePlayScreenOpened()
        {
            start(() => PlayerPreferencesWrapper.getInstance().setLevelStarCount(0, 2));

            // Level 0 holds 2 stars, so button 1 shows Star1 and Star2. Button 2 is unlocked with
            // no stars, and button 3 stays locked.
            Assert.Equal(new[] { true, true, false, false }, parts(levelButton(1), "Star1", "Star2", "Star3", "Locked"));
            Assert.Equal(new[] { false, false }, parts(levelButton(2), "Star1", "Locked"));
            Assert.True(parts(levelButton(3), "Locked")[0]);
            Assert.True(logged("analytics: Screen / LevelMap / -"));

            // Going back to the map from the play screen also closes the pop-up opened there.
            run("click 2", "frames 30", "click LaserLocked", "click MapButton", "frames 30");
            Assert.True(shows("LevelMap"));
            Assert.False(shows("PlayScreen"));
            Assert.False(shows("layer1"));
        }

        [Fact]
        public void aLockedLevelIgnoresItsClick() // error path: a locked level on the map
        {
            start();
            run("click 3", "frames 30");

            Assert.True(shows("LevelMap"));
            Assert.False(shows("PlayScreen"));
        }

        [Fact]
        public void homeButtonShowsTheHomeScreenAndPlayReturnsToTheMap()
        {
            start();
            run("click HomeButton", "frames 30");
            Assert.Equal("Bubble Reaper", text("Title"));
            Assert.False(shows("LevelMap"));

            run("click Play", "frames 30");
            Assert.True(shows("LevelMap"));
            Assert.False(shows("HomeScreen"));
        }

        [Fact]
        public void backKeyClosesAPopUpThenLeavesTheLevelThenTheMap()
        {
            start();
            // Each escape undoes one step: first the pop-up, then the level back to the map, and
            // from the map it requests the menu scene.
            run("click 1", "frames 30", "click LaserLocked", "key escape");
            Assert.False(shows("layer1"));
            Assert.True(shows("PlayScreen"));

            run("key escape", "frames 30");
            Assert.True(shows("LevelMap"));
            Assert.Null(SceneManager.requestedScene);

            run("key escape");
            Assert.Equal("menu", SceneManager.requestedScene);
            Assert.True(logged("SceneManager.LoadScene: menu"));
        }

        [Fact]
        public void backKeyTogglesTheQuitPanelWhoseButtonsCloseOrQuit()
        {
            start();
            // On the home screen, escape opens the quit panel. Cancel hides it without quitting,
            // while Confirm requests the quit.
            run("click HomeButton", "frames 30", "key escape");
            Assert.Equal("Quit the game?", text("Question"));

            run("click QuitCancel");
            Assert.False(shows("QuitPanel"));
            Assert.False(Application.quitRequested);

            run("key escape", "click QuitConfirm");
            Assert.True(Application.quitRequested);
            Assert.True(logged("Application.Quit"));
        }

        [Fact]
        public void audioButtonsMuteAndUnmuteAndTheChoiceIsKept()
        {
            start();
            run("click AudioOff");
            Assert.True(shows("AudioOn"));
            Assert.False(shows("AudioOff"));
            Assert.True(PlayerPreferencesWrapper.getInstance().isAudioMuted());
            // Muting applies to every source on AudioSources, including the one with the guiClick
            // clip.
            Assert.All(find("AudioSources").GetComponents<AudioSource>(), s => Assert.True(s.mute));
            Assert.Contains(find("AudioSources").GetComponents<AudioSource>(), s => s.clip.name == "guiClick");

            // The second start reads the stored choice, so audio comes up muted.
            start();
            Assert.True(shows("AudioOn"));
            Assert.False(AudioWrapper.getInstance().audioEnabled);

            run("click AudioOn");
            Assert.True(shows("AudioOff"));
            Assert.False(PlayerPreferencesWrapper.getInstance().isAudioMuted());
            Assert.All(find("AudioSources").GetComponents<AudioSource>(), s => Assert.False(s.mute));
        }

        [Fact]
        public void editorRequestsOpenALevelAndTheMap()
        {
            start();
            // The level number requested by the editor is the same number that appears in the
            // start log line.
            EditorAdapter.requestPlayLevel(4);
            run("frames 30");
            Assert.True(shows("PlayScreen"));
            Assert.True(logged("analytics: Level / Start / level 4"));

            EditorAdapter.requestLevelMap();
            run("frames 30");
            Assert.True(shows("LevelMap"));
            Assert.False(shows("PlayScreen"));
        }

        [Fact]
        public void adsShowTheBannerAndAnInterstitialOnlyAfterTheGraceUntilRemoved()
        {
            start();
            Assert.True(logged("Ad: banner YOUR_ADMOB_BANNER_ID shown"));

            AdsInstance.ShowAd();
            // Right after start, the interstitial is held back; after 3000 frames the same call
            // shows it.
            Assert.False(logged("Ad: interstitial"));

            run("frames 3000");
            AdsInstance.ShowAd();
            Assert.True(logged("Ad: interstitial YOUR_ADMOB_FLOOR_INTERSTITIAL_ID shown"));

            // Clearing the log makes sure the hidden-banner line comes from RemoveAds.
            log.Clear();
            AdsInstance.RemoveAds();
            Assert.Equal(1, PlayerPrefs.GetInt("RemoveAds"));
            Assert.True(logged("Ad: banner YOUR_ADMOB_BANNER_ID hidden"));
        }

        [Fact]
        public void missingLevelFileGivesNoLevelsAndMissingMapFileStopsTheStart() // error paths
        {
            // A missing level file loads as an empty list rather than failing.
            Assert.Empty(new CompactStorage("missing.bytes").loadLevels());

            start(() => LevelEditorSettings.saveFilePath = "missing.bytes");
            Assert.True(shows("LevelMap"));
            // Without levels the map still shows, but clicking level 1 throws
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => run("click 1"));

            start(() => LevelEditorSettings.saveLevelMapFilePath = "missing.bytes");
            // A missing map file stops the start with FileNotFoundException, so the map never
            // shows.
            Assert.True(logged("Exception: System.IO.FileNotFoundException"));
            Assert.False(shows("LevelMap"));
        }
    }
}
