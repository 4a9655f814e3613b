/*
 * A projectile variant whose fuse starts only after its first physical collision. It hides
 * Bullet's message methods with new versions that call the base ones, turns off rotation and plays
 * a sound on each collision. ExplodeAfterSecCounter counts down only once Hit is set, and triggers
 * explode the bomb only when that counter is not positive.
 */
using DigitalRuby.Tween;
using UnityEngine;

namespace BeltaFen.App.Game.Props
{
    public class Bomb : Bullet
    {
        private AudioSource AudioSource;
        protected bool Hit = false;

        new private void Awake()
        {
            base.Awake();
            DisableRotation = true;
            AudioSource = GetComponent<AudioSource>();
        }

        new protected void Update()
        {
            FollowRotation();

            if (!Camera2D.Instance.ScreenOverlayWithOffset.Contains(transform.position)) {
                Camera2D.Unfollow(Parent);
                ObjectPoolManager.Instance.Release(Parent);
                GameCircle.Instance.TurnBasedEngine.TurnEnd();
            }

            if (DestroyAfter) {
                DestroyAfterCounter -= Time.deltaTime;
                if (DestroyAfterCounter < 0f) {
                    ObjectPoolManager.Instance.Release(Parent);
                }
            }

            // With ExplodeAfterSec at 0 the counter starts at 0 and this branch never runs, so
            // detonation comes from a trigger instead. After it fires, 100 keeps both this branch
            // and the trigger's counter check from firing again.
            if (Hit && ExplodeAfterSecCounter > 0f) {
                ExplodeAfterSecCounter -= Time.deltaTime;
                if (ExplodeAfterSecCounter < 0f) {
                    Explosion();
                    GameCircle.Instance.TurnBasedEngine.TurnEnd();
                    ExplodeAfterSecCounter = 100f;
                }
            }
        }

        new private void OnEnable()
        {
            base.OnEnable();
            // Runs after base.OnEnable has reset the counter, so a reused bomb waits for a new
            // collision.
            Hit = false;
        }

        new private void OnCollisionEnter2D(Collision2D collision)
        {
            base.OnCollisionEnter2D(collision);
            AudioSource.Play();
            
            Hit = true;
        }

        /// <summary>
        /// Same flow as Bullet's trigger, but the fuse check reads the counter: layer 25 sets it to 0
        /// so the bomb explodes at once, and the next OnEnable arms it again.
        /// </summary>
        new private void OnTriggerEnter2D(Collider2D collision)
        {
            OnTag = collision.tag;
            // Nervos
            if (collision.gameObject.layer == 28) {
                return;
            }

            if (collision.gameObject.layer == 25) {
                ExplodeAfterSecCounter = 0f;
            }

            if (ExplodeAfterSecCounter > 0f) {
                return;
            }

            if (ShowExplosion) {
                return;
            }

            Explosion();
            TweenFactory.Tween("turnend_delay", 0f, 1f, GameCircle.Instance.Settings.Delay_Between_Turns, TweenScaleFunctions.Linear, (t) => {
            }, (t) => {
                GameCircle.Instance.TurnBasedEngine.TurnEnd();
            });
        }
    }
}
