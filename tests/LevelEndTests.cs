using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BeltaFen.App;
using BeltaFen.App.Game;
using BeltaFen.PlayFab;
using Player;
using UnityEngine;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>
    /// The end of a level's turns and rounds through the level scenes and the player's
    /// commands: the CPU's turn, the runners, the win and game-over dialogs and the in-game map.
    /// </summary>
    public class LevelEndTests
    {
        const string MapElement = "GUI/Map GUI/Scroll View/Viewport/Content/Map Element";
        static readonly string[] TrumpWeapons = { "Trump Bullet Bazooka", "Trump Bullet Bomb", "Trump Cluster Bomb" };

        static GameObject Donald => Commands.Find("Team 2/Donald");

        static bool HumanTurnWithIcons() =>
            PlayersTurnBasedController.CurrentPlayer?.TeamName == "Human" && Commands.Find("GUI/Icons Holder").activeInHierarchy;

        // Random.Range on ints answering a chosen value, with the bounds it was asked for (the stand-in's generator
        // swapped for the duration of one call of the game's code).
        class Dice : System.Random
        {
            readonly int value;
            public readonly List<(int, int)> Asked = new List<(int, int)>();
            public Dice(int value) { this.value = value; }
            public override int Next(int min, int max) { Asked.Add((min, max)); return value; }
        }

        static T Rolled<T>(Dice dice, Func<T> call)
        {
            var field = typeof(UnityEngine.Random).GetField("rng", BindingFlags.NonPublic | BindingFlags.Static);
            var old = field.GetValue(null);
            field.SetValue(null, dice);
            try { return call(); }
            finally { field.SetValue(null, old); }
        }

        // --- 14: the CPU's turn ---

        [Fact]
        public void AfterAHotPepperTheCpuSkipsInTheWcThenWalksHomeAndShootsATrumpWeaponOnPali()
        {
            PlayerRun.Start("Level 1-0");
            AirSupport.Instance.Chance = 0;
            Commands.Find("Prefabs/Bullet HotPepper").GetComponent<SpecialWeaponSkipTurn>().Probability = 100;
            var donald = Donald;
            var cpu = donald.GetComponent<CPU>();
            var pending = new List<int>();   // SkipTurn left after each CPU turn's move
            GameCircle.Instance.TurnBasedEngine.OnTurnBeginEvent += () =>
            {
                if (PlayersTurnBasedController.CurrentPlayer.TeamName == "CPU") pending.Add(cpu.SkipTurn);
            };
            bool Fired() => Engine.Roots.Any(r => TrumpWeapons.Contains(r.name));

            Do("wait 3.1", "click GUI/Icons Holder/Hotpepper");
            WaitFor(() => donald.transform.parent.name == "Donald Point", 4);
            Assert.Equal(1, GameCircle.WCAnimator.GetInteger("State"));

            // The humans' turns in between end by placing the catapult, the S400, and walking out the moving counter.
            foreach (var icon in new[] { "Catapult", "S400", "Move" })
            {
                int cpuTurns = pending.Count;
                WaitFor(() => pending.Count == cpuTurns + 1 && HumanTurnWithIcons(), 8);
                Assert.False(Fired());
                Do("click GUI/Icons Holder/" + icon);
            }
            WaitFor(Fired, 13);
            var shot = Engine.Roots.First(r => TrumpWeapons.Contains(r.name) && r.activeSelf);

            Assert.Equal(new[] { 3, 2, 1, 0 }, pending);
            Assert.Equal(2, GameCircle.WCAnimator.GetInteger("State"));
            Assert.Equal("Team 2", donald.transform.parent.name);
            Assert.Equal(20f, donald.transform.position.x, 2);
            Assert.True(Commands.Find("Trump Shoot 1").activeSelf);
            Assert.True(shot.GetComponent<Rigidbody2D>().velocity.x < 0);   // toward the humans
        }

        // Pending skips are used before any wall logic; SkipTurn reaching 1 leaves the WC (or eats the tortilla up);
        // below 80 % of the wall the dice (1 to 3) repair on 1 and 2.
        [Theory]
        [InlineData(12, 3, false, 1, "Skip Turn", 2)]
        [InlineData(8, 1, false, 1, "Exit from WC", 0)]
        [InlineData(8, 1, true, 1, "Eat Up Tortilla", 0)]
        [InlineData(8, 0, false, 1, "Shoot", 0)]
        [InlineData(10, 0, false, 1, "Shoot", 0)]
        [InlineData(12, 0, false, 2, "Repair Wall", 0)]
        [InlineData(12, 0, false, 3, "Shoot", 0)]
        public void CpuNextMoveUsesSkipsFirstThenRepairsAWallBelow80PercentInTwoCasesOfThree(int maxPerColumn, int skip, bool tortilla, int dice, string move, int skipAfter)
        {
            PlayerRun.Start("Level 1-0");
            Wall.Instance.MaxBlockLeft = Wall.Instance.MaxBlockRight = maxPerColumn;   // 16 blocks standing: 100, 80 or 67 %
            var cpu = Donald.GetComponent<CPU>();
            cpu.SkipTurn = skip;
            typeof(CPU).GetField("EatTortillaFlag", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cpu, tortilla);
            var roll = new Dice(dice);

            var next = Rolled(roll, () => (string)typeof(CPU).GetMethod("GetNextMove", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cpu, null));

            Assert.Equal(move, next);
            Assert.Equal(skipAfter, cpu.SkipTurn);
            Assert.Equal(skip == 0 && maxPerColumn == 12 ? new[] { (1, 4) } : new (int, int)[0], roll.Asked);
        }

        // The weights 80, 20, 10 give the ranges [0, 80), [80, 100), [100, 110) of one roll below 110.
        [Theory]
        [InlineData(79, "Trump Bullet Bazooka")]
        [InlineData(80, "Trump Bullet Bomb")]
        [InlineData(100, "Trump Cluster Bomb")]
        [InlineData(109, "Trump Cluster Bomb")]
        public void CpuWeaponIsPickedByItsWeightRange(int slot, string weapon)
        {
            PlayerRun.Start("Level 1-0");
            var arsenal = (CPU.CPUWeaponChance)typeof(CPU).GetField("WeaponArsenal", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(Donald.GetComponent<CPU>());
            var roll = new Dice(slot);

            Assert.Equal(weapon, Rolled(roll, arsenal.GetRandom));
            Assert.Equal(new[] { (0, 110) }, roll.Asked);
        }

        // --- 16: runners ---

        // Two runners from "Start Point" at x = 8 (2 s from the border), the second `pause` s after the first; one green card.
        static MexicanController TwoRunnersAndAGreenCard(float pause)
        {
            PlayerRun.Start("Level 1-0");
            Round(2, 8);
            GameCircle.Instance.LevelSettings.PauseBetweenMexicans = pause;
            DataSlot.Current().GreenCard = 1;
            return MexicanController.Instance;
        }

        [Fact]
        public void RunnersCrossForScoreAndDieAtTheWallAndTheRoundIsWonWithTheSlotsGreenCard()
        {
            var controller = TwoRunnersAndAGreenCard(1);

            Do("wait 4.9");
            Assert.Equal(0, controller.TotalCreatedMexicans);
            Do("wait 0.2");                  // 2 s after the start the first one comes, at "Start Point"
            Assert.Equal(8, Commands.Find("Mexican").transform.position.x, 0);
            Commands.Find("Mexican Controller/Start Point").transform.position = new Vector3(0, 0.1f, 0);
            WaitFor(() => controller.TotalMexicansPassBorder == 1, 2);
            var crossed = Do("show");
            WaitFor(() => controller.TotalMexicansDie == 1, 4);
            var dead = Commands.Find("Mexican Dead");
            Assert.True(dead.activeSelf);
            Assert.InRange(dead.transform.position.x, 2.5f, 4);   // at the wall's left column
            var end = Do("wait 0.1", "show");

            Assert.Contains("GUI/Game Info/Col 2/Score: SCORE: 100", crossed);
            Assert.Contains("GUI/Game Info/Col 2/Back/Level Goal: 1", crossed);
            Assert.Contains("GUI/Game Info/Col 2/Back/MexicanDie: 1", end);
            Assert.Contains("GUI/Game Info/Col 2/Back/Total: 0", end);
            Assert.Contains("GUI/WinDialog/Win/Title: LEVEL COMPLETE", end);   // 1 crossed + 1 green card = quota 2
            Assert.DoesNotContain("GAME OVER", end);
        }

        // The round is decided when every runner has left play: the last one dying first does not end it.
        [Fact]
        public void TheRoundWaitsForAnEarlierRunnerStillOnItsWayToTheBorder()
        {
            var controller = TwoRunnersAndAGreenCard(0.2f);
            Do("wait 5.1");   // the first one has come
            Commands.Find("Mexican Controller/Start Point").transform.position = new Vector3(-44, 0.1f, 0);   // the second, on the left border
            WaitFor(() => controller.TotalMexicansDie == 1, 1);
            Assert.Equal(0, controller.TotalMexicansPassBorder);

            WaitFor(() => Commands.Find("GUI/WinDialog").activeSelf, 3);   // 1 crossed + 1 green card = quota 2
            Assert.False(Commands.Find("GUI/GameOverDialog").activeSelf);
        }

        // The S400 stands on the runners' path: one that walks into it (layer 31) dies.
        [Fact]
        public void ARunnerWalkingIntoAPlacedS400Dies()
        {
            PlayerRun.Start("Level 1-0");
            Round(1, -30);
            Do("wait 3.1", "click GUI/Icons Holder/S400");
            WaitFor(() => MexicanController.Instance.TotalMexicansDie == 1, 14);

            Assert.Contains("GUI/Game Info/Col 2/Back/MexicanDie: 1", Do("wait 0.1", "show"));
            Assert.InRange(Commands.Find("Mexican Dead").transform.position.x, -12.5f, -11);   // at the S400's left side
        }

        // --- 22: win dialog ---

        [Theory]
        [InlineData("Level 1-0", 1, "Next")]
        [InlineData("Level 6-2", 18, "Exit")]
        public void WinDialogCountsSavesSubmitsThenNextOpensTheMapOrExitGoesToTheMenu(string scene, int id, string button)
        {
            PlayerRun.Start("Main Menu");
            Do("wait 0.1", "scene " + scene);   // logged in from the menu
            WinByOneCrossing();
            Assert.Equal(0, Time.timeScale);

            var counting = Do("wait 2", "tree GUI/WinDialog/Win");
            var counted = Do("wait 2.3", "tree GUI/WinDialog/Win");

            Assert.Contains("Button (disabled) [Button]", counting);
            Assert.Contains("Saved\n    Total Saved \"2\"", counted);          // 1 crossed + 1 card used
            Assert.Contains("ExtraBonusTxt \"0x300\"", counted);
            Assert.Contains("GreencardNo \"1\"", counted);
            Assert.Contains("Total Score\n    Score \"100\"", counted);
            Assert.Contains("  EarnGreenCard\n", counted);                      // 1 of 1 saved on a first clear
            Assert.Contains("  Button [Button]\n    Text \"" + button + "\"", counted);
            var slot = DataSlot.Current();
            Assert.Equal((100, 2, id), (slot.Score, slot.GreenCard, slot.UnlockLevel));
            Assert.Equal(100, ServerStatistic(AuthManager.Instance.Settings.Leaderboard.StatisticName));

            var after = Do("click GUI/WinDialog/Win/Button", "wait 0.1", "show");
            if (button == "Next")
                Assert.True(Commands.Find("GUI/Map GUI").activeInHierarchy);
            else
            {
                Assert.Equal("Main Menu", Engine.ActiveScene);
                Assert.Contains("Canvas/Score: Score: 100", after);
            }
        }

        // A green card only for more than 80 % saved on a first clear; a replay below the unlocked level saves nothing.
        [Theory]
        [InlineData(0, 5, 4, false, 600, 1)]
        [InlineData(1, 8, 8, false, 1800, 1)]
        [InlineData(3, 8, 8, false, 0, 3)]
        public void WinGivesAGreenCardAndSavesByProgress(int unlocked, int runners, int crossed, bool card, int added, int unlockedAfter)
        {
            PlayerRun.Start("Level 1-0");
            var slot = DataSlot.Current();
            slot.UnlockLevel = unlocked;
            slot.Score = 1000;
            Do("wait 0.1");
            GameCircle.Instance.LevelSettings.NumberOfMexican = runners;
            MexicanController.Instance.TotalMexicansPassBorder = crossed;

            MexicanController.Instance.gameObject.SetActive(false);   // the last runner gone: the round ends
            Do("wait 4.3");

            Assert.Equal(card, Commands.Find("GUI/WinDialog/Win/EarnGreenCard").activeSelf);
            Assert.Equal((1000 + added, card ? 1 : 0, unlockedAfter), (slot.Score, slot.GreenCard, slot.UnlockLevel));
        }

        // --- 23: game over ---

        // One runner runs into the wall: 0 crossed, no green cards, and the round is lost.
        static void LoseByOneIntoTheWall()
        {
            PlayerRun.Start("Level 1-0");
            Round(1, 0);
            Do("wait 8.5");
            WaitFor(() => Commands.Find("GUI/GameOverDialog").activeSelf, 2);
        }

        [Theory]
        [InlineData("Retry", "Level 1-0", "GUI/Intro/Dialog/Intro: LEVEL 1")]
        [InlineData("Main Menu", "Main Menu", "Canvas/Score: Score: 0")]
        public void GameOverDialogRetriesTheLevelOrGoesBackToTheMenu(string button, string scene, string shown)
        {
            LoseByOneIntoTheWall();
            var over = Do("show");

            var after = Do("click GUI/GameOverDialog/" + button, "wait 0.1", "show");

            Assert.Contains("GUI/GameOverDialog/Title: GAME OVER", over);
            Assert.Contains("GUI/Game Info/Col 2/Back/MexicanDie: 1", over);
            Assert.Equal(scene, Engine.ActiveScene);
            Assert.Contains(shown, after);
            Assert.DoesNotContain("GAME OVER", after);
        }

        // With Team_1_Play_First off each death draws the order anew: the CPU drawn first does not turn the loss into a win.
        [Fact]
        public void AllHumansDeadIsGameOverAlsoWhenTheCpuIsDrawnToPlayFirst()
        {
            PlayerRun.Start("Level 1-0");
            Do("wait 3.1");
            GameCircle.Instance.Settings.Team_1_Play_First = false;

            Rolled(new Dice(1), () => { Human("Player 1").DecreaseHealth(100); Human("Player 2").DecreaseHealth(100); return 0; });

            var over = Do("show");
            Assert.Contains("GUI/GameOverDialog/Title: GAME OVER", over);
            Assert.DoesNotContain("LEVEL COMPLETE", over);
        }

        // A lost round leaves timeScale at 0; the menu's animator runs in unscaled time, so its dialogs still open and close.
        [Fact]
        public void AfterALostRoundTheMenusDialogsOpenAndClose()
        {
            LoseByOneIntoTheWall();

            Do("click GUI/GameOverDialog/Main Menu", "wait 1", "click Canvas/Settings", "wait 1");
            Assert.True(Commands.Find("Canvas/Settings Dialog").activeSelf);
            Do("click Canvas/Settings Dialog/Close", "wait 1", "click Canvas/Play", "wait 1");
            Assert.False(Commands.Find("Canvas/Settings Dialog").activeSelf);
            Assert.True(Commands.Find("Canvas/Map Dialog").activeSelf);
            Do("click Canvas/Map Dialog/Close", "wait 1");
            Assert.False(Commands.Find("Canvas/Map Dialog").activeSelf);
        }

        // --- 25: in-game map ---

        [Theory]
        [InlineData("Level 2-0", "  Map 2 img=level2-0\n    Image 1\n    Image 2\n    Image 3\n    Current Level\n      Text \"4\"\n",
            "  Map 2 img=level2-1\n    Image 1\n    Image 2\n    Image 3\n    Current Level\n      Text \"5\"\n    Firework\n", "Level 2-1")]
        [InlineData("Level 1-2", "  Map 1 img=level1-2\n    Image 1\n    Image 2\n    Image 3\n    Current Level\n      Text \"3\"\n",
            "  Map 1 img=level1-3\n    Image 1 tint=1,1,0.4\n    Image 2 tint=1,1,0.4\n    Image 3 tint=1,1,0.4\n    Current Level (inactive)\n      Text \"3\"\n    Firework\n" +
            "  Map 2 img=level2-0\n    Image 1\n    Image 2\n    Image 3\n    Current Level\n      Text \"4\"\n", "Level 2-0")]
        public void InGameMapMarksTheLevelAnimatesToTheNextAndLoadsIt(string scene, string marked, string animated, string next)
        {
            PlayerRun.Start(scene);
            WinByOneCrossing();
            Do("wait 4.3", "click GUI/WinDialog/Win/Button");

            var opened = Do("wait 0.1", "tree " + MapElement);
            var moved = Do("wait 2.6", "tree " + MapElement);
            Assert.Equal(scene, Engine.ActiveScene);
            Do("wait 3");

            Assert.Contains(marked, opened);
            Assert.Contains(animated, moved);
            Assert.Equal(next, Engine.ActiveScene);
        }
    }
}
