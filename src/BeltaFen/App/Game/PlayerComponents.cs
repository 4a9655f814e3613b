using UnityEngine;
using Spine.Unity;
using BeltaFen.App.Game.Players.Components;

namespace BeltaFen.App.Game
{
    /// <summary>
    /// Components of one player, filled by PlayersTurnBasedController.GrabAllPlayers. Both get
    /// Player; a human also gets Human, Rigidbody2D, SkeletonAnimation, Animator and Aim, the CPU
    /// gets CPU.
    /// </summary>
    public class PlayerComponents
    {
        public BeltaFen.App.Players Player;
        public Human Human;
        public CPU CPU;
        public Rigidbody2D Rigidbody2D;
        public SkeletonAnimation SkeletonAnimation;
        public Animator Animator;
        public Aim Aim;
    }
}
