/*
 * Drives Level 1-0 through PlayerRun's typed commands and checks the round's timing, the human
 * turn, movement, damage, pause and ammo with fixed wind and no air support. Each test calls
 * Level, which starts from a new save file and server file and reseeds Unity's Random, so a run
 * plays the same every time. Time moves only through "wait" commands, so each assertion is pinned
 * to the seconds summed before it. The 3.1 s opening wait used by most tests lands just after the
 * first human turn begins.
 */
using System.Linq;
using BeltaFen.App;
using BeltaFen.App.Game;
using BeltaFen.App.Game.Players.Components;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>
    /// A level's round and the human turn through "Level 1-0" as the player
    /// builds it and the player's commands.
    /// </summary>
    public class LevelTurnTests
    {
        [Fact]
        public void RoundStartShowsTheIntroThenAfterTheStartDelayTheFirstHumanTurnBeginsWithTheWind()
        {
            // The wind minimum and maximum are both set to 0.5, so the WindDirection check later
            // can expect exactly that value.
            Level(0.5f);
            // At 2.9 s the intro is still up: time scale is 0 and there is no current player.
            var intro = PlayerRun.Do("wait 2.9", "show", "tree Team 1/Player 1/GUI");

            Assert.Contains("GUI/Intro/Dialog/Intro: LEVEL 1\n", intro);
            Assert.Contains("GUI/Intro/Dialog/Saved/Total Saved: 2\n", intro);
            Assert.Contains("GUI/Game Info/Col 2/Score: SCORE: 0\n", intro);
            Assert.Contains("Active Player (inactive)", intro);
            Assert.Null(Current);
            Assert.Equal(0, Time.timeScale);

            // The total is now 4.2 s, which is past the start delay. The turn has begun, time runs
            // at scale 1, and the camera is centred near x = -20.
            var turn = PlayerRun.Do("wait 1.3", "tree Team 1/Player 1/GUI", "tree GUI/Icons Holder/Bazooka");

            Assert.Equal("Player 1", Current);
            Assert.Equal(1, Time.timeScale);
            Assert.Equal(0.5f, GameCircle.Instance.LevelSettings.WindDirection);
            Assert.Contains("  Name \"Pedro\"\n  Active Player\n", turn);
            Assert.Contains("Bazooka [Button]\n  No\n    Txt \"3\"", turn);
            Assert.InRange(Camera.main.transform.position.x, -20.5f, -19.5f);
        }

        [Fact]
        public void ABazookaChosenByItsIconAndFiredByADragExplodesWhereItHitsThenTheTurnPasses()
        {
            Level();
            // Clicking the icon selects the weapon and turns on the current player's aim before
            // any drag.
            PlayerRun.Do("wait 3.1", "click GUI/Icons Holder/Bazooka");
            Assert.True(PlayersTurnBasedController.CurrentPlayer.Components.Aim.Active);

            // Aimed down and forward at low power: the shell lands on the ground between the two humans.
            var fired = PlayerRun.Do("drag " + P1Aim + " -20 1 -20 2.4", "tree GUI/Icons Holder/Bazooka");
            // One shot is spent, so the icon counter falls from 3 to 2 and exactly one bazooka
            // shell is active.
            Assert.Contains("Bazooka [Button]\n  No\n    Txt \"2\"", fired);
            Assert.Single(InPlay("Bullet Bazooka"));

            PlayerRun.Do("wait 0.5");
            // The prefix ends in a space, so only names starting "GroundExplode " count as the
            // blast.
            var blast = Assert.Single(InPlay("GroundExplode "));
            Assert.InRange(blast.transform.position.x, -18.2f, -17.4f);   // out of both humans' reach (1.3)
            Assert.Equal(100, Human("Player 1").Health);
            Assert.Equal(100, Human("Player 2").Health);

            // The turn stays with Player 1 after 1.5 s. The handover waits on the two between-turn
            // delays, which the next 0.6 s covers.
            PlayerRun.Do("wait 1.5");
            Assert.Equal("Player 1", Current);
            PlayerRun.Do("wait 0.6");   // Delay_Between_Turns, then Pause_Between_Turns
            Assert.Equal("Donald", Current);
        }

        [Fact]
        public void MoveShowsTheArrowsAndTheCounterWalksAndJumpsAndTheTurnEndsWhenTheCounterRunsOut()
        {
            Level();
            var p1 = Commands.Find("Team 1/Player 1").transform;
            // The 0.02 s wait gives the movement GUI a frame to appear before the tree is printed.
            var shown = PlayerRun.Do("wait 3.1", "click GUI/Icons Holder/Move", "wait 0.02", "tree GUI/Movement Icons", "tree GUI/Moving Counter");
            Assert.StartsWith("Movement Icons\n  Left\n  Right\n  Jump\nMoving Counter\n", shown);

            // Holding Right for 1 s at 2 units/s takes Player 1 from about -20 to about -18.
            PlayerRun.Do("down GUI/Movement Icons/Right", "wait 1", "up GUI/Movement Icons/Right", "wait 0.1");
            Assert.InRange(p1.position.x, -18.2f, -17.8f);   // 2 units/s
            PlayerRun.Do("down GUI/Movement Icons/Jump", "wait 0.3", "up GUI/Movement Icons/Jump");
            Assert.True(p1.position.y > 0.5f);
            PlayerRun.Do("wait 0.6", "axis Horizontal -1", "wait 0.5", "axis Horizontal 0");
            Assert.InRange(p1.position.x, -19.2f, -18.8f);

            // Counting from the Move click, 0.02 + 1 + 0.1 + 0.3 + 0.6 + 0.5 = 2.52 s have passed.
            // The counter therefore drains with time since the click, whether or not the human
            // moves.
            var counter = PlayerRun.Do("tree GUI/Moving Counter/Holder/Image");
            Assert.Equal("Image fill=0.5\n", counter);   // about 2.5 s of the 5 s used
            // The counter reaches 0, which switches movement off; the handover follows within the
            // next second.
            PlayerRun.Do("wait 2.6");
            Assert.Equal(0, BeltaFen.GUI.Game.MovingCounter.fillAmount);
            Assert.False(Movement.Active);
            Assert.Equal("Player 1", Current);
            PlayerRun.Do("wait 1");
            Assert.Equal("Donald", Current);
        }

        [Fact]
        public void ABlastTakesItsTagsDamageTheBarShrinksAtZeroTheHumanDiesAndWithNoHumanLeftTheRoundIsLost()
        {
            Level();
            Human("Player 1").Health = Human("Player 2").Health = 15;   // one bazooka blast (15)
            // "Enegry" is spelled as the scene names it. The sprite's width is the health bar.
            var bar = Commands.Find("Team 1/Player 1/GUI/Enegry").GetComponent<SpriteRenderer>();

            // Each human shoots at its own feet.
            PlayerRun.Do("wait 3.1", "click GUI/Icons Holder/Bazooka", "drag " + P1Aim + " -20 1 -19 2.4", "wait 1");
            // A 15-damage blast takes 15 health to 0. The bar width drops to 0, Die is set, and
            // Player 1 leaves the turn order at once, before its object is hidden.
            Assert.Equal(0, Human("Player 1").Health);
            Assert.Equal(0, bar.size.x);
            Assert.True(Commands.Find("Team 1/Player 1").GetComponent<Animator>().GetBool("Die"));
            Assert.Equal(new[] { "Player 2", "Donald" }, PlayersTurnBasedController.PlayerOrderList.Players.Select(p => p.Player.name));

            PlayerRun.Do("wait 1.8");   // Delay_Between_Turns, Pause_Between_Turns and the 0.5 s the death adds
            Assert.False(Commands.Find("Team 1/Player 1").activeSelf);
            Assert.Equal("Player 2", Current);

            // Player 2 fires at its own feet near x = -15. With no human left alive, the round
            // ends in GAME OVER and time stops.
            var over = PlayerRun.Do("click GUI/Icons Holder/Bazooka", "drag Team 1/Player 2/ClickableArea -15 1 -14 2.4", "wait 0.2", "show");
            Assert.Equal(0, Human("Player 2").Health);
            Assert.Contains("GUI/GameOverDialog/Title: GAME OVER\n", over);
            Assert.Equal(0, Time.timeScale);
        }

        [Fact]
        public void ATurnWithoutAShotEndsAfterFortySeconds()
        {
            Level();
            // The total is 42.6 s, just short of the 40 s turn timer plus delays counted from the
            // turn's start; the next 1.6 s crosses that point.
            PlayerRun.Do("wait 3.1", "wait 39.5");
            Assert.Equal("Player 1", Current);
            PlayerRun.Do("wait 1.6");   // then Pause_Between_Turns
            Assert.Equal("Donald", Current);
        }

        // Movement's state is static: a walk left by loading the next level must not end that level's first turn.
        [Fact]
        public void AWalkLeftByLoadingTheNextLevelDoesNotEndItsFirstTurn()
        {
            Level();
            // Move is clicked in Level 1-0, then Level 1-1 loads without the walk ever ending.
            PlayerRun.Do("wait 3.1", "click GUI/Icons Holder/Move", "scene Level 1-1", "wait 3.1");
            Assert.Equal("Player 1", Current);
            // Six seconds is longer than the 5 s movement counter, yet the first turn of Level 1-1
            // is still running.
            PlayerRun.Do("wait 6");
            Assert.Equal("Player 1", Current);
        }

        [Fact]
        public void PauseFreezesTheFlyingShellAndResumeLetsItGoOn()
        {
            Level();
            // A long, low drag leaves the shell still in flight when Pause is clicked.
            PlayerRun.Do("wait 3.1", "click GUI/Icons Holder/Bazooka", "drag " + P1Aim + " -20 1 -23 0.2");
            var shell = Assert.Single(InPlay("Bullet Bazooka")).transform;

            var paused = PlayerRun.Do("click GUI/Pause Button", "tree GUI/Pause");
            // The position is read after the pause, so the 1 s wait must leave it unchanged at
            // time scale 0.
            Vector3 at = shell.position;
            PlayerRun.Do("wait 1");
            Assert.StartsWith("Pause\n", paused);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(at, shell.position);

            var resumed = PlayerRun.Do("click GUI/Pause/Resume", "wait 0.1", "tree GUI/Pause");
            Assert.StartsWith("Pause (inactive)\n", resumed);
            Assert.Equal(1, Time.timeScale);
            Assert.True(shell.position.x > at.x + 1);
        }

        // Human.Shoot and Equipment: PEACH never runs out, PINGPONG is spent but never saved, BAZOOKA/BOMB/
        // CLUSTERBOMB are saved in the slot only while the slot holds at least what is left, and a weapon that
        // has run out falls back to PEACH (SelectedWeapon).
        [Theory]
        [InlineData(WeaponDefine.PEACH, 0, -1, "Bullet Peach", -1, 0)]
        [InlineData(WeaponDefine.PINGPONG, 0, 1, "Bullet PingPong", 0, 0)]
        [InlineData(WeaponDefine.BAZOOKA, 0, 3, "Bullet Bazooka", 2, 0)]
        [InlineData(WeaponDefine.BAZOOKA, 3, 3, "Bullet Bazooka", 2, 2)]
        [InlineData(WeaponDefine.BOMB, 2, 2, "Bullet Bomb", 1, 1)]
        [InlineData(WeaponDefine.CLUSTERBOMB, 1, 1, "Cluster Bomb", 0, 0)]
        [InlineData(WeaponDefine.BOMB, 0, 0, "Bullet Peach", 0, 0)]
        public void AShotSpendsAndSavesAmmoAsTheWeaponsRuleSays(WeaponDefine weapon, int inSlot, int left, string fired, int leftAfter, int inSlotAfter)
        {
            Level();
            PlayerRun.Do("wait 3.1", "click GUI/Icons Holder/Peach");
            // If the slot has no entry for this weapon, nothing is set and the final check reads
            // it as 0.
            var slot = DataSlot.Current().WeaponArsenal.Find(w => w.Name == weapon);
            if (slot != null) slot.Amount = inSlot;
            PlayersTurnBasedController.Team1Equipment.Get(weapon).Amount = left;
            PlayersTurnBasedController.CurrentPlayer.Components.Human.SendCMD(BeltaFen.App.Human.HumanCommands.SELECT_WEAPON, weapon);

            // Every row uses the same drag; only the name prefix of the fired object differs.
            PlayerRun.Do("drag " + P1Aim + " -20 1 -23 0.2");

            Assert.Single(InPlay(fired));
            Assert.Equal(leftAfter, PlayersTurnBasedController.Team1Equipment.Get(weapon).Amount);
            DataSlot.Load();   // what the save file holds
            // BAZOOKA with slot 3 and stock 3 ends at 2 and 2, because 3 is at least the 2 left.
            // With slot 0, the stock still drops to 2 but the slot stays 0. BOMB with stock 0
            // fires Peach instead.
            Assert.Equal(inSlotAfter, DataSlot.Current().WeaponArsenal.Find(w => w.Name == weapon)?.Amount ?? 0);
        }

        [Fact]
        public void TheTimerDoesNotEndTheTurnWhileTheAimIsHeld()
        {
            Level();
            PlayerRun.Do("wait 3.1", "click GUI/Icons Holder/Bazooka");
            var aim = PlayersTurnBasedController.CurrentPlayer.Components.Aim;
            // The press is built at the screen point of world (-20, 1) and passed straight to the
            // aim's handlers, so no pointer-up follows.
            var press = new PointerEventData(EventSystem.current) { position = Camera.main.WorldToScreenPoint(new Vector3(-20, 1, 0)) };
            aim.OnPointerDown(press);
            aim.OnBeginDrag(press);   // as the player's drag begins; never released

            // 42 s is longer than the 40 s turn timer, but the held aim keeps the turn with Player
            // 1.
            PlayerRun.Do("wait 42");
            Assert.Equal("Player 1", Current);
            Assert.True(VirtualAimController.Instance.IsActive);
        }
    }
}
