/*
 * The same fuse-and-burst shell as ClusterBomb, with two differences: each arming collision plays
 * one of two clips, and a trigger contact can detonate it without the fuse. A layer-25 trigger
 * zeroes the counter, so the shell explodes at once through the trigger path and the turn ends
 * after the configured turn delay. Other triggers do this only when the counter is already at or
 * below zero and no explosion is showing. Otherwise Update runs the off-screen release, the
 * release of Parent 4.5 s after the burst, and the fuse countdown.
 */
using DigitalRuby.Tween;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeltaFen.App.Game.Props
{

    public class ClusterBombTrump : Bullet
    {
        private AudioSource AudioSource;

        public GameObject Explosion;
        public float BulletStrength = 250;

        protected List<ClusterBullet> ClusterBullets = new List<ClusterBullet>();

        private bool HitObjectFlag;

        public AudioClip BingSound1;
        public AudioClip BingSound2;

        private void Awake()
        {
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

            for (int c = 0; c < gameObject.transform.childCount; c++)
            {
                ClusterBullets[c].gameObject.active = true;
            }
        }

        private void Update()
        {
            FollowRotation();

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


            

            // The test is on the counter itself, so a counter that has already gone negative never
            // enters this branch again.
            if (ExplodeAfterSecCounter >= 0f && HitObjectFlag == true)
            {
                ExplodeAfterSecCounter -= Time.deltaTime;
                if (ExplodeAfterSecCounter < 0f)
                {

                    for (int c = 0; c < ClusterBullets.Count; c++)
                    {
                        ClusterBullets[c].Shoot(BulletStrength);
                    }

                    SelfExplosion();

                    // After 4.5 s the DestroyAfter branch above returns Parent to the pool.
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

                    // With the counter parked at 100 and ShowExplosion set by SelfExplosion, any
                    // later trigger contact returns early in OnTriggerEnter2D and cannot explode
                    // the shell a second time.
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

            // Random.Range with int bounds excludes the maximum, so it returns 0 or 1 and each
            // clip has an even chance.
            if (UnityEngine.Random.Range(0, 2) == 0)
                AudioSource.clip = BingSound1;
            else
                AudioSource.clip = BingSound2;

            AudioSource.Play();
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // The tag is stored before the layer filter, so even ignored layer-28 contacts
            // overwrite OnTag.
            OnTag = collision.tag;
            if ( collision.gameObject.layer == 28 )
            {
                return;
            }

            if ( collision.gameObject.layer == 25 )
            {
                // A zero counter fails the greater-than-zero test below, so a layer-25 contact
                // always reaches the immediate explosion unless one is already showing.
                ExplodeAfterSecCounter = 0f;
            }

            // While the fuse is still positive, other triggers are ignored and the
            // collision-driven countdown in Update decides when the shell goes off.
            if (ExplodeAfterSecCounter > 0f)
            {
                return;
            }

            if (ShowExplosion == true)
            {
                return;
            }

            Explosion();
            // The fuse is spent, so Update does not burst the shell that has already exploded.
            ExplodeAfterSecCounter = 100f;

            // This path ends the turn after the game's configured delay, not after Update's fixed
            // 2.5 s.
            TweenFactory.Tween(
                    "turnend_delay",
                    0,
                    1,
                    GameCircle.Instance.Settings.Delay_Between_Turns,
                    TweenScaleFunctions.Linear,
                    (t) => { 
                        //progress 
                    },
                    (t) => {
                        GameCircle.Instance.TurnBasedEngine.TurnEnd();
                    }
                );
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
