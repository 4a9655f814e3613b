/*
 * Static walking and jumping for the player whose turn it is, driven by calling Start once and
 * then Update and FixedUpdate from outside. A turn start picks up the current player and refills a
 * 5-second movement timer, but leaves Active false until other code sets it. Update reads input or
 * the override values, drives the animator and counts the timer down. When the timer runs out,
 * Exit ends the turn. FixedUpdate applies the horizontal velocity and jumps. Players without a
 * Rigidbody2D leave CurrentPlayer null, which turns both updates into no-ops.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Spine.Unity;

namespace BeltaFen.App.Game.Players.Components
{
    public class Movement
    {
        public static float         Speed = 2.0f;
        public static float         JumpForce = 250.0f;
        public static bool          FacingRight = true;

        /// <summary>
        /// -1, 0 or 1 from input, or OverrideMove when that is non-zero; shared by Update and
        /// FixedUpdate.
        /// </summary>
        static float                Move = 0.0f;
        public static float         OverrideMove = 0.0f;
        public static bool          OverrideJump = false; 

        public static bool          Active = false;
        static bool                 Jump = false;

        static Vector2              TargetVelocity = Vector2.zero;
        /// <summary>
        /// Running state that Vector2.SmoothDamp keeps between FixedUpdate calls, not the body's
        /// velocity.
        /// </summary>
        static Vector2              velocity = Vector3.zero;

        /// <summary>
        /// Seconds before another jump is allowed; set to 0.2 on each jump and counted down in
        /// Update.
        /// </summary>
        static float                jumpDelay = 0;

        static PlayerItemStruct     CurrentPlayer;

        // Moving timer

        static float                MovingTime = 5.0f;

        public static float         MovingProgress = 0.0f;
        public static float         MovingProgressTime = 0.0f;

        public static void Start()
        {
            // Each call adds another subscription, so calling Start twice would run the turn
            // handlers twice per event.
            PlayersTurnBasedController.OnTurnBeginEvent += OnNewTurnBegin;
            PlayersTurnBasedController.OnTurnEndEvent += OnNewTurnEnd;
        }

        static void OnNewTurnBegin()
        {
            Active = false;
            CurrentPlayer = PlayersTurnBasedController.CurrentPlayer;

            if (CurrentPlayer.Components.Rigidbody2D == null)
            {
                CurrentPlayer = null;
                return;
            }

            // A fresh turn gets the full 5 seconds and a full counter.
            MovingProgressTime = MovingTime;
            MovingProgress = 1.0f;
        }

        static void OnNewTurnEnd()
        {
            CurrentPlayer = null;
        }

        /// <summary>
        /// Requires CurrentPlayer to be set. Freezing X stops horizontal sliding while Y stays
        /// free, so the player can still fall.
        /// </summary>
        public static void Stop()
        {
            CurrentPlayer.Components.Animator.SetFloat("VelocityX", 0.0f);
            CurrentPlayer.Components.Animator.SetFloat("VelocityY", 0.0f);
            CurrentPlayer.Components.Animator.SetInteger("Move", 0);

            CurrentPlayer.Components.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
        }

        public static void Exit(bool force_stop)
        {
            Active = false;

            Stop();

            BeltaFen.GUI.Game.Instance.ShowHideMovingCounter(false);

            // force_stop true stops movement without ending the turn; false hands control to
            // TurnEnd.
            if (!force_stop)
                GameCircle.Instance.TurnBasedEngine.TurnEnd();
        }

        public static void Update()
        {
            if (CurrentPlayer == null)
                return;

            if (!Active)
                return;

            // Round turns the axis into -1, 0 or 1 alike on both sides: a tilt past half way moves
            // at full speed.
            Move = Mathf.Round(Input.GetAxisRaw("Horizontal"));
            // Only an exact vertical reading of 1 counts as a jump request.
            Jump = Input.GetAxisRaw("Vertical") == 1;

            if (OverrideMove != 0.0f)
                Move = OverrideMove;

            if (OverrideJump)
                Jump = OverrideJump;

            // X is unfrozen only while a move is requested, so an idle player keeps its horizontal
            // position.
            if (Move != 0.0f)
                CurrentPlayer.Components.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
            else
                CurrentPlayer.Components.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;

            // Moving right calls Flip(-1), which clears FlipX; moving left sets it.
            if (Move > 0.0f)
                Flip(-1);
            else if (Move < 0.0f)
                Flip(1);

            CurrentPlayer.Components.Animator.SetFloat("VelocityX", CurrentPlayer.Components.Rigidbody2D.velocity.x);
            CurrentPlayer.Components.Animator.SetFloat("VelocityY", CurrentPlayer.Components.Rigidbody2D.velocity.y);
            CurrentPlayer.Components.Animator.SetInteger("Move", (int)Move);
            CurrentPlayer.Components.Animator.SetBool("OnGround", CurrentPlayer.Components.Human.IsGrounded());

            if (jumpDelay > 0)
                jumpDelay -= Time.deltaTime;

            // Progress is remaining time over 5 s; after 2 s it reads 3/5 = 0.6.
            MovingProgressTime -= Time.deltaTime;
            MovingProgress = (MovingProgressTime / MovingTime);

            BeltaFen.GUI.Game.MovingCounter.fillAmount = MovingProgress;

            // Exit(false) clears Active, so the turn ends once rather than every frame.
            if (BeltaFen.GUI.Game.MovingCounter.fillAmount == 0.0f)
            {
                Exit(false);
            }
        }

        public static void FixedUpdate()
        {
            if (CurrentPlayer == null)
                return;

            if (!Active)
                return;

            // With Move 1 and Speed 2 the target is 2 units/s; vertical speed is kept so gravity
            // and jumps are untouched.
            TargetVelocity.x = Move * Speed;
            TargetVelocity.y = CurrentPlayer.Components.Rigidbody2D.velocity.y;

            // A 0.01 s smoothing time reaches the target speed almost at once while avoiding a
            // hard snap.
            CurrentPlayer.Components.Rigidbody2D.velocity = Vector2.SmoothDamp(CurrentPlayer.Components.Rigidbody2D.velocity, TargetVelocity, ref velocity, 0.01f);

            if (CurrentPlayer.Components.Human.IsGrounded() && Jump && jumpDelay <= 0.0f)
            {
                // Both flags clear on a jump, so an OverrideJump fires only one jump.
                Jump = false;
                OverrideJump = false;
                jumpDelay = 0.2f;

                // Applied once, as a single-step force, only when grounded and after the 0.2 s
                // delay.
                CurrentPlayer.Components.Rigidbody2D.AddForce(new Vector2(0.0f, JumpForce));
            }
        }

        static void Flip(int _dir)
        {
            if (_dir == 1)
            {
                CurrentPlayer.Components.SkeletonAnimation.skeleton.FlipX = true;
            } else
            {
                CurrentPlayer.Components.SkeletonAnimation.skeleton.FlipX = false;
            }
        }
    }
}
