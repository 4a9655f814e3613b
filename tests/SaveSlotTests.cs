/*
 * Checks that Load, given stored slot data that isn't valid, falls back to a default slot with no
 * coins at level 1.
 */
using System.IO;
using BeltaFen.App;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class SaveSlotTests
    {
        public SaveSlotTests()
        {
            // xUnit builds a new instance per test, so each test starts on its own empty prefs
            // file.
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "slot-tests-" + Path.GetRandomFileName() + ".json");
        }

        [Fact]
        public void AStoredSlotThatIsNotValidFallsBackToTheDefault()
        {
            PlayerPrefs.SetInt("current_slot", 1);
            PlayerPrefs.SetString("slot_3_1", "not an encrypted slot");

            DataSlot.Load();

            Assert.Equal(0, DataSlot.Current().Coins);
            Assert.Equal(1, DataSlot.Current().CurrentLevel);
        }
    }
}
