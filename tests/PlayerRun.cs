using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BeltaFen.App;
using BeltaFen.App.Game;
using Player;
using PlayFab;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Runs the game as the player does: its scene builders and its typed commands, with a save file and a PlayFab
    /// server file of the test's own.
    /// </summary>
    public static class PlayerRun
    {
        public static string PrefsFile, ServerFile;

        /// <summary>The main menu's map buttons ("Map 1" … "Map 6").</summary>
        public const string Maps = "Canvas/Map Dialog/Scroll View/Viewport/Content";

        /// <summary>Player 1's aim area, where a drag aims and fires.</summary>
        public const string P1Aim = "Team 1/Player 1/ClickableArea";

        /// <summary>A first start: an empty save file and server, then the scene.</summary>
        public static void Start(string scene)
        {
            PrefsFile = Path.Combine(Path.GetTempPath(), "player-tests-" + Path.GetRandomFileName() + ".json");
            ServerFile = Path.Combine(Path.GetTempPath(), "player-tests-server-" + Path.GetRandomFileName() + ".json");
            // Unity seeds its Random anew on each start; a test starts from one seed, so it plays the same each run.
            typeof(UnityEngine.Random).GetField("rng", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Random(1));
            Restart(scene);
        }

        /// <summary>The player started again on the same save file.</summary>
        public static void Restart(string scene)
        {
            Engine.Reset();
            PlayerPrefs.FilePath = PrefsFile;
            PlayFabClientAPI.FilePath = ServerFile;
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

        /// <summary>
        /// "Level 1-0" with one wind for every turn and no air support unless a test calls it, so a shot's path and the
        /// turn order do not depend on chance (CallOrNot succeeds when a draw of 1..100 is at most Chance).
        /// </summary>
        public static void Level(float wind = 0)
        {
            Start("Level 1-0");
            GameCircle.Instance.LevelSettings.WindDirectionMin = GameCircle.Instance.LevelSettings.WindDirectionMax = wind;
            AirSupport.Instance.Chance = -1;
        }

        /// <summary>The name of the player whose turn it is (null between turns).</summary>
        public static string Current => PlayersTurnBasedController.CurrentPlayer?.Player.name;

        public static Human Human(string name) => Commands.Find("Team 1/" + name).GetComponent<Human>();

        /// <summary>The pooled objects in play whose name starts so (new ones stand at the scene's root, released ones under the pool).</summary>
        public static GameObject[] InPlay(string name)
        {
            var pool = ObjectPoolManager.Instance.transform;
            return Engine.Roots.Concat(Enumerable.Range(0, pool.childCount).Select(i => pool.GetChild(i).gameObject))
                .Where(r => r.activeSelf && r.name.StartsWith(name)).ToArray();
        }

        /// <summary>Frame by frame until the game has done something it does at a known moment (not until a lucky outcome).</summary>
        public static void WaitFor(Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds * 60 && !done(); i++) Do("wait 0.0167");
            Assert.True(done(), "not within " + seconds + " s; turn of " + Current);
        }

        /// <summary>
        /// The level's inspector values a test sets for a short round: no air support, this many runners from
        /// "Start Point" put at x (its place decides where they run: past the wall or into it).
        /// </summary>
        public static void Round(int runners, float startX)
        {
            AirSupport.Instance.Chance = 0;
            GameCircle.Instance.LevelSettings.NumberOfMexican = MexicanController.Instance.TotalMexicans = runners;
            Commands.Find("Mexican Controller/Start Point").transform.position = new Vector3(startX, 0.1f, 0);
        }

        /// <summary>One runner starts behind the wall and crosses; with two green cards in the slot the quota of 2 is met.</summary>
        public static void WinByOneCrossing()
        {
            Round(1, 8);
            DataSlot.Current().GreenCard = 2;
            Do("wait 6.5");
            WaitFor(() => Commands.Find("GUI/WinDialog").activeSelf, 2);
        }

        /// <summary>
        /// The logged account's statistic on the PlayFab stand-in's server, read through its private fields (it has no
        /// members for this, and the game needs none).
        /// </summary>
        public static int? ServerStatistic(string name)
        {
            var account = typeof(PlayFabClientAPI).GetField("current", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var stats = (Dictionary<string, int>)account.GetType().GetField("Statistics").GetValue(account);
            return stats.TryGetValue(name, out var v) ? v : null;
        }
    }
}
