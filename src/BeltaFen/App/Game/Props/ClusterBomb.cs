/*
 * A pooled shell that arms on its first collision with anything outside layer 28, runs down a
 * fuse, then fires every child ClusterBullet and blows itself up. Awake gathers the ClusterBullet
 * on each direct child once. OnEnable resets the shell and reactivates those children for reuse.
 * Update runs three checks in order: the off-screen release, the release of Parent after the
 * burst, and the fuse. A tween ends the turn 2.5 s after the burst.
 */
using DigitalRuby.Tween;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeltaFen.App.Game.Props
{

    public class ClusterBomb : Bullet
    {
        private AudioSource AudioSource;

        public GameObject Explosion;
        public float BulletStrength = 250;

        /// <summary>
        /// Awake fills this in child order and runs once per instance, so OnEnable can index it by
        /// child number and the list does not grow on reuse.
        /// </summary>
        protected List<ClusterBullet> ClusterBullets = new List<ClusterBullet>();

        private bool HitObjectFlag;

        private void Awake() {
            base.Awake();

            DisableRotation = false;

            for (int c = 0; c < gameObject.transform.childCount; c++)
            {
                ClusterBullets.Add(gameObject.transform.GetChild(c).GetComponent<ClusterBullet>());
            }

            AudioSource = GetComponent<AudioSource>();
        }

        private void OnEnable() {
            base.OnEnable();

            HitObjectFlag = false;

            Explosion.active = false;
            DestroyAfter = false;

            SpriteRenderer.enabled = true;

            Rigidbody2D.bodyType = RigidbodyType2D.Dynamic;

            ShowExplosion = false;

            // Child count and list length match because the list was built from these same
            // children. Reactivating each bullet makes its own OnEnable restore its start pose and
            // state.
            for (int c = 0; c < gameObject.transform.childCount; c++)
            {
                ClusterBullets[c].gameObject.active = true;
            }
        }

        private void Update()
        {
            FollowRotation();

            // Leaving the padded screen area releases the whole Parent object to the pool and ends
            // the turn at once.
            if (Camera2D.Instance.ScreenOverlayWithOffset.Contains(transform.position) == false)
            {
                Camera2D.Unfollow(Parent);
                ObjectPoolManager.Instance.Release(Parent);
                GameCircle.Instance.TurnBasedEngine.TurnEnd();
            }

            if (DestroyAfter == true)
            {
                DestroyAfterCounter -= Time.deltaTime;
                if (DestroyAfterCounter < 0f)
                {
                    ObjectPoolManager.Instance.Release(Parent);
                }
            }

            // The fuse counts down only after a collision has set HitObjectFlag. SelfExplosion
            // clears that flag, which stops the countdown once the shell has burst.
            if (ExplodeAfterSec > 0f && HitObjectFlag == true )
            {
                ExplodeAfterSecCounter -= Time.deltaTime;
                if (ExplodeAfterSecCounter < 0f)
                {

                    for (int c = 0; c < ClusterBullets.Count; c++)
                    {
                        ClusterBullets[c].Shoot(BulletStrength);
                    }

                    SelfExplosion();

                    // The hidden shell lingers for 4.5 s while the explosion plays, then the
                    // DestroyAfter branch above returns Parent to the pool.
                    DestroyAfterCounter = 4.5f;

                    TweenFactory.Tween(
                        "turnend_delay",
                        0,
                        1,
                        2.5f,
                        TweenScaleFunctions.Linear,
                        (t) => { 
                            //progress 
                        },
                        (t) => {
                            GameCircle.Instance.TurnBasedEngine.TurnEnd();
                        }
                    );

                    // This parks the counter far above zero, so a later collision that sets
                    // HitObjectFlag again cannot burst the shell right away.
                    ExplodeAfterSecCounter = 100f;
                }
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.layer == 28)
            {
                return;
            }

            HitObjectFlag = true;
            AudioSource.Play();
        }

        protected void SelfExplosion()
        {
            if (DamageRange != null)
            {
                DamageRange.active = true;
            }

            Camera2D.Shake(0.6f, 2.9f);
            Camera2D.Unfollow(gameObject.transform.parent.gameObject);

            Explosion.active = true;

            DestroyAfter = true;

            SpriteRenderer.enabled = false;

            HitObjectFlag = false;
            Rigidbody2D.velocity = Vector2.zero;
            Rigidbody2D.bodyType = RigidbodyType2D.Static;

            ShowExplosion = true;
        }

    }
}
