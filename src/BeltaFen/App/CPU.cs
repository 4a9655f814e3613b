/*
 * Drives a computer-controlled player through its turns. At each turn start, GetNextMove turns the
 * skip counter, the tortilla flag and the wall's fill level into a move name, and OnTurnBegin
 * plays that move through Animator triggers and timed tweens. A shot does not leave when its
 * trigger is set but when the Spine animation raises its event, which HandleEvent routes to Shoot
 * with a weapon drawn from a weighted table. EatHotPepper and EatTortilla add pending turns that
 * GetNextMove later spends, and the pepper also parks the character at the WC point until an "Exit
 * from WC" move walks it back. Several moves end the turn from a tween's completion callback
 * rather than at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DigitalRuby.Tween;
using Spine;
using Spine.Unity;

namespace BeltaFen.App
{

    public class CPU : Players
    {
        // Get from inspector
        public GameObject AimConstraint;
        /// <summary>
        /// Added to AimConstraint's position to get the point where Shoot acquires both of its
        /// pooled objects.
        /// </summary>
        public Vector3 AimConstraintOffset = Vector3.zero;

        // Get from inspector
        public float MinAimX = -10f;
        /// <summary>
        /// Bounds for the random launch vector in Shoot: X is drawn between MinAimX and MaxAimX, Y
        /// between MinAimY and MaxAimY, then the vector is scaled by a power drawn between
        /// MinAimPower and MaxAimPower.
        /// </summary>
        public float MaxAimX = -30f;
        public float MinAimY = 5f;
        public float MaxAimY = 8f;
        public float MinAimPower = 0.5f;
        public float MaxAimPower = 5f;

        private Spine.Unity.SkeletonAnimation SkeletonAnimation;
        private Animator Animator;
        protected GameObject RepairWallEffect;
        /// <summary>
        /// Pending turns to give up. EatHotPepper adds 4 and EatTortilla adds 2, and GetNextMove
        /// spends one per turn, using the last one for the exit or tortilla move rather than a
        /// plain skip.
        /// </summary>
        [HideInInspector]
        public int SkipTurn;
        
        /// <summary>
        /// Weighted weapon table, filled in Awake and read each time the shoot animation raises its
        /// event.
        /// </summary>
        private CPUWeaponChance WeaponArsenal = new CPUWeaponChance();

        protected GameObject ParentGameObject;
        protected Vector3 OriginPosition = Vector3.zero;
        /// <summary>
        /// Set by EatTortilla and cleared by GetNextMove at the last pending turn. There it picks
        /// "Eat Up Tortilla" over "Exit from WC", and while it is set, OnTurnBegin leaves the Idle
        /// flag alone.
        /// </summary>
        protected bool EatTortillaFlag;
        protected AudioSource AudioSource;
        /// <summary>
        /// Enabled only between this player's turns: OnTurnBegin turns it off and OnTurnEnd turns
        /// it back on.
        /// </summary>
        protected CircleCollider2D CircleCollider2DShield;

        private void Awake()
        {
            base.Awake();

            // The parent is stored so the exit move can re-parent the character after EatHotPepper
            // has moved it under the WC point; OriginPosition is where that move walks it back to.
            ParentGameObject = this.transform.parent.gameObject;
            OriginPosition = this.transform.position;
            SkeletonAnimation = this.GetComponent<Spine.Unity.SkeletonAnimation>();
            Animator = this.GetComponent<Animator>();
            AudioSource = this.GetComponent<AudioSource>();
            CircleCollider2DShield = this.GetComponent<CircleCollider2D>();
            // Weights add up to 110, so the bazooka owns slots 0–79 (80 in 110), the bomb 80–99
            // (20 in 110) and the cluster bomb 100–109 (10 in 110).
            WeaponArsenal.Add(new CPUWeapon { Chance = 80, WeaponDefine = "Trump Bullet Bazooka" });
            WeaponArsenal.Add(new CPUWeapon { Chance = 20, WeaponDefine = "Trump Bullet Bomb" });
            WeaponArsenal.Add(new CPUWeapon { Chance = 10, WeaponDefine = "Trump Cluster Bomb" });
            RepairWallEffect = this.gameObject.transform.Find("RepairWall").gameObject;
        }

        void Start()
        {
            // Shots are launched from this Spine event handler, so a shoot trigger on its own
            // launches nothing until the animation reaches its event.
            SkeletonAnimation.AnimationState.Event += HandleEvent;
        }

        public void OnTurnBegin()
        {
            CircleCollider2DShield.enabled = false;
            // GetNextMove runs first and may lower SkipTurn and clear EatTortillaFlag before the
            // flag check below reads it.
            string NextMove = GetNextMove();

            if (!EatTortillaFlag)
            {
                Animator.SetBool("Idle", false);
            }

            Camera2D.ZoomOut(1f);

            switch (NextMove)
            {
                case "Shoot":
                    // The int Range returns 0 or 1, so each shoot animation is picked half the
                    // time.
                    if (UnityEngine.Random.Range(0, 2) > 0)
                    {
                        Animator.SetTrigger("Shoot 1");
                    }
                    else
                    {
                        Animator.SetTrigger("Shoot 2");
                    }

                    break;
                case "Repair Wall":
                    // Adds between 10 and 29 blocks, because the int Range excludes 30; the turn
                    // ends when the 1.5-second tween completes.
                    Game.Wall.Instance.AddNewBlock(UnityEngine.Random.RandomRange(10, 30));
                    Animator.SetTrigger("Repair Wall");
                    RepairWallEffect.active = true;
                    Say("Rebuild Wall");
                    TweenFactory.Tween("repair wall", 0, 1, 1.5f, TweenScaleFunctions.Linear,
                        (t) => { },
                        (t) => {
                            Animator.SetBool("Idle", true);
                            Game.GameCircle.Instance.TurnBasedEngine.TurnEnd();
                        });
                    break;
                case "Skip Turn":
                    // A skipped turn only waits one second and then ends.
                    TweenFactory.Tween("Wait", 0, 1, 1f, TweenScaleFunctions.Linear,
                        (t) => { },
                        (t) => {
                            Game.GameCircle.Instance.TurnBasedEngine.TurnEnd();
                        });
                    break;
                case "Exit from WC":
                    // Sets the WC animator to state 2 and waits 2.5 seconds. It then re-parents
                    // the character under its stored parent, walks it back to OriginPosition over
                    // 2.5 seconds and calls OnTurnBegin again. SkipTurn is 0 by then, so the
                    // second call picks a shoot or repair move within the same turn.
                    Game.GameCircle.WCAnimator.SetInteger("State", 2);
                    Animator.SetBool("Idle", true);
                    TweenFactory.Tween("Trump_exit_from_wc", 0, 1, 2.5f, TweenScaleFunctions.Linear,
                        null,
                        (t) => {
                            this.gameObject.transform.parent = ParentGameObject.transform;
                            Animator.SetBool("Idle", true);
                            TweenFactory.Tween("Trump_go_to_origin", this.transform.position, OriginPosition, 2.5f, TweenScaleFunctions.Linear,
                            (t1) =>
                            {
                                this.gameObject.transform.position = t1.CurrentValue;
                            },
                            (t1) =>
                            {
                                OnTurnBegin();
                            });
                        });
                    break;
                case "Eat Up Tortilla":
                    // GetNextMove has already cleared the flag and SkipTurn, so this immediate
                    // re-entry into OnTurnBegin picks a normal move.
                    Say("Eats Taco");
                    OnTurnBegin();
                    break;
            }
        }

        public void OnTurnEnd()
        {
            CircleCollider2DShield.enabled = true;
        }

        public void EatHotPepper()
        {
            // Starting from 0, the next three turns are skipped (4→3, 3→2, 2→1) and the fourth
            // returns "Exit from WC".
            SkipTurn = SkipTurn + 4;
            Animator.SetBool("Idle", false);
            Animator.SetTrigger("Chilly");
            Say("Hit By Chily", 0.2f);

            TweenFactory.Tween("Trump_hit_by_pepper", 0, 1, 0.9f, TweenScaleFunctions.Linear,
                null,
                (t) => {
                    // After 0.9 seconds the character slides from OriginPosition, not from where
                    // it stands, to the WC point over 0.8 seconds. It is then re-parented under
                    // that point, the WC animator is set to state 1, and the turn ends 3 seconds
                    // later.
                    TweenFactory.Tween("Trump_go_to_wc", OriginPosition, Game.GameCircle.WCPoint.transform.position, 0.8f, TweenScaleFunctions.Linear,
                        (t1) => {
                            this.gameObject.transform.position = t1.CurrentValue;
                        },
                        (t1) =>
                        {
                            this.gameObject.transform.parent = Game.GameCircle.WCPoint.transform;
                            Game.GameCircle.WCAnimator.SetInteger("State", 1);
                            TweenFactory.Tween("Trump_in_wc", 0, 1, 3f, TweenScaleFunctions.Linear,
                                null,
                                (t2) => {
                                    Game.GameCircle.Instance.TurnBasedEngine.TurnEnd();
                                });
                        });
                });
        }

        public void EatTortilla()
        {
            EatTortillaFlag = true;
            // Starting from 0, one turn is skipped (2→1) and the next one returns "Eat Up
            // Tortilla".
            SkipTurn = SkipTurn + 2;
            Animator.SetBool("Idle", false);
            Animator.SetTrigger("Tortilla");
            Say("Hit With Taco");
          
            TweenFactory.Tween("Trump_eat_tortilla", 0, 1, 1f, TweenScaleFunctions.Linear,
                null,
                (t2) => {
                    Game.GameCircle.Instance.TurnBasedEngine.TurnEnd();
                });
        }

        private void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            // Only the event named "pali" is acted on; any other Spine event is ignored.
            switch (e.Data.Name)
            {
                case "pali":
                    Shoot(WeaponArsenal.GetRandom());
                    break;
            }
        }

        private void Shoot(string weapon)
        {
            // The first acquired object is not kept. Only the second, named by the weapon, gets a
            // velocity.
            ObjectPoolManager.Instance.Acquire("Trump Shoot 1", AimConstraint.transform.position + AimConstraintOffset, Quaternion.identity);
            GameObject bullet = ObjectPoolManager.Instance.Acquire(weapon, AimConstraint.transform.position + AimConstraintOffset, Quaternion.identity);

            float X = UnityEngine.Random.Range(MinAimX, MaxAimX);
            float Y = UnityEngine.Random.Range(MinAimY, MaxAimY);
            // Velocity is (X, Y) scaled by power. Example: (-20, 6) * 2 gives (-40, 12).
            float power = UnityEngine.Random.Range(MinAimPower, MaxAimPower);

            // The velocity goes to the Bullet component on the bullet's "Engine" child, and the
            // camera then follows the bullet.
            bullet.transform.Find("Engine").GetComponent<Game.Props.Bullet>().Fire(new Vector2(X, Y) * power);
            Camera2D.Follow(bullet);
            this.Animator.SetBool("Idle", true);
        }

        private string GetNextMove()
        {
            string NextMove = string.Empty;
            // While more than one turn is pending, each call uses one of them and skips.
            if (SkipTurn > 1)
            {
                --SkipTurn;
                return "Skip Turn";
            }

            // The last pending turn resets the counter and ends the stay: with the tortilla flag
            // set it eats, otherwise it leaves the WC.
            if (SkipTurn == 1)
            {
                SkipTurn = 0;
                if (EatTortillaFlag)
                {
                    EatTortillaFlag = false;
                    return "Eat Up Tortilla";
                }
                return "Exit from WC";
            }

            // Wall fill is taken over both columns together, against the sum of both column
            // maximums.
            int TotalWallBlockCount = Game.Wall.Instance.LeftColumn.Count + Game.Wall.Instance.RightColumn.Count;
            int MaxWallBlocks = Game.Wall.Instance.MaxBlockLeft + Game.Wall.Instance.MaxBlockRight;
            NextMove = "Shoot";

            // A full wall always shoots, and so does one whose maximum is 0; this also keeps the
            // division below from running with a zero divisor.
            if (MaxWallBlocks == TotalWallBlockCount)
            {
                NextMove = "Shoot";
            }
            else
            {
                // Percentage of blocks present. Example: 15 of 20 gives 5 × 15 = 75, which falls
                // below 80 and goes to the dice; 17 of 20 gives 85 and shoots.
                float WallHealth = (100f / MaxWallBlocks) * TotalWallBlockCount;

                if (WallHealth >= 80)
                {
                    NextMove = "Shoot";
                }
                else
                {
                    // The int RandomRange yields 1, 2 or 3, so the wall is repaired two times in
                    // three and shot from one time in three.
                    int dice = UnityEngine.Random.RandomRange(1, 4);

                    if (dice < 3)
                    {
                        NextMove = "Repair Wall";
                    }
                    else
                    {
                        NextMove = "Shoot";
                    }
                }
            }
           
            return NextMove;
        }

        /// <summary>
        /// Any trigger collider entering makes the character react. A roll of 0 out of 0–2, one
        /// chance in three, also spawns a pooled coin at its position.
        /// </summary>
        void OnTriggerEnter2D(Collider2D collision)
        {
            Animator.SetTrigger("Angry");
            Say("Scream");
            int coin_roll = UnityEngine.Random.Range(0, 3);
            if (coin_roll == 0)
            {
                GameObject SpawnedItem = ObjectPoolManager.Instance.Acquire("Coin", this.gameObject.transform.position, Quaternion.identity);
                SpawnedItem.active = true;
            }
        }

        public class CPUWeaponChance
        {
            private int total = 0;
            private List<CPUWeapon> Weapon = new List<CPUWeapon>();

            /// <summary>
            /// Each new entry takes the half-open range right after the weights already added, and
            /// total becomes the sum of all weights. CPUWeapon is a struct, so the ranges are
            /// written into the copy stored in the list, not into the caller's value.
            /// </summary>
            public void Add(CPUWeapon weapon)
            {
                int from = 0;
                for (int i = 0; i < Weapon.Count; ++i)
                {
                    from = from + Weapon[i].Chance;
                }

                weapon.ChanceFrom = from;
                weapon.ChanceTo = from + weapon.Chance;
                total = from + weapon.Chance;
                Weapon.Add(weapon);
            }

            public string GetRandom()
            {
                // Slot is in [0, total). With an empty table, Range(0, 0) returns 0, no entry
                // matches and the fallback name is returned.
                int slot = UnityEngine.Random.Range(0, total);
                for (int i = 0; i < Weapon.Count; ++i)
                {
                    if (Weapon[i].ChanceFrom <= slot && slot < Weapon[i].ChanceTo)
                        return Weapon[i].WeaponDefine;
                }

                return "Bullet Peach";
            }
        }

        /// <summary>
        /// ChanceFrom is inclusive and ChanceTo exclusive, both set by CPUWeaponChance.Add. The
        /// Range attribute only limits the inspector slider for Chance.
        /// </summary>
        public struct CPUWeapon
        {
            public string WeaponDefine;
            [Range(0, 100)]
            public int Chance;
            public int ChanceFrom;
            public int ChanceTo;
        }
    }
}
