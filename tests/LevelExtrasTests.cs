using System;
using System.Linq;
using BeltaFen;
using BeltaFen.App;
using BeltaFen.App.Game;
using BeltaFen.App.Game.Props;
using Player;
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>
    /// A level's extras through "Level 1-0" as the player builds it and the
    /// player's commands: special weapons, wall blocks, air support and crates, coins, camera, barbed wire, clouds.
    /// </summary>
    public class LevelExtrasTests
    {
        const string AtTheWallBase = "drag " + P1Aim + " -20 1 -23 0.2";   // a bazooka without wind hits the wall low

        static T Prefab<T>(string name) where T : Component => Commands.Find("Prefabs/" + name).GetComponent<T>();

        static int Saved(WeaponDefine weapon)
        {
            DataSlot.Load();   // what the save file holds
            return DataSlot.Current().WeaponArsenal.Find(w => w.Name == weapon).Amount;
        }

        // Donald's cluster bomb can kill a human, which would change the turn order a test waits through.
        static void HumansUnhurt() => Human("Player 1").Indestructible = Human("Player 2").Indestructible = true;

        // --- 13: special weapons ---

        [Fact]
        public void TheCatapultStandsAtItsPlaceLaunchesTheRunnerThatBoardsItAndIsDestroyedAfterMaxUse()
        {
            Level();
            Prefab<Catapult>("Catapult").MaxUse = 1;
            Prefab<ConstantForce2D>("Mexican").force = new Vector2(4, 0);   // a quicker runner, at the catapult sooner
            PlayersTurnBasedController.Team1Equipment.Get(WeaponDefine.CATAPULT).Amount = 2;

            var placed = Do("wait 3.1", "click GUI/Icons Holder/Catapult", "wait 1.1", "tree GameCircle/Catapult Position", "tree GUI/Icons Holder/Catapult");
            Assert.StartsWith("Catapult Position\n  Catapult\n", placed);
            Assert.Contains("    Txt \"1\"", placed);
            Assert.Equal(1, Saved(WeaponDefine.CATAPULT));
            Do("wait 1");
            Assert.Equal("Donald", Current);   // placing it was the turn

            var point = Commands.Find("GameCircle/Catapult Position/Catapult/Boarding Point").transform;
            WaitFor(() => point.childCount == 1, 8);
            var rider = point.GetChild(0);
            Assert.Equal("Mexican", rider.name);

            WaitFor(() => MexicanController.Instance.TotalMexicansPassBorder == 1, 4);   // launched over the wall
            Assert.Equal(0, point.childCount);
            var gone = Do("wait 0.5", "tree GameCircle/Catapult Position");
            Assert.Equal("Catapult Position\n", gone);   // back in the pool

            WaitFor(() => Current == "Player 1" || Current == "Player 2", 12);
            Assert.StartsWith("Catapult [Button]\n", Do("tree GUI/Icons Holder/Catapult"));   // one catapult left
        }

        [Fact]
        public void TheS400ShootsDownTheCpusShotAboveItAndIsDestroyedAfterMaxUse()
        {
            Level();
            var s400 = Commands.Find("GameCircle/S400 Position/S400");
            s400.GetComponent<S400>().MaxUse = 1;
            var rocket = s400.transform.Find("Rocket").gameObject;

            var placed = Do("wait 3.1", "click GUI/Icons Holder/S400", "wait 1.1", "tree GameCircle/S400 Position", "tree GUI/Icons Holder/S400");
            Assert.StartsWith("S400 Position\n  S400\n    Rocket (inactive)\n", placed);
            Assert.Contains("    Txt \"0\"", placed);
            Assert.Equal(0, Saved(WeaponDefine.S400));

            WaitFor(() => rocket.activeSelf, 6);   // the radar saw a "Tramp's Weapon" shot during Donald's turn
            Assert.Equal("Donald", Current);
            WaitFor(() => !rocket.activeSelf && InPlay("AirExplode ").Length > 0, 1);   // the shot blew up in the air, whatever its fuse
            Assert.InRange(InPlay("AirExplode ")[0].transform.position.x, -19f, -8f);

            var destroyed = Do("wait 1.8", "tree GameCircle/S400 Position");
            Assert.StartsWith("S400 Position\n  S400 (inactive)\n    Rocket (inactive)\n    0 (inactive)\n    1 (inactive)\n", destroyed);
            Assert.Empty(Engine.Roots.Where(r => r.activeSelf && r.tag.StartsWith("Tramp's Weapon")));
            Assert.Equal(100, Human("Player 1").Health);
            Assert.Equal(100, Human("Player 2").Health);
        }

        // The radar's rocket (layer 25) downs a Trump cluster bomb whose fuse its first bounce started: it explodes once, no burst follows.
        [Fact]
        public void ACpuClusterBombDownedByTheS400AfterItsBounceExplodesWithoutABurst()
        {
            Level();
            HumansUnhurt();
            Do("wait 3.1", "click GUI/Icons Holder/S400");
            WaitFor(() => Current == "Player 2", 15);
            var shell = ObjectPoolManager.Instance.Acquire("Trump Cluster Bomb", new Vector3(-8, 3, 0), Quaternion.identity).transform;   // as Donald's shot
            Do("wait 1");   // bounced: the 2 s fuse runs

            Commands.Find("GameCircle/S400 Position/S400").GetComponent<S400>().PrepairForShoot(shell.Find("Engine").gameObject);   // as the radar does
            WaitFor(() => shell.Find("Damage Area").gameObject.activeSelf, 1);
            Do("wait 0.1");
            Assert.False(shell.Find("Explosion").gameObject.activeSelf);
            Assert.False(shell.Find("Engine/Bullet 1/Tail").gameObject.activeSelf);
        }

        // SpecialWeaponSkipTurn: a hit (Probability 100) makes Donald eat (a pepper sends him to the WC for 4 turns,
        // a tortilla keeps him 2), a miss (-1) ends the turn; the next human turn keeps both icons off while he skips.
        [Theory]
        [InlineData("Hotpepper", "Bullet HotPepper", 100, 4, "Donald Point", true)]
        [InlineData("Tortilla", "Bullet Tortila", 100, 2, "Team 2", true)]
        [InlineData("Tortilla", "Bullet Tortila", -1, 0, "Team 2", false)]
        public void HotPepperAndTortillaFlyToDonaldAHitMakesHimEatAndSkipAMissEndsTheTurn(string icon, string prefab, int probability, int skip, string donaldUnder, bool iconsOff)
        {
            Level();
            Prefab<SpecialWeaponSkipTurn>(prefab).Probability = probability;
            HumansUnhurt();
            var donald = Commands.Find("Team 2/Donald");

            var thrown = Do("wait 3.1", "click GUI/Icons Holder/" + icon, "tree GUI/Icons Holder/" + icon);
            Assert.Contains("    Txt \"0\"", thrown);
            Assert.Single(InPlay(prefab));
            Assert.Equal(0, Saved(icon == "Hotpepper" ? WeaponDefine.HOTPEPPER : WeaponDefine.TORTILLA));

            Do("wait 2.1");   // the flight (Speed, in seconds)
            Assert.Equal(skip, donald.GetComponent<CPU>().SkipTurn);
            WaitFor(() => Current == "Player 2", 15);
            Assert.Equal(donaldUnder, donald.transform.parent.name);
            Assert.Equal(donaldUnder == "Donald Point" ? 26 : 20, donald.transform.position.x, 1);

            var icons = Do("tree GUI/Icons Holder/Hotpepper", "tree GUI/Icons Holder/Tortilla");
            Assert.Contains(iconsOff ? "Hotpepper (disabled) [Button]" : "Hotpepper [Button]", icons);
            Assert.Contains("Tortilla (disabled) [Button]", icons);
        }

        [Fact]
        public void TheMadDonkeyRunsFromTheStartKicksTheWallAndEndsTheTurnAtTheNextBorder()
        {
            Level();
            Prefab<ConstantForce2D>("Mad Donkey").force = new Vector2(8, 0);   // a quicker donkey
            var sent = Do("wait 3.1", "click GUI/Icons Holder/Maddonkey", "wait 0.1", "tree GUI/Icons Holder/Maddonkey");
            Assert.Contains("    Txt \"0\"", sent);
            Assert.Equal(0, Saved(WeaponDefine.MADDONKEY));
            var donkey = Assert.Single(InPlay("Mad Donkey"));
            Assert.Equal(-36, donkey.transform.position.x, 0.5);
            var kick = donkey.transform.Find("Damage Area").gameObject;
            Assert.False(kick.activeSelf);

            WaitFor(() => kick.activeSelf, 8);   // stopped by the wall, then "kick on wall"
            Assert.InRange(donkey.transform.position.x, 2, 3.5f);
            var kicked = Do("wait 0.1", "show");
            Assert.Contains("Wall/Left/Block/Counter: 16\n", kicked);
            Assert.Contains("Wall/Right/Block/Counter: 16\n", kicked);

            WaitFor(() => !donkey.activeSelf, 4);   // at the next border (layer 18)
            Assert.Equal("Player 1", Current);
            Do("wait 1.1");
            Assert.Equal("Donald", Current);
        }

        // --- 17: wall blocks ---

        [Fact]
        public void HitBlocksCountDownOnTheirCountersLowerOnesLongerTheTopOneGoesAndTheBlocksAboveFall()
        {
            Level();
            var wall = Wall.Instance;
            Do("wait 3.1", "click GUI/Icons Holder/Bazooka", AtTheWallBase);
            WaitFor(() => wall.QueueController.BlockCounterQueue.Count > 0, 3);
            Do("wait 0.25");   // the blast's 0.2 s
            int wallCoins = Engine.Roots.Count(r => r.name == "Coin Wall");

            // Every hit block scores 50 and shows (MaxCountingSec 8 - its index) * 2 seconds, at least 5.
            var hit = wall.LeftColumn.Concat(wall.RightColumn).Where(b => b.GameObject.layer == 16).ToList();
            Assert.InRange(hit.Count, 4, 12);
            var shown = Do("show");
            Assert.Contains("GUI/Game Info/Col 2/Score: SCORE: " + 50 * hit.Count + "\n", shown);
            foreach (var blocks in new[] { wall.LeftColumn, wall.RightColumn })
                for (int i = 0; i < blocks.Count; i++)
                    Assert.Equal(blocks[i].GameObject.layer == 16 ? Math.Max((8 - i) * 2, 5).ToString() : null,
                        blocks[i].Block.Counter.activeSelf ? blocks[i].Block.TextMesh.text : null);
            Assert.Contains("Wall/Left/Block/Counter: ", shown);

            // The highest hit block counts first; when it is gone the ones above it fall into its place.
            var top = wall.QueueController.BlockCounterQueue[0];
            var column = top.Side == "Left" ? wall.LeftColumn : wall.RightColumn;
            var first = top.Block.gameObject;
            var above = column[top.Height + 1].GameObject.transform;
            float place = first.transform.position.y, seconds = Math.Max((8 - top.Height) * 2, 5);
            Do("wait " + (seconds - 1));
            Assert.Equal("1", top.Block.TextMesh.text);
            Do("wait 1");
            Assert.False(first.activeSelf);
            Assert.Equal(7, column.Count);
            Do("wait 0.5");
            Assert.Equal(place, above.position.y, 0.1);

            // One hit block in twenty drops a "Coin Wall" (read from what happened): each is credited.
            Assert.Equal(wallCoins, DataSlot.Current().Coins);
        }

        [Fact]
        public void ABlockAlreadyCountingDownIsNotQueuedAgainByTheNextBlast()
        {
            Level();
            HumansUnhurt();
            Do("wait 3.1", "click GUI/Icons Holder/Bazooka", AtTheWallBase);
            WaitFor(() => Current == "Player 2", 12);
            Do("wait 0.5", "click GUI/Icons Holder/Bazooka", "drag Team 1/Player 2/ClickableArea -15 1 -18 0.2");
            WaitFor(() => Current == "Donald", 4);

            // The second shell's blast covers blocks the first one left counting: each block is queued once.
            var queue = Wall.Instance.QueueController.BlockCounterQueue;
            Assert.Equal(queue.Count, queue.Select(e => e.Block).Distinct().Count());
        }

        // Wall.AddNewBlock, as the CPU's repair calls it: blocks go to the shorter column (right on a tie), dropped at
        // that column's new-block point and stacked above each other, until both columns are full.
        [Fact]
        public void RepairFillsTheShorterColumnFirstFromItsNewBlockPointUntilBothAreFull()
        {
            Level();
            var wall = Wall.Instance;
            wall.DefaultCountingSec = 1;
            wall.MaxCountingSec = 0;   // every hit block goes after a second
            Do("wait 3.1", "click GUI/Icons Holder/Bazooka", AtTheWallBase);
            WaitFor(() => wall.QueueController.BlockCounterQueue.Count > 0, 3);
            WaitFor(() => wall.QueueController.BlockCounterQueue.Count == 0, 8);
            Assert.Equal((2, 4), (wall.LeftColumn.Count, wall.RightColumn.Count));

            wall.AddNewBlock(3);
            Assert.Equal((4, 5), (wall.LeftColumn.Count, wall.RightColumn.Count));
            Vector2 left = Commands.Find("Wall/Left New Block Point").transform.position, right = Commands.Find("Wall/Right New Block Point").transform.position;
            Assert.Equal(left, (Vector2)wall.LeftColumn[2].GameObject.transform.position);
            Assert.Equal(left + new Vector2(0, 0.62f), (Vector2)wall.LeftColumn[3].GameObject.transform.position);
            Assert.Equal(right, (Vector2)wall.RightColumn[4].GameObject.transform.position);

            wall.AddNewBlock(20);
            Assert.Equal((8, 8), (wall.LeftColumn.Count, wall.RightColumn.Count));
            Do("wait 2.5");
            Assert.InRange(wall.LeftColumn[7].GameObject.transform.position.y, 4.4f, 4.8f);   // fallen onto the column
            Assert.All(wall.LeftColumn.Concat(wall.RightColumn), b => Assert.Equal(11, b.GameObject.layer));
        }

        // --- 18: air support ---

        [Fact]
        public void AfterATurnThePlaneDropsACrateOverThePlayersEverythingWaitsAndTheOpenedCrateGivesItsReward()
        {
            Level();
            AirSupport.Instance.Chance = 100;
            AirSupport.Instance.Speed = 24;
            GameCircle.Instance.LevelSettings.PlayersArea = new Rect(-20, 0, 0, 4);   // the drop falls on Player 1
            var crate = Prefab<Parachute>("Parachute");
            crate.ChanceToGetBazooka = crate.ChanceToGetBomb = crate.ChanceToGetCluster = crate.ChanceToGetHealth = 0;

            Do("wait 3.1", "click GUI/Icons Holder/Bazooka", AtTheWallBase);
            WaitFor(() => AirSupport.Instance.Flying, 4);
            Assert.Equal("Player 1", Current);
            Do("wait 0.1");   // runners stop on their next Update
            var runner = Assert.Single(Engine.Roots, r => r.activeSelf && r.name == "Mexican").transform;
            float x = runner.position.x;
            var counters = Do("show").Split('\n').Where(l => l.StartsWith("Wall/")).ToList();
            Assert.NotEmpty(counters);
            Do("wait 1");
            Assert.Equal(x, runner.position.x);
            Assert.Equal(counters, Do("show").Split('\n').Where(l => l.StartsWith("Wall/")));

            var plane = Commands.Find("Air Support/Plane").GetComponent<Animator>();
            WaitFor(() => plane.GetBool("Open Door"), 3);
            Assert.Empty(InPlay("Parachute"));   // the door opens before the drop
            WaitFor(() => InPlay("Parachute").Length == 1, 3);
            Assert.Equal(-20, InPlay("Parachute")[0].transform.position.x);
            Do("wait 1.9");
            Assert.Equal("Player 1", Current);
            Do("wait 0.2");
            Assert.Equal("Donald", Current);

            WaitFor(() => !Commands.Find("Parachute/Trigger").activeSelf, 6);   // it fell on Player 1, who opened it
            var opened = Do("tree Parachute/Items", "show");
            Assert.Contains("Items\n  Bazooka (inactive)\n    No \"\"\n  Bomb (inactive)\n    No \"\"\n  ClusterBomb (inactive)\n    No \"\"\n  GreenCard\n    No \"x 1\"\n  Health (inactive)\n", opened);
            Assert.Contains("GUI/Game Info 2/GreenCardNo: 1\n", opened);
            Assert.Equal(1, DataSlot.Current().GreenCard);
        }

        // Parachute.OpenBox: the chances are weights; with one weight alone that reward is given.
        [Theory]
        [InlineData("Bazooka")]
        [InlineData("Bomb")]
        [InlineData("ClusterBomb")]
        [InlineData("Health")]
        public void ACrateGivesTheRewardWhoseWeightAloneIsSet(string item)
        {
            Level();
            var crate = Prefab<Parachute>("Parachute");
            crate.ChanceToGetBazooka = item == "Bazooka" ? 30 : 0;
            crate.ChanceToGetBomb = item == "Bomb" ? 20 : 0;
            crate.ChanceToGetCluster = item == "ClusterBomb" ? 10 : 0;
            crate.ChanceToGetGreenCard = 0;
            crate.ChanceToGetHealth = item == "Health" ? 20 : 0;
            Human("Player 1").Health = 50;
            Do("wait 3.1");
            ObjectPoolManager.Instance.Acquire("Parachute", new Vector3(-20, 4, 0), Quaternion.identity);   // as the plane drops it
            WaitFor(() => !Commands.Find("Parachute/Trigger").activeSelf, 3);

            var opened = Do("tree Parachute/Items", "tree GUI/Icons Holder");
            foreach (var other in new[] { "Bazooka", "Bomb", "ClusterBomb", "GreenCard", "Health" })
                Assert.Contains("  " + other + (other == item ? "\n" : " (inactive)\n"), opened);
            if (item == "Health")
            {
                Assert.Equal(100, Human("Player 1").Health);
                return;
            }
            var weapon = (WeaponDefine)Enum.Parse(typeof(WeaponDefine), item.ToUpper());
            int start = weapon == WeaponDefine.BAZOOKA ? 3 : 2;
            int amount = int.Parse(Commands.Find("Parachute/Items/" + item + "/No").GetComponent<TextMeshPro>().text.Substring(2));
            Assert.InRange(amount, 1, 3);
            Assert.Equal(start + amount, PlayersTurnBasedController.Team1Equipment.Get(weapon).Amount);
            Assert.Contains("  " + item + " [Button]\n    No\n      Txt \"" + (start + amount) + "\"", opened);
            Assert.Equal(50, Human("Player 1").Health);
        }

        // --- 19: coins ---

        [Fact]
        public void ACoinPopsUpFadesOverItsLifeThenCountsInTheHudAndTheSavedSlot()
        {
            Level();
            Do("wait 3.1", "click GUI/Icons Holder/Peach", "drag " + P1Aim + " -20 1 -21.9 -0.9");
            WaitFor(() => InPlay("Bullet Peach").Length == 0, 3);
            var donald = Commands.Find("Team 2/Donald").transform;
            Assert.Equal(donald.position.x, InPlay("Hit ").Single().transform.position.x, 1.5);   // the peach hit Donald
            int dropped = Engine.Roots.Count(r => r.name == "Coin");   // a third of his trigger contacts drop one
            Do("wait 1");
            Assert.Equal(dropped, DataSlot.Current().Coins);

            // One more, dropped at his feet as his hit does it.
            var coin = ObjectPoolManager.Instance.Acquire("Coin", donald.position, Quaternion.identity);
            var sprite = coin.GetComponent<SpriteRenderer>();
            Do("wait 0.2");
            Assert.True(coin.transform.position.y > donald.position.y + 0.15f);   // popped up
            Assert.InRange(sprite.color.a, 0.7f, 0.8f);                           // fading over Life (0.8 s)
            Do("wait 0.4");
            Assert.InRange(sprite.color.a, 0.2f, 0.3f);
            Assert.Equal(dropped, DataSlot.Current().Coins);

            var counted = Do("wait 0.3", "show");
            Assert.False(coin.activeSelf);
            Assert.Contains("GUI/Game Info 3/Coin: " + (dropped + 1) + "\n", counted);
            PlayerRun.Restart("Level 1-0");
            Assert.Contains("GUI/Game Info 3/Coin: " + (dropped + 1) + "\n", Do("wait 0.1", "show"));
        }

        // --- 20: camera ---

        [Fact]
        public void TheCameraFollowsAndZoomsPansInsideTheLayoutWithTheMouseAndComesBackAfterTwoSeconds()
        {
            Level();
            var cam = Camera.main;
            Do("wait 3.5");
            Assert.Equal(-20, cam.transform.position.x, 0.5);   // on Player 1
            Assert.True(cam.orthographicSize < 5.5f);             // a human turn zooms in towards MaxZoom (4)
            int panOver = 0;
            Camera2D.Instance.PanOverEvent += () => panOver++;

            // No icon selected: a mouse drag to the right pans the view left, up to the layout's left edge.
            var panned = Do("mouse down -20 3", "mouse move -10 3", "mouse move 10 3", "mouse move 30 3", "wait 1", "tree GUI/Icons Holder");
            float edge = -42 + cam.orthographicSize * 16 / 9;
            Assert.Equal(edge, cam.transform.position.x, 0.5);
            Assert.StartsWith("Icons Holder (inactive)", panned);

            Do("mouse up 30 3", "wait 1.9");
            Assert.Equal(0, panOver);
            var back = Do("wait 0.2", "tree GUI/Icons Holder");
            Assert.Equal(1, panOver);
            Assert.StartsWith("Icons Holder\n", back);
            Do("wait 1");
            Assert.Equal(-20, cam.transform.position.x, 1);

            // A strong explosion shakes the view: the camera jumps about instead of settling on the blast.
            Do("click GUI/Icons Holder/Bazooka", AtTheWallBase);
            WaitFor(() => InPlay("AirExplode ").Length + InPlay("GroundExplode ").Length > 0, 3);
            int turns = 0;
            float last = cam.transform.position.y, step = 0;
            for (int i = 0; i < 30; i++)
            {
                Do("wait 0.0167");
                float now = cam.transform.position.y;
                if ((now - last) * step < 0) turns++;
                if (now != last) step = now - last;
                last = now;
            }
            Assert.True(turns >= 3, "the camera turned " + turns + " times");
        }

        // --- 26: barbed wire ---

        [Fact]
        public void APeachOverTheWallBreaksTheBarbedWireFor500ThenItDisappears()
        {
            Level();
            Do("wait 3.1", "click GUI/Icons Holder/Peach", "drag " + P1Aim + " -20 1 -20.2 -1.6");
            var wire = Commands.Find("Barbed Wire");
            WaitFor(() => wire.transform.Find("Effect").gameObject.activeSelf, 4);
            Assert.Contains("GUI/Game Info/Col 2/Score: SCORE: 500\n", Do("show"));
            Assert.True(wire.activeSelf);
            Assert.StartsWith("Barbed Wire (inactive)\n", Do("wait 2.1", "tree Barbed Wire"));
            Assert.Contains("GUI/Game Info/Col 2/Score: SCORE: 500\n", Do("show"));
        }

        // Each wire is removed on its own: a second wire broken within the first one's two seconds goes too.
        [Fact]
        public void TwoWiresBrokenTogetherBothDisappear()
        {
            Level();
            var wires = new[] { Commands.Find("Barbed Wire"), UnityEngine.Object.Instantiate(Commands.Find("Barbed Wire")) };
            Do("wait 3.1", "click GUI/Icons Holder/Peach", "drag " + P1Aim + " -20 1 -20.2 -1.6");
            WaitFor(() => wires.All(w => w.transform.Find("Effect").gameObject.activeSelf), 4);
            Assert.Contains("GUI/Game Info/Col 2/Score: SCORE: 1000\n", Do("show"));

            Do("wait 2.1");
            Assert.All(wires, w => Assert.False(w.activeSelf));
        }

        // --- 27: clouds ---

        [Fact]
        public void CloudsDriftAgainstTheWindSignAndWrapAroundTheLevelArea()
        {
            Level(1);
            Commands.Find("Clouds").GetComponent<Clounds>().Speed = 20;
            Transform first = Commands.Find("Clouds/Cloud 1").transform, second = Commands.Find("Clouds/Cloud 2").transform;
            Do("wait 3");
            Assert.Equal(-30, first.position.x);   // still until the round starts
            Do("wait 0.1");
            float x = second.position.x;

            Do("wait 0.5");
            Assert.Equal(x - 10, second.position.x, 0.5);
            Do("wait 0.5");
            Assert.InRange(first.position.x, 30, 45);   // past the left edge (-42 - 3): on to the right edge
        }
    }
}
