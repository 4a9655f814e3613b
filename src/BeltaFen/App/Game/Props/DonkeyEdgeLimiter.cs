/*
 * Fires the Animator trigger "Rita se" when a layer-10 object tagged "Team1" enters its trigger.
 * It also listens to Spine animation events, where the "kick" case takes no action.
 */
using Spine.Unity;
using UnityEngine;

namespace BeltaFen.App.Game.Props
{
    public class DonkeyEdgeLimiter : MonoBehaviour
    {
        protected Animator Animator;

        private SkeletonAnimation SkeletonAnimation;
        private Rigidbody2D Rigidbody2DKick;

        private void Awake()
        {
            Animator = GetComponent<Animator>();
            SkeletonAnimation = GetComponent<SkeletonAnimation>();
        }


        void Start()
        {
            // Start runs once per instance, so pooled reuse does not add the handler twice.
            SkeletonAnimation.AnimationState.Event += HandleEvent;
        }

        private void Update()
        {

        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.layer == 10 && collision.tag == "Team1")
            {
                Animator.SetTrigger("Rita se");
            }
        }

        void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            switch (e.Data.Name)
            {
                case "kick":
                    break;
            }
        }
    }
}
