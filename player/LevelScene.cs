// The level scenes "Level 1-0" … "Level 6-2" built in code, as the scene files would hold them (the scene
// files are not among the sources). One builder for all levels; LevelDB's entry gives Level.ID.
//
// Layout (world units, ground top at y = 0): runners start at x = -36 and walk right; the humans stand at
// x = -20 and -15, the catapult's place is x = -8, the S400's x = -11 (on the ground, in the runners' path); the wall's
// two columns of blocks stand at x = 4 and 5, the barbed wire at 7.5, the next border (layer 18) at x = 10; the
// CPU stands at x = 20, its WC at x = 26. The plane flies from x = 46 to -46 at y = 14.
using System;
using BeltaFen;
using BeltaFen.App;
using BeltaFen.App.Game;
using BeltaFen.App.Game.Players.Components;
using BeltaFen.App.Game.Props;
using BeltaFen.GUI;
using BeltaFen.Tools;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.SceneKit;
using HUD = BeltaFen.GUI.Game;

namespace Player
{
    /// <summary>
    /// BuildLevel sets the physics layers, then adds camera, pools, ground and borders, the round,
    /// the wall, runner controller, air support, teams, aim controller and scenery, and finally the
    /// HUD, which reads the round's start delay.
    /// </summary>
    public static class LevelScene
    {
        // Layers as the scripts test them (8 ground, 10 players, 11 border = wall blocks, 14 projectiles,
        // 15 blast areas, 16 hit blocks, 17 cluster chains, 18 next border, 25 the S400's rocket:
        // projectiles explode on it even with a fuse, 31 S400); the others are the scene's.
        public const int Ground = 8, Cpu = 9, Humans = 10, Border = 11, RunnerBody = 12, RunnerTrigger = 13,
            Bullets = 14, Blast = 15, HitBlock = 16, Chains = 17, NextBorder = 18, CatapultLayer = 19, Crates = 20,
            DonkeyBody = 21, Rocket = 25, S400Layer = 31;

        // The project's layer collision matrix: only these pairs meet. Runners' bodies touch only the ground and
        // the catapult, their trigger child meets the borders, blasts and the S400, so they run through the hit
        // blocks (layer 16) and die on standing ones (layer 11). The donkey is stopped by standing blocks only. Blasts
        // meet standing blocks only, so a block already counting down is not queued a second time.
        static readonly int[][] Meets =
        {
            new[] { Ground, Humans, Border, RunnerBody, Bullets, HitBlock, Chains, Crates, DonkeyBody },
            new[] { Cpu, Bullets, Blast, Chains },
            new[] { Humans, Humans, Border, Bullets, Blast, HitBlock, Chains, Crates },
            new[] { Border, Border, RunnerTrigger, Bullets, Blast, HitBlock, Chains, DonkeyBody },
            new[] { HitBlock, HitBlock, Bullets, Chains },
            new[] { RunnerBody, CatapultLayer },
            new[] { RunnerTrigger, Blast, NextBorder, S400Layer },
            new[] { Bullets, 0, S400Layer },
            new[] { Rocket, Bullets },
            new[] { NextBorder, DonkeyBody },
            new[] { Crates, Crates },
        };

        public static void SetLayerCollisions()
        {
            // The list holds the default layer 0 and every constant above; layers outside it keep
            // whatever the physics settings already held.
            int[] all = { 0, Ground, Cpu, Humans, Border, RunnerBody, RunnerTrigger, Bullets, Blast, HitBlock, Chains, NextBorder, CatapultLayer, Crates, DonkeyBody, Rocket, S400Layer };
            // First every pair of listed layers is switched off, including each layer with itself;
            // Physics2D keeps this matrix symmetric, so a pair needs switching on from one side
            // only.
            foreach (int a in all) foreach (int b in all) Physics2D.IgnoreLayerCollision(a, b, true);
            // Each Meets row pairs its first layer with every later entry. A row that repeats its
            // own layer (Humans, Border, HitBlock, Crates) lets that layer touch itself, and the 0
            // in the Bullets row is the default layer. Any pair named in no row stays ignored,
            // e.g. RunnerBody with Border, or Ground with Ground.
            foreach (var row in Meets) for (int i = 1; i < row.Length; i++) Physics2D.IgnoreLayerCollision(row[0], row[i], false);
        }

        // Stands in for the HUD Animator's clips: "Icons" 1 shows the weapon icons, 2 the movement arrows, 3 hides
        // them all; the "MovingCounter" bool shows the moving counter.
        public class HudClips : MonoBehaviour
        {
            /// <summary>
            /// Hud assigns all three objects; Update reads MovingCounter on every frame, so it must
            /// not be left null.
            /// </summary>
            public GameObject Icons, Movement, MovingCounter;
            /// <summary>
            /// These private methods are reached by name from the clip events "Icons=1" to
            /// "Icons=3" that Hud adds to the same Animator.
            /// </summary>
            void WeaponIcons() => Show(true, false);
            void MovementIcons() => Show(false, true);
            void HideIcons() => Show(false, false);
            void Show(bool icons, bool movement)
            {
                Icons.SetActive(icons);
                Movement.SetActive(movement);
            }
            /// <summary>
            /// The counter's active state is overwritten from the Animator bool on every frame, so
            /// activating it any other way lasts only until the next Update.
            /// </summary>
            void Update() => MovingCounter.SetActive(GetComponent<Animator>().GetBool("MovingCounter"));
        }

        /// <summary>
        /// Eight blocks of 0.62 make a full column 4.96 high.
        /// </summary>
        const int Blocks = 8;               // per column
        const float BlockHeight = 0.62f;

        /// <summary>
        /// The plain level build; the tutorial calls BuildLevel itself with tutorial = true.
        /// </summary>
        public static void Build(LevelDBStruct level) => BuildLevel(level);

        // Builds everything but the tutorial; returns the HUD so the tutorial scene can add to it.
        public static HUD BuildLevel(LevelDBStruct level, bool tutorial = false)
        {
            // Layer pairs are global physics state, set before any collider exists and again on
            // every build.
            SetLayerCollisions();

            // The camera sits at z = -10, in front of the objects at z = 0; an orthographic size
            // of 6 shows 12 world units of height.
            var cam = Obj("Main Camera", null, -18, 3, tag: "MainCamera");
            cam.transform.position = new Vector3(-18, 3, -10);
            var camera = cam.Add<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 6;
            // The same rectangle as LevelArea in Round: centre (0, 8), 84 by 36, spanning x from
            // -42 to 42 and y from -10 to 26.
            cam.Add<Camera2D>().Layout = new Rect(0, 8, 84, 36);   // x, y = centre (Camera2D's reading)
            Obj("EventSystem").Add<EventSystem>();
            Obj("Debug").Add<DebugMode>();

            var pool = Obj("Object Pool").Add<ObjectPoolManager>();
            var prefabs = Obj("Prefabs", active: false);
            // Each pool is named after its prefab's GameObject, so the runner's pool is "Mexican"
            // and the crate's is "Parachute"; the inactive parent keeps every template inactive in
            // the hierarchy.
            Prefabs(prefabs, p => pool.Pools.Add(new ObjectPoolManager.Pool { Name = p.name, Prefab = p }));

            var ground = Obj("Ground", null, 0, -1, Ground, "Ground");
            // A 100 by 2 box centred at y = -1 puts the ground's top at y = 0 and spans x from -50
            // to 50.
            Box(ground, 100, 2);
            Sprite(ground, 100, 2);
            // The left border spans x from -45 to -43 and y from -5 to 25, behind the runners'
            // start at -36; both borders are triggers, so they report contacts without blocking
            // anything.
            Box(Obj("Border", null, -44, 10, Border), 2, 30, trigger: true);
            Box(Obj("Next Border", null, 10, 10, NextBorder), 1, 30, trigger: true);

            var gameCircle = Round(level, tutorial);
            BuildWall();

            var controller = Obj("Mexican Controller");
            controller.Add<MexicanController>();
            // Start Point sits 0.1 above the ground's top.
            Obj("Start Point", controller, -36, 0.1f);

            var air = Obj("Air Support");
            var support = air.Add<AirSupport>();
            // Start and end lie 92 units apart along y = 14, flown from right to left.
            support.Chance = 15;
            support.Speed = 8;
            support.StartPoint = new Vector2(46, 14);
            support.EndPoint = new Vector2(-46, 14);
            support.OpenDoorBefore = 3;
            support.DropOffset = new Vector3(0, -0.5f, 0);
            var plane = Obj("Plane", air, 46, 14);
            Sprite(plane, 4, 1.5f);
            plane.Add<Animator>();
            plane.Add<AudioSource>().enabled = false;
            // Drop Point is nested under Skeleton/root, one unit down, so its path is "Air
            // Support/Plane/Skeleton/root/Drop Point".
            Obj("Drop Point", Obj("root", Obj("Skeleton", plane)), 0, -1);
            Obj("Drop", air);

            var team1 = Obj("Team 1");
            HumanPlayer(team1, "Player 1", "Pedro", -20);
            // The tutorial has one human: its Aim is the last one made, the Aim.Instance that Tutorial listens to.
            if (!tutorial) HumanPlayer(team1, "Player 2", "Maria", -15);
            // Team 2 holds the x = 20 position; the CPU object sits at its origin.
            Trump(Obj("Team 2", null, 20, 0));

            var vac = Obj("Virtual Aim Controller");
            var aim = vac.Add<VirtualAimController>();
            aim.EdgeRadius = 6;
            aim.MinEdgeRadius = 0.5f;
            Sprite(Obj("Joy", vac), 0.6f, 0.6f);
            Sprite(Obj("Edge", vac), 6, 6);
            Sprite(Obj("Progress", Obj("Aim Indicator", Obj("Aim Indicator Holder", vac), 0, 1.5f)), 2, 0.3f);

            var clouds = Obj("Clouds");
            clouds.Add<Clounds>().Speed = 1;
            // Three clouds at (-30, 17), (-2, 19) and (26, 21); each one is 28 further right and 2
            // higher than the last.
            for (int i = 0; i < 3; i++) Sprite(Obj("Cloud " + (i + 1), clouds, -30 + 28 * i, 17 + 2 * i), 6, 2);

            // Broken by a projectile itself (layer 14), once.
            var wire = Obj("Barbed Wire", null, 7.5f, 0.4f);
            Sprite(wire, 2, 0.8f);
            // The 2 by 0.8 trigger box centred at y = 0.4 rests on the ground's top and spans x
            // from 6.5 to 8.5.
            Box(wire, 2, 0.8f, trigger: true);
            wire.Add<BarbedWire>();
            Obj("Effect", wire, active: false);

            // Built last because the intro timer reads gameCircle.Settings.Start_Delay, which
            // Round sets.
            return Hud(gameCircle);
        }

        static GameCircle Round(LevelDBStruct level, bool tutorial)
        {
            var go = Obj("GameCircle");
            go.Add<AudioSource>();
            var gc = go.Add<GameCircle>();
            gc.Tutorial = tutorial;
            // ID and Name come from the LevelDB entry; every other setting is the same for each
            // level, and LevelArea repeats the camera's Layout rectangle.
            gc.LevelSettings = new Level
            {
                ID = level.Index,
                Name = level.SceneName,
                WindDirectionMin = -1,
                WindDirectionMax = 1,
                WindPower = 0.5f,
                NumberOfMexican = 8,
                TotalNumberOfMexicanWhoPassBorder = 2,
                PauseBetweenMexicans = 6,
                MexicanInWave = 3,
                WavePause = 10,
                StartDelay = 2,
                LevelArea = new Rect(0, 8, 84, 36),
                PlayersArea = new Rect(-18, 0, 12, 4),
            };
            // Eight starting stocks: three bazookas, two bombs, two cluster bombs, and one each of
            // the other five.
            foreach (var (weapon, amount) in new[] { (WeaponDefine.BAZOOKA, 3), (WeaponDefine.BOMB, 2), (WeaponDefine.CLUSTERBOMB, 2), (WeaponDefine.CATAPULT, 1),
                (WeaponDefine.S400, 1), (WeaponDefine.HOTPEPPER, 1), (WeaponDefine.MADDONKEY, 1), (WeaponDefine.TORTILLA, 1) })
                gc.LevelSettings.StartWeapons.Add(new Weapon { Name = weapon, Amount = amount });
            // Start_Delay 3 also times the HUD intro, which hides after 3 + 3 = 6.
            gc.Settings = new GameSettingsStruct { Start_Delay = 3, Team_1_Play_First = true, AudioMixer = new AudioMixer() };

            Obj("Catapult Position", go, -8, 0);
            // Catapult Position holds no components, and a catapult body exists only as the pooled
            // "Catapult" prefab; the S400 is built whole but inactive under its position at x =
            // -11.
            var s = Obj("S400", Obj("S400 Position", go, -11, 0), 0, 0, S400Layer, active: false);
            s.Add<AudioSource>();
            // The Destroy clip calls the method named "Destroy" at 0.5 into the clip.
            s.Add<Animator>().AddClipEvent("Destroy", 0.5f, "Destroy");
            // A 1.5 by 1.2 box offset by 0.6 has its bottom edge at the S400's origin, on the
            // ground; as a trigger it blocks nothing.
            Box(s, 1.5f, 1.2f, 0.6f, true);
            var s400 = s.Add<S400>();
            s400.MaxUse = 3;
            s400.RootWidth = 40;
            s400.DetectionSensitivity = 9;
            s400.RocketSpeed = 40;
            // The rocket starts inactive inside the launcher on layer 25, which meets only
            // projectiles; S400Rocket reaches its launcher through the S400 field.
            var rocket = Obj("Rocket", s, -0.14f, 1.3f, Rocket, active: false);
            Sprite(rocket, 0.2f, 0.8f);
            Circle(rocket, 0.3f, trigger: true);
            rocket.Add<S400Rocket>().S400 = s400;
            Sprite(Obj("0", s), 1.5f, 0.6f);
            Sprite(Obj("1", s), 0.6f, 1.2f);
            var destroy = Obj("Destroy", s);
            Obj("2D_Firework_01", destroy, active: false);
            Obj("2D_Fire_02_Loop", destroy, active: false);

            // The WC stands at x = 26, with Donald Point 0.1 above its base.
            var wc = Obj("Tramp's WC", go, 26, 0);
            Sprite(wc, 1.5f, 2.5f);
            wc.Add<Animator>();
            Obj("Donald Point", wc, 0, 0.1f);
            return gc;
        }

        static void BuildWall()
        {
            // The wall's origin at x = 4.5 and its columns at ±0.5 put the columns at x = 4 and 5.
            var go = Obj("Wall", null, 4.5f, 0);
            go.Add<AudioSource>();
            var wall = go.Add<Wall>();
            // One chained assignment sets the starting count and both maximum counts to 8.
            wall.StartWithBlocksPerColumn = wall.MaxBlockLeft = wall.MaxBlockRight = Blocks;
            wall.BlockHeight = BlockHeight;
            wall.DefaultCountingSec = 5;
            // MaxCountingSec reuses the block count, so it is 8, against a default of 5.
            wall.MaxCountingSec = Blocks;
            wall.BlockDestructionWaitMultiplicator = 2;
            // Side = the column's name; blocks stack up from local y 0 (the bottom block rests on the ground).
            wall.LeftColumnContainer = Obj("Left", go, -0.5f, BlockHeight / 2);
            wall.RightColumnContainer = Obj("Right", go, 0.5f, BlockHeight / 2);
            // New blocks appear 8 × 0.62 + 1.5 = 6.46 above the base, 1.5 over the top of a full
            // column.
            Obj("Left New Block Point", go, -0.5f, Blocks * BlockHeight + 1.5f);
            Obj("Right New Block Point", go, 0.5f, Blocks * BlockHeight + 1.5f);
            Obj("Drop Coin Sound", go).Add<AudioSource>();
            // Each shadow stands at its column's x and has its own Animator key.
            wall.LeftShadow = Shadow(go, "Left Shadow", -0.5f, "LeftWallOnGround");
            wall.RightShadow = Shadow(go, "Right Shadow", 0.5f, "RightWallOnGround");
        }

        static GameObject Shadow(GameObject wall, string name, float x, string key)
        {
            // The switcher is given the Animator on the same object, a ray start 0.2 above it, a
            // reach of 1 and the key string.
            var go = Obj(name, wall, x, 0);
            var s = go.Add<WallColumnShadowSwitcher>();
            s.Animator = go.Add<Animator>();
            s.RayCastOffset = new Vector3(0, 0.2f, 0);
            s.RayCastDistance = 1;
            s.AnimatorKey = key;
            return go;
        }

        // A human of Team1 (layer 10): body at its feet, GUI above it, the aim area ("ClickableArea") with the
        // muzzle ("Origin", outside its colliders), the arc dots, the ground probe and the damage trigger.
        static void HumanPlayer(GameObject team, string name, string display, float x)
        {
            // The human starts 0.05 above the ground's top, on layer 10 with tag "Team1"; frozen
            // rotation keeps the body upright.
            var go = Obj(name, team, x, 0.05f, Humans, "Team1");
            Body(go).constraints = RigidbodyConstraints2D.FreezeRotation;
            // A 0.8 by 1.6 box offset by 0.8 has its bottom at the feet, spanning x from -0.4 to
            // 0.4 and y from 0 to 1.6 locally.
            Box(go, 0.8f, 1.6f, 0.8f);
            Sprite(go, 0.8f, 1.6f);
            go.Add<Animator>();
            go.Add<SkeletonAnimation>();
            go.Add<AudioSource>();
            var human = go.Add<Human>();
            human.Name = display;

            // In the human's space the GUI parts stack above the head: the "Enegry" bar at 2.5,
            // the name at 2.8, and the indicator and press mark at 3.4.
            var gui = Obj("GUI", go, 0, 2.2f);
            Sprite(Obj("Enegry", gui, 0, 0.3f), 1.5f, 0.2f);
            Tmp3D(Obj("Name", gui, 0, 0.6f), display);
            var indicator = Obj("Indicator", Obj("Active Player", gui, 0, 1.2f, active: false));
            indicator.Add<Animator>();
            indicator.Add<ActivePlayerIndicator>();
            Obj("Player_Press", gui, 0, 1.2f, active: false).Add<DisableGameObjectAfter>().disable_after = 1;
            Sprite(Obj("Shadow", go), 1, 0.2f);
            Obj("Aim", go, 0, 1);
            human.GroundPoint = Obj("GroundPoint", go, 0.3f, -0.15f).transform;

            // Origin at (1, 1.4) lies right of the body box, which ends at x = 0.4; its
            // AimConstraint, (2, 0.3) further on, lands at (3, 1.7) from the human.
            var origin = Obj("Origin", go, 1, 1.4f);
            var aim = Obj("ClickableArea", go, 0, 0.8f).Add<Aim>();
            aim.Origin = origin;
            aim.AimConstraint = Obj("AimConstraint", origin, 2, 0.3f);
            aim.MaxPower = 22;
            var dots = Obj("Dots", go);
            // Twelve inactive dots are added in order, so index 0 of the Aim's list is "Dot 1".
            for (int i = 1; i <= 12; i++)
            {
                var dot = Obj("Dot " + i, dots, active: false);
                Sprite(dot, 0.15f, 0.15f);
                aim.Dots.Add(dot);
            }
            // The damage area repeats the body box as a trigger on the same layer 10.
            var damage = Obj("DamageArea", go, 0, 0, Humans);
            Box(damage, 0.8f, 1.6f, 0.8f, true);
            damage.Add<DamageArea>();
        }

        // The CPU of Team2 under its parent: shoots on the "pali" Spine event of its "Shoot 1"/"Shoot 2" clips.
        static void Trump(GameObject team)
        {
            // Layer 9 meets only projectiles, blasts and cluster chains, so runners and the ground
            // never touch the CPU.
            var go = Obj("Donald", team, 0, 0, Cpu, "Team2");
            Sprite(go, 1, 2);
            var animator = go.Add<Animator>();
            animator.AddClipEvent("Shoot 1", 0.6f, null, "pali");
            animator.AddClipEvent("Shoot 2", 0.6f, null, "pali");
            go.Add<SkeletonAnimation>();
            go.Add<AudioSource>();
            // A radius of 1.3 raised by 1.3 covers local y from 0 to 2.6, over the whole 2-high
            // figure.
            Circle(go, 1.3f, 1.3f, true);   // the shield (off during its own turn)
            var cpu = go.Add<CPU>();
            cpu.Name = "Donald";
            cpu.Indestructible = true;
            // The AimConstraint sits up and to the left, at (-1.5, 2.5), toward the humans' side.
            cpu.AimConstraint = Obj("AimConstraint", go, -1.5f, 2.5f);
            cpu.MinAimX = -8.5f;
            cpu.MaxAimX = -9.5f;
            cpu.MinAimY = 4.8f;
            cpu.MaxAimY = 5.2f;
            cpu.MinAimPower = 1.9f;
            cpu.MaxAimPower = 2f;
            Obj("RepairWall", go, 0, 0, active: false).Add<DisableGameObjectAfter>().disable_after = 1.5f;
        }

        // Every pool the scripts acquire from, each prefab kept inactive under "Prefabs".
        static void Prefabs(GameObject root, Action<GameObject> add)
        {
            // 33 pools in all: 16 effects, eight projectiles, two skip-turn weapons, two coins,
            // and one each of block, runner, catapult, donkey and crate.
            foreach (var name in new[] { "Mexican Dead", "Trump Shoot 1", "CreateBlockEffect", "MadDonkeyPuff" }) add(Effect(root, name));
            // Twelve numbered effects, from "Hit 1" to "AirExplode 4"; the space inside each kind
            // gives names such as "GroundExplode 3".
            for (int i = 1; i <= 4; i++)
                foreach (var kind in new[] { "Hit ", "GroundExplode ", "AirExplode " }) add(Effect(root, kind + i));

            // After the name come tag, blast tag, blast radius, solid collider and fuse seconds;
            // the peach is a trigger with no fuse, the bomb is solid with a 2-second fuse.
            add(Projectile<Bullet>(root, "Bullet Peach", "Weak Weapon", "Weapon Peach", 0.8f, false, 0));
            add(Projectile<PingPong>(root, "Bullet PingPong", "Weapon PingPong", "Weapon Cyber PingPong", 1f, true, 3));
            add(Projectile<Bullet>(root, "Bullet Bazooka", "Weapon Bazooka", "Weapon Bazooka", 1.3f, false, 0));
            add(Projectile<Bomb>(root, "Bullet Bomb", "Weapon Bomb", "Weapon Bomb", 1.5f, true, 2));
            add(Projectile<ClusterBomb>(root, "Cluster Bomb", "Weapon Cluster", "Weapon Cluster", 1.3f, true, 2));
            // The CPU's three projectiles repeat the humans' bazooka, bomb and cluster settings
            // under "Tramp's" tags.
            add(Projectile<Bullet>(root, "Trump Bullet Bazooka", "Tramp's Weapon Bazooka", "Weapon Tramp Bazooka", 1.3f, false, 0));
            add(Projectile<Bomb>(root, "Trump Bullet Bomb", "Tramp's Weapon Bomb", "Weapon Tramp Bomb", 1.5f, true, 2));
            add(Projectile<ClusterBombTrump>(root, "Trump Cluster Bomb", "Tramp's Weapon Cluster", "Weapon Tramp Cluster", 1.3f, true, 2));
            add(SkipTurnWeapon(root, "Bullet HotPepper", WeaponDefine.HOTPEPPER));
            add(SkipTurnWeapon(root, "Bullet Tortila", WeaponDefine.TORTILLA));
            add(CoinPrefab(root, "Coin"));
            add(CoinPrefab(root, "Coin Wall"));

            var block = Obj("Block", root, 0, 0, Border);
            // A block can only move straight up or down; its width of 0.96, with columns 1 apart,
            // leaves 0.04 between neighbours.
            Body(block).constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
            Box(block, 0.96f, BlockHeight);
            Sprite(block, 1, BlockHeight);
            block.Add<Animator>();
            block.Add<Block>();
            // This "Counter" TextMesh is what Commands' TextOf finds for a block.
            Obj("Counter", block).Add<TextMesh>();
            add(block);

            add(Runner(root));

            // Layer 19 meets only runner bodies, and its box is a trigger, so runners pass into it
            // rather than being stopped.
            var catapult = Obj("Catapult", root, 0, 0, CatapultLayer);
            Box(catapult, 1.2f, 1, 0.5f, true);
            catapult.Add<MeshRenderer>();
            catapult.Add<AudioSource>();
            catapult.Add<SkeletonAnimation>();
            var animator = catapult.Add<Animator>();
            // Shoot raises the Spine "Drop" event at 0.05; within Destroy, DestroyEvent at 0.5
            // always fires before ReleaseToPoolEvent at 0.8.
            animator.AddClipEvent("Shoot", 0.05f, null, "Drop");
            animator.AddClipEvent("Destroy", 0.5f, "DestroyEvent");
            animator.AddClipEvent("Destroy", 0.8f, "ReleaseToPoolEvent");
            var c = catapult.Add<Catapult>();
            c.MaxUse = 3;
            // Each launch setting is a range: 11 to 12 on each velocity axis and 55 to 60 for
            // power.
            c.VelocityXMin = 11; c.VelocityXMax = 12;
            c.VelocityYMin = 11; c.VelocityYMax = 12;
            c.PowerMin = 55; c.PowerMax = 60;
            // The rider waits and is launched above the boarding trigger, so it does not board again.
            Obj("Launch Point", Obj("Launch Root", Obj("root", Obj("SkeletonRoot", catapult))), 0, 1.5f);
            Obj("Boarding Point", catapult, 0, 1.5f);
            Sprite(Obj("Energy", Obj("Holder", catapult, 0, 2.5f)), 1.5f, 0.2f);
            add(catapult);

            // The donkey's body meets only the ground, standing blocks and the next border; a push
            // of 3 against drag 0.5 gives about 6 units/s by the runner's reckoning, three times a
            // runner's pace.
            var donkey = Obj("Mad Donkey", root, 0, 0, DonkeyBody);
            var db = Body(donkey);
            db.drag = 0.5f;
            db.constraints = RigidbodyConstraints2D.FreezeRotation;
            donkey.Add<ConstantForce2D>().force = new Vector2(3, 0);
            Box(donkey, 1.4f, 1, 0.5f);
            Sprite(donkey, 1.4f, 1);
            donkey.Add<AudioSource>();
            donkey.Add<SkeletonAnimation>();
            donkey.Add<Animator>().AddClipEvent("Hit Wall", 0.5f, null, "kick on wall");
            donkey.Add<MadDonkey>();
            // Its trigger child sits on the runners' trigger layer, so it meets borders, blasts
            // and the S400 just as a runner does.
            Box(Obj("Trigger", donkey, 0, 0, RunnerTrigger), 1.5f, 1, 0.5f, true);
            // The damage area starts inactive, 0.9 ahead in the donkey's walking direction, tagged
            // "Weapon Donkey".
            Circle(Obj("Damage Area", donkey, 0.9f, 0.6f, Blast, "Weapon Donkey", false), 1.3f, trigger: true);
            add(donkey);

            // The crate falls with drag 3 and no rotation; its layer meets the ground, the humans
            // and other crates.
            var crate = Obj("Parachute", root, 0, 0, Crates);
            var cb = Body(crate);
            cb.drag = 3;
            cb.constraints = RigidbodyConstraints2D.FreezeRotation;
            Box(crate, 1, 1, 0.5f);
            crate.Add<Animator>();
            crate.Add<MeshRenderer>();
            var p = crate.Add<Parachute>();
            // The five chances add up to 100.
            p.ChanceToGetBazooka = 30; p.ChanceToGetBomb = 20; p.ChanceToGetCluster = 10;
            p.ChanceToGetGreenCard = 20; p.ChanceToGetHealth = 20;
            Obj("TouchGround", crate, active: false).Add<DisableGameObjectAfter>().disable_after = 1;
            var trigger = Obj("Trigger", crate, 0, 0, Crates);
            // The pickup trigger is larger than the crate's own 1 by 1 box: 1.6 by 1.3.
            Box(trigger, 1.6f, 1.3f, 0.45f, true);
            trigger.Add<ParachuteTrigger>();
            Obj("PickupEffect", crate, active: false);
            var items = Obj("Items", crate, 0, 1.5f);
            // Each of the four items holds an empty "No" text; Health has none.
            foreach (var item in new[] { "Bazooka", "Bomb", "ClusterBomb", "GreenCard" })
                Tmp3D(Obj("No", Obj(item, items, active: false)), "");
            Obj("Health", items, active: false);
            add(crate);
        }

        // A runner "Mexican" walks right (a constant push against linear drag: 2 units/s); its trigger child meets
        // the borders and blasts, its body only the ground and the catapult. The tutorial's stands (walks: false).
        internal static GameObject Runner(GameObject parent, float x = 0, float y = 0, bool walks = true)
        {
            var runner = Obj("Mexican", parent, x, y, RunnerBody);
            var body = Body(runner);
            body.drag = 0.5f;
            // A standing runner gets no ConstantForce2D at all.
            if (walks) runner.Add<ConstantForce2D>().force = new Vector2(1, 0);
            // A body circle of radius 0.3 raised by 0.3 touches the ground at the runner's origin;
            // the trigger circle at the same height is smaller, 0.22.
            Circle(runner, 0.3f, 0.3f);
            Sprite(runner, 0.5f, 0.6f);
            runner.Add<Mexican>();
            Sprite(Obj("Shadow", runner, 0, 0, active: false), 0.6f, 0.1f);
            Circle(Obj("Trigger", runner, 0, 0, RunnerTrigger), 0.22f, 0.3f, true);
            return runner;
        }

        static GameObject Effect(GameObject root, string name)
        {
            var go = Obj(name, root);
            Sprite(go, 1, 1);
            // Every effect prefab switches itself off after 1.
            go.Add<ParticleSelfDisablePool>().disable_after = 1;
            return go;
        }

        // A pooled projectile: the root holds the body (kinematic until Fire), "Engine" the script with its
        // collider (a trigger that explodes on touch, or solid for the fused ones), "Damage Area" the blast.
        static GameObject Projectile<T>(GameObject root, string name, string tag, string blastTag, float blast, bool solid, float fuse) where T : Bullet
        {
            var go = Obj(name, root, 0, 0, Bullets, tag);
            Body(go, RigidbodyType2D.Kinematic);
            var engine = Obj("Engine", go, 0, 0, Bullets, tag);
            Sprite(engine, 0.4f, 0.4f);
            // A solid collider has radius 0.25, a trigger one 0.2.
            Circle(engine, solid ? 0.25f : 0.2f, trigger: !solid);
            engine.Add<AudioSource>();
            var bullet = engine.Add<T>();
            bullet.SpeedAdjustment = 1;
            // Bullets that explode on touch get a fuse of 0.
            bullet.ExplodeAfterSec = fuse;
            // The damage area starts inactive on the blast layer with the blast tag and the given
            // radius, e.g. 1.5 for a bomb.
            Circle(Obj("Damage Area", go, 0, 0, Blast, blastTag, false), blast, trigger: true);
            if (bullet is ClusterBomb || bullet is ClusterBombTrump)
            {
                // Every child of Engine is a cluster bullet; the explosion is the root's.
                var explosion = Obj("Explosion", go, active: false);
                // Both cluster types get the same explosion object and a strength of 350.
                if (bullet is ClusterBomb human) { human.Explosion = explosion; human.BulletStrength = 350; }
                if (bullet is ClusterBombTrump cpu) { cpu.Explosion = explosion; cpu.BulletStrength = 350; }
                for (int i = 0; i < 5; i++)
                {
                    var chain = Obj("Bullet " + (i + 1), engine, 0, 0, Chains, tag);
                    Body(chain, RigidbodyType2D.Static);
                    Sprite(chain, 0.2f, 0.2f);
                    Circle(chain, 0.1f, trigger: true);
                    var cb = chain.Add<ClusterBullet>();
                    cb.StartPosition = new Vector3(0, 0.35f, 0);
                    // Five chains fan out at -60, -30, 0, 30 and 60 degrees, each starting 0.35
                    // above the engine.
                    cb.StartRotation = new Vector3(0, 0, -60 + 30 * i);
                    // Each chain's damage area has radius 0.8 and is tagged with the blast tag
                    // plus " Bullet", e.g. "Weapon Cluster Bullet".
                    Circle(Obj("Damage Area", chain, 0, 0, Blast, blastTag + " Bullet", false), 0.8f, trigger: true);
                    Obj("Tail", chain, active: false);
                }
            }
            return go;
        }

        static GameObject SkipTurnWeapon(GameObject root, string name, WeaponDefine type)
        {
            var go = Obj(name, root);
            Sprite(go, 0.5f, 0.5f);
            // Hot pepper and tortilla share these settings and differ only in Type.
            var w = go.Add<SpecialWeaponSkipTurn>();
            w.Type = type;
            w.Speed = 2;
            w.Height = 6;
            w.Probability = 60;
            w.TargetOffset = new Vector3(0, 1, 0);
            Obj("Effect", go, active: false);
            return go;
        }

        static GameObject CoinPrefab(GameObject root, string name)
        {
            var go = Obj(name, root);
            Body(go);
            Sprite(go, 0.4f, 0.4f);
            // Coins are dynamic bodies with Life 0.8.
            go.Add<Coin>().Life = 0.8f;
            return go;
        }

        // The HUD (BeltaFen.GUI.Game), named as Game.Awake finds its parts.
        static HUD Hud(GameCircle gameCircle)
        {
            var gui = UI("GUI", null, 960, 540);
            gui.Add<Canvas>();
            var animator = gui.Add<Animator>();
            var clips = gui.Add<HudClips>();
            // HudClips and Game share this object and its Animator, whose clip events call
            // HudClips' methods.
            var game = gui.Add<HUD>();

            var intro = UI("Intro", gui, active: false);
            var hide = intro.Add<DisableGameObjectAfter>();
            // With Round's Start_Delay of 3, this gives 6.
            hide.disable_after = gameCircle.Settings.Start_Delay + 3;
            hide.ScaleTime = false;
            var dialog = UI("Dialog", intro);
            Tmp(UI("Intro", dialog, 0, 100), "");
            var saved = UI("Saved", dialog, 0, -50);
            Tmp(UI("Label", saved, -150, 0), "SAVE");
            Tmp(UI("Total Saved", saved, 150, 0), "");
            UI("Tutorial", gui, active: false);
            // The loader bar is a filled image that starts empty.
            var progress = UI("Progress", UI("Loader Holder", UI("Loader", gui, active: false))).Add<Image>();
            progress.type = Image.Type.Filled;
            progress.fillAmount = 0;

            // HudClips gets this object and sets it active or inactive each frame from the
            // Animator bool.
            var counter = clips.MovingCounter = UI("Moving Counter", gui, 0, 350, active: false);
            UI("Image", UI("Holder", counter)).Add<Image>().type = Image.Type.Filled;

            var info = UI("Game Info", gui, 0, 480);
            var col2 = UI("Col 2", info);
            Tmp(UI("Score", col2), "SCORE: 0");
            var back = UI("Back", col2, 0, -60);
            Tmp(UI("Level Goal", back, -150, 0), "");
            Tmp(UI("ReachGoalEffect", back, -150, 0, active: false), "GOAL");
            Tmp(UI("MexicanDie", back), "0");
            Tmp(UI("Total", back, 150, 0), "");
            UI("Skazaljka", UI("Col 3", info, 600, 0)).Add<Image>();
            Tmp(UI("GreenCardNo", UI("Game Info 2", gui, -800, 480)), "0");
            var info3 = UI("Game Info 3", gui, 800, 480);
            Tmp(UI("Coin", info3), "0");
            UI("CoinEffect", info3, active: false).Add<DisableGameObjectAfter>().disable_after = 1;
            // The pause button calls Game.Pause directly and is labelled "PAUSE".
            Btn(gui, "Pause Button", 880, 380, game.Pause, "PAUSE");

            // Weapon icons: each calls Game.SelectIcon with its WeaponDefine name ("Move" for walking).
            var icons = clips.Icons = UI("Icons Holder", gui, 0, -450, active: false);
            var names = new[] { ("Peach", "PEACH"), ("Bazooka", "BAZOOKA"), ("Bomb", "BOMB"), ("ClusterBomb", "CLUSTERBOMB"), ("Move", "Move"),
                ("Catapult", "CATAPULT"), ("S400", "S400"), ("Hotpepper", "HOTPEPPER"), ("Maddonkey", "MADDONKEY"), ("Tortilla", "TORTILLA") };
            // Ten icons 180 apart, from x = -810 to 810, centred on 0.
            for (int i = 0; i < names.Length; i++)
            {
                var (child, icon) = names[i];
                // icon is declared inside the loop body, so each lambda keeps its own name; "Move"
                // gets no "No/Txt" counter.
                var b = Btn(icons, child, -810 + 180 * i, 0, () => game.SelectIcon(icon), null);
                b.gameObject.Add<Animator>();
                if (icon != "Move") UI("Txt", UI("No", b.gameObject, 50, 50)).Add<Text>();
            }

            // Movement arrows: pressed and released through pointer handlers (Game.MovementIconDown/Up).
            var moves = clips.Movement = UI("Movement Icons", gui, 0, -450, active: false);
            // Arrows at x = -300, 0 and 300; EventTrigger implements the pointer handler
            // interfaces, so Commands' down and up reach these entries.
            foreach (var (dir, x) in new[] { ("Left", -300f), ("Right", 0f), ("Jump", 300f) })
            {
                var arrow = UI(dir, moves, x, 0);
                arrow.Add<Image>();
                var trigger = arrow.Add<EventTrigger>();
                var down = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
                // dir is the foreach variable, fresh in each iteration, so each arrow sends its
                // own name.
                down.callback.AddListener(_ => game.MovementIconDown(dir));
                var up = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
                up.callback.AddListener(_ => game.MovementIconUp(dir));
                trigger.triggers.Add(down);
                trigger.triggers.Add(up);
            }
            // Events at time 0 of the three Icons clips call the HudClips methods of the same
            // names.
            animator.AddClipEvent("Icons=1", 0, "WeaponIcons");
            animator.AddClipEvent("Icons=2", 0, "MovementIcons");
            animator.AddClipEvent("Icons=3", 0, "HideIcons");

            var pause = UI("Pause", gui, active: false);
            Tmp(UI("Title", pause, 0, 200), "PAUSED");
            Btn(pause, "Resume", 0, 0, game.Resume);

            var over = UI("GameOverDialog", gui, active: false);
            Tmp(UI("Title", over, 0, 200), "GAME OVER");
            Btn(over, "Main Menu", -200, -100, game.BackToMainMenu);
            Btn(over, "Retry", 200, -100, game.ResetLevel);

            // WinDialog wires its own "Button" (Next, or Exit on the last level).
            var win = UI("WinDialog", gui, active: false);
            UI("Counting", win).Add<AudioSource>();
            var w = UI("Win", win);
            Tmp(UI("Title", w, 0, 300), "LEVEL COMPLETE");
            Tmp(UI("Total Saved", UI("Saved", w, 0, 150)), "0");
            var bonus = UI("Score", UI("Extra Bonus", w, 0, 50));
            Tmp(UI("ExtraBonusTxt", bonus, -150, 0), "");
            Tmp(UI("ExtraBonusTotalTxt", bonus, 150, 0), "0");
            Tmp(UI("GreencardNo", UI("Used Greencard", w, 0, -50)), "0");
            Tmp(UI("Score", UI("Total Score", w, 0, -150)), "0");
            Tmp(UI("Text", UI("EarnGreenCard", w, 300, 0, active: false)), "+1 GREEN CARD");
            // No listener is added here; the button carries only an Image, a Button and its "Next"
            // Text.
            var next = UI("Button", w, 0, -300);
            next.Add<Image>();
            next.Add<Button>();
            UI("Text", next).Add<Text>().text = "Next";

            // The in-game map: "Map 1".."Map 6", each with its path images, level marker and firework.
            var map = UI("Map GUI", gui, active: false);
            var content = ScrollView(map).content.gameObject;
            var elements = UI("Map Element", content);
            for (int n = 1; n <= 6; n++)
            {
                // Six map pages, 600 apart going down, put "Map 6" at y = -3000; each page has
                // three images at -150, -300 and -450.
                var el = UI("Map " + n, elements, 0, -(n - 1) * 600);
                el.Add<Image>();
                for (int i = 1; i <= 3; i++) UI("Image " + i, el, 0, -150 * i).Add<Image>();
                var marker = UI("Current Level", el, 200, 150, active: false);
                marker.Add<Image>();
                Tmp(UI("Text", marker), "");
                UI("Firework", el, active: false);
            }
            // InGameMap is added after all of its children exist.
            map.Add<InGameMap>();
            return game;
        }

        // --- small shapes ---

        static Rigidbody2D Body(GameObject go, RigidbodyType2D type = RigidbodyType2D.Dynamic)
        {
            // Dynamic unless another body type is passed.
            var b = go.Add<Rigidbody2D>();
            b.bodyType = type;
            return b;
        }

        static BoxCollider2D Box(GameObject go, float w, float h, float offsetY = 0, bool trigger = false)
        {
            var c = go.Add<BoxCollider2D>();
            c.size = new Vector2(w, h);
            // An offsetY of half the height puts the bottom edge on the origin, as with 0.8 for a
            // 1.6-high box.
            c.offset = new Vector2(0, offsetY);
            c.isTrigger = trigger;
            return c;
        }

        static CircleCollider2D Circle(GameObject go, float r, float offsetY = 0, bool trigger = false)
        {
            var c = go.Add<CircleCollider2D>();
            c.radius = r;
            // The second float is the vertical offset, not a second radius.
            c.offset = new Vector2(0, offsetY);
            c.isTrigger = trigger;
            return c;
        }

        static SpriteRenderer Sprite(GameObject go, float w, float h)
        {
            var s = go.Add<SpriteRenderer>();
            s.size = new Vector2(w, h);
            return s;
        }

        /// <summary>
        /// World-space TextMeshPro, used for labels on scene objects rather than on the canvas.
        /// </summary>
        static void Tmp3D(GameObject go, string text) => go.Add<TextMeshPro>().text = text;

    }
}
