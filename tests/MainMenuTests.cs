/*
 * Drives the Main Menu scene with typed commands and checks what it shows and stores. This covers
 * the score and map buttons read from the save slot, the sound sliders and vibration toggle,
 * whether a map button opens the tutorial or its level, the unlock shortcut, and Exit. Saved state
 * is written through DataSlot, then Restart reopens the menu on the same save file so it reads
 * that state at start. The 0.02 s waits give the menu a frame to build before a click or a tree
 * print.
 */
using System;
using System.IO;
using BeltaFen.App;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>The main menu's jobs through the "Main Menu" scene and the player's commands.</summary>
    public class MainMenuTests
    {
        /// <summary>
        /// Reads a parameter of the menu's audio mixer, in decibels.
        /// </summary>
        static float Mixer(string name)
        {
            Commands.Find("Canvas").GetComponent<MainMenu>().AudioMixer.GetFloat(name, out var db);
            return db;
        }

        [Fact]
        public void StartShowsTheSavedScoreMapIconsCurrentLevelAndTintsCompletedMaps()
        {
            PlayerRun.Start("Main Menu");
            // The values are saved, then the menu restarts on the same file so its start shows
            // them.
            DataSlot.Current().Score = 1234;
            DataSlot.Current().UnlockLevel = 4;
            DataSlot.Save();
            PlayerRun.Restart("Main Menu");

            var output = PlayerRun.Do("wait 0.02", "show", "tree " + Maps);

            Assert.Contains("Canvas/Score: Score: 1234", output);
            // With UnlockLevel 4, Map 1 shows its finished image and a tinted frame, Map 2 carries
            // the current-level marker, and Map 3 has no active marker.
            Assert.Contains("  Map 1 [Button] img=level1-3\n    Frame tint=1,1,0.4\n", output);
            Assert.Contains("  Map 2 [Button] img=level2-1\n    Frame\n    Current Level\n      Text \"5\"\n", output);
            Assert.Contains("  Map 3 [Button] img=level3-0\n    Frame\n    Current Level (inactive)\n", output);
            Assert.Equal(600, Commands.Find(Maps).transform.localPosition.y);   // snapped to Map 2
        }

        [Fact]
        public void SlidersAndVibrationGoToTheMixerAndTheSlotAndComeBackAfterARestart()
        {
            PlayerRun.Start("Main Menu");
            PlayerRun.Do("wait 0.02", "click Canvas/Settings", "wait 0.02",
                "slide Canvas/Settings Dialog/Sound 0.5", "slide Canvas/Settings Dialog/Music 0.25",
                "click Canvas/Settings Dialog/Vibration");
            // A slider value v becomes 20·log10(v) dB, so 0.5 gives about -6.02 dB. Both Sound and
            // UI follow the Sound slider.
            Assert.Equal(20 * Math.Log10(0.5), Mixer("Sound"), 3);
            Assert.Equal(20 * Math.Log10(0.5), Mixer("UI"), 3);

            PlayerRun.Restart("Main Menu");
            var output = PlayerRun.Do("wait 0.02", "tree Canvas/Settings Dialog");

            Assert.Contains("Sound [Slider 0.5]", output);
            Assert.Contains("Music [Slider 0.25]", output);
            Assert.Contains("Vibration [Toggle off]", output);
            // After the restart the mixer is set again from the slot: Music 0.25 gives about
            // -12.04 dB.
            Assert.Equal(20 * Math.Log10(0.25), Mixer("Music"), 3);
        }

        [Fact]
        public void AMapPlaysTheTutorialUntilItWasDoneThenItsLevelWithTheLoader()
        {
            PlayerRun.Start("Main Menu");
            PlayerRun.Do("wait 0.02", "click Canvas/Play", "wait 0.02", "click " + Maps + "/Map 1", "wait 0.05");
            Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);

            PlayerPrefs.SetInt("Tutorial", 1);   // as the tutorial's last task does
            PlayerRun.Restart("Main Menu");
            // On a fresh slot, Map 2 leaves the loader inactive.
            var notReached = PlayerRun.Do("wait 0.02", "click Canvas/Play", "wait 0.02", "click " + Maps + "/Map 2", "tree Canvas/Loader Dialog");
            // At 0.034 s the loader is half full; the next 0.02 s finishes loading Level 1-0.
            var loading = PlayerRun.Do("click " + Maps + "/Map 1", "wait 0.034", "tree Canvas/Loader Dialog");
            PlayerRun.Do("wait 0.02");

            Assert.StartsWith("Loader Dialog (inactive)", notReached);
            Assert.StartsWith("Loader Dialog\n  Loader fill=0.5", loading);
            Assert.Equal("Level 1-0", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheTutorialButtonLoadsTheTutorial()
        {
            PlayerRun.Start("Main Menu");
            PlayerPrefs.SetInt("Tutorial", 1);

            PlayerRun.Do("wait 0.02", "click Canvas/Tutorial", "wait 0.05");

            Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void UnlockLevelSavesLevel18AndTheReloadedMenuShowsEveryMapDone()
        {
            PlayerRun.Start("Main Menu");

            // The tree is printed before the restart, and the saved value of 18 is checked after
            // it.
            var output = PlayerRun.Do("wait 0.02", "click Unlock level", "wait 0.02", "tree " + Maps);

            PlayerRun.Restart("Main Menu");
            Assert.Equal(18, DataSlot.Current().UnlockLevel);
            for (int n = 1; n <= 6; n++)
                Assert.Contains("  Map " + n + " [Button] img=level" + n + "-3\n    Frame tint=1,1,0.4\n", output);
        }

        [Fact]
        public void ExitEndsThePlayer()
        {
            PlayerRun.Start("Main Menu");
            PlayerRun.Do("wait 0.02");

            // Execute returns false for this click, and Engine records the request to quit.
            Assert.False(Commands.Execute("click Canvas/Exit", new StringWriter()));
            Assert.True(Engine.QuitRequested);
        }
    }
}
