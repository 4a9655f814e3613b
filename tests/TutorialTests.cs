/*
 * Drives the tutorial with PlayerRun's scripted commands (clicks, drags, mouse steps, waits, and
 * show or tree dumps) and asserts on the dumped text, the active scene, the task manager's current
 * task, and the panel's hole and soft mask. Steps run in order on one live scene, so each
 * assertion depends on the waits before it.
 */
using BeltaFen.App;
using BeltaFen.App.Game;
using BeltaFen.GUI.TutorialSystem;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>The guided tutorial through the "Tutorial" scene and the player's commands.</summary>
    public class TutorialTests
    {
        /// <summary>
        /// Path prefix of Vlad's balloon text in show output; the balloon's corner, such as Up
        /// Right, and then Text follow it.
        /// </summary>
        const string Says = "Tutorial/Vlad/Talk Balloon/";
        /// <summary>
        /// P1Aim and Maps come from the static using of PlayerRun.
        /// </summary>
        const string Fire = "drag " + P1Aim + " -20 1 -24 -1";

        /// <summary>
        /// Read anew on each use, so it follows the Tutorial of the scene started last.
        /// </summary>
        static TaskManager Tasks => Tutorial.Instance.TaskManager;

        [Fact]
        public void TheFlowRunsByClicksAndGameEventsToLevel1AndThenTheMapSkipsIt()
        {
            PlayerRun.Start("Main Menu");
            PlayerRun.Do("wait 0.02", "click Canvas/Play", "wait 0.02", "click " + Maps + "/Map 1", "wait 0.05");
            // The first play of Map 1 opens the tutorial rather than the level.
            Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
            // Independent of chance: no plane between the turns, and Trump's answer (at times a cluster bomb that
            // takes all of the lone fighter's health) does not end the round.
            AirSupport.Instance.Chance = -1;
            // Team 1/Player 1 is Pedro.
            Commands.Find("Team 1/Player 1").GetComponent<Human>().Indestructible = true;

            // At 0.3 s the balloon is still typing, so only the start of the sentence shows; a
            // second later it is all out.
            var typing = PlayerRun.Do("wait 0.3", "show");
            var said = PlayerRun.Do("wait 1", "show");
            // Two panel clicks, each after the sentence is out, pass two click tasks and reach the
            // bazooka prompt.
            var bazooka = PlayerRun.Do("click Tutorial/Panel", "wait 1", "click Tutorial/Panel", "wait 1", "show");
            // The drag's begin finishes SELECT BAZOOKA; the shot, the CPU's turn and the human's again follow.
            var pan = PlayerRun.Do("click GUI/Icons Holder/Bazooka", Fire, "wait 14", "show");
            // Press, move and release on the screen make the drag that finishes the pan task.
            var panned = PlayerRun.Do("mouse down -20 2", "mouse move -10 2", "mouse up 0 2", "wait 3", "show");
            var aimed = PlayerRun.Do("click Tutorial/Panel", "wait 1", "click GUI/Icons Holder/Bazooka", Fire, "wait 5", "show");
            var end = PlayerRun.Do("click Tutorial/Panel", "wait 1", "show", "tree Mexican");

            Assert.Contains(Says + "Up Right/Text: Mexicans run", typing);
            Assert.DoesNotContain("over the wall!", typing);
            Assert.Contains(Says + "Up Right/Text: Mexicans run right, to the border. Get them over the wall!", said);
            Assert.Contains(Says + "Up Left/Text: Tap the bazooka, then drag back from Pedro and let go.", bazooka);
            Assert.Contains(Says + "Up Right/Text: Boom! When your turn is back, drag the screen to look around.", pan);
            Assert.Contains(Says + "Bottom Right/Text: Nice view. Your weapons are ready again.", panned);
            Assert.Contains(Says + "Bottom Left/Text: Now and then a plane drops a crate. Grab it!", aimed);
            Assert.Contains(Says + "Up Right/Text: That's all. Now save the Mexicans!", end);
            // Cuts the dump at the first "Mexican (" so the marker right after the name can be
            // checked.
            Assert.StartsWith("Mexican (inactive)", end.Substring(end.IndexOf("Mexican (")));

            // Clicking the last balloon ends the tutorial and loads Level 1-0.
            PlayerRun.Do("click Tutorial/Panel", "wait 0.05");
            Assert.Equal("Level 1-0", SceneManager.GetActiveScene().name);

            // After a restart, the same clicks on Map 1 go straight to Level 1-0, so the finished
            // tutorial is kept.
            PlayerRun.Restart("Main Menu");
            PlayerRun.Do("wait 0.02", "click Canvas/Play", "wait 0.02", "click " + Maps + "/Map 1", "wait 0.05");
            Assert.Equal("Level 1-0", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void APanelClickFinishesOnlyAClickTaskThatVladHasSaidOut()
        {
            PlayerRun.Start("Tutorial");

            PlayerRun.Do("wait 0.2", "click Tutorial/Panel", "wait 1");
            Assert.Equal("ARROW", Tasks.CurrentTask.Name);   // the click came while Vlad was typing
            // Still WAITING a second later: the early click was dropped, not held until the text
            // was out.
            Assert.Equal(TaskProgress.WAITING, Tasks.CurrentTask.TaskProgress);

            // The first two clicks pass the same two click tasks as the flow test; the third, 1.2
            // s on, falls on SELECT BAZOOKA.
            PlayerRun.Do("click Tutorial/Panel", "wait 1", "click Tutorial/Panel", "wait 1.2", "click Tutorial/Panel", "wait 0.1");
            Assert.Equal("SELECT BAZOOKA", Tasks.CurrentTask.Name);   // said out, but finished by the drag only
            Assert.Equal(TaskProgress.WAITING, Tasks.CurrentTask.TaskProgress);
        }

        [Fact]
        public void TheHoleGoesOverTheTaskFocusMovingTheCameraAndHidesForATaskWithNone()
        {
            PlayerRun.Start("Tutorial");
            var hole = Commands.Find("Tutorial/Panel/Hole").transform;
            var mask = Commands.Find("Tutorial/Panel").GetComponent<SoftMaskScript>();
            // Screen point just above a focus object; the lift differs per focus, 2.5 for the wall
            // and 0.8 for Pedro.
            Vector2 Over(string focus, float up) => Camera.main.WorldToScreenPoint(Commands.Find(focus).transform.position + new Vector3(0, up, 0));

            PlayerRun.Do("wait 0.2");
            Assert.Equal(4.5f, Camera.main.transform.position.x, 3);   // the wall
            Assert.Equal(Over("Wall", 2.5f), (Vector2)hole.position);
            // A CutOff of 0 while the task has a focus.
            Assert.Equal(0, mask.CutOff);

            PlayerRun.Do("wait 1", "click Tutorial/Panel", "wait 0.2");
            Assert.Equal(-20, Camera.main.transform.position.x, 3);   // Pedro
            Assert.Equal(Over("Team 1/Player 1", 0.8f), (Vector2)hole.position);

            // The same clicks and shot as the flow test reach MOVE SCREEN right after the drag.
            PlayerRun.Do("wait 1", "click Tutorial/Panel", "wait 1", "click GUI/Icons Holder/Bazooka", Fire);
            Assert.Equal("MOVE SCREEN", Tasks.CurrentTask.Name);
            // MOVE SCREEN has no focus, and CutOff 1 hides the hole.
            Assert.Equal(1, mask.CutOff);
        }
    }
}
