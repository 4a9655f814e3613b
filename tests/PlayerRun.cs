using System.IO;
using System.Reflection;
using Player;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Runs the game as the player does: its scene builders and its typed commands, with a save file of the test's own.
    /// </summary>
    public static class PlayerRun
    {
        public static string PrefsFile;

        /// <summary>A first start: an empty save file, then the scene.</summary>
        public static void Start(string scene)
        {
            PrefsFile = Path.Combine(Path.GetTempPath(), "player-tests-" + Path.GetRandomFileName() + ".json");
            // Unity seeds its Random anew on each start; a test starts from one seed, so it plays the same each run.
            typeof(UnityEngine.Random).GetField("rng", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Random(1));
            Restart(scene);
        }

        /// <summary>The player started again on the same save file.</summary>
        public static void Restart(string scene)
        {
            Engine.Reset();
            PlayerPrefs.FilePath = PrefsFile;
            Engine.SceneBuilder = Scenes.Build;
            Engine.LoadScene(scene);
        }

        /// <summary>Runs the commands and returns what the player printed.</summary>
        public static string Do(params string[] commands)
        {
            var output = new StringWriter();
            foreach (var command in commands)
                Commands.Execute(command, output);
            return output.ToString();
        }
    }
}
