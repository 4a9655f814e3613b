/*
 * A pooled projectile on a child of the object that carries the Rigidbody2D. Fire launches the
 * parent body; each physics step adds wind, and each frame turns this object to face its velocity.
 * It explodes on a trigger or, when ExplodeAfterSec is set, when its fuse runs out. Explosion
 * hides it and starts a short countdown that releases the parent to the pool, and each way a
 * flight can end calls TurnEnd. OnEnable resets the per-flight state for reuse.
 */
using DigitalRuby.Tween;
using UnityEngine;

namespace BeltaFen.App.Game.Props
{
    public class Bullet : MonoBehaviour
    {
        public float SpeedAdjustment = 2f;
        public float ExplodeAfterSec = 0f;
        protected bool DisableRotation = false;
        protected float ExplodeAfterSecCounter;
        protected Rigidbody2D Rigidbody2D;
        protected bool ShowExplosion;
        protected GameObject DamageRange;
        protected GameObject Parent;
        protected SpriteRenderer SpriteRenderer;
        protected bool DestroyAfter = false;
        protected float DestroyAfterCounter = 0.05f;
        protected string OnTag = string.Empty;
        protected void Awake()
        {
            Parent = transform.parent.gameObject;
            SpriteRenderer = GetComponent<SpriteRenderer>();
            Rigidbody2D = Parent.GetComponent<Rigidbody2D>();

            // Find returns null when there is no Damage Area child, and reading .gameObject then
            // throws, which the catch turns into a null DamageRange.
            try {
                DamageRange = Parent.transform.Find("Damage Area").gameObject;
            } catch (System.Exception) {
                DamageRange = null;
            }
        }

        protected void Update()
        {
            FollowRotation();

            // Leaving the offset screen area counts as a miss: the parent is released and the turn
            // ends without an explosion.
            if (!Camera2D.Instance.ScreenOverlayWithOffset.Contains(transform.position)) {
                Camera2D.Unfollow(Parent);
                ObjectPoolManager.Instance.Release(Parent);
                GameCircle.Instance.TurnBasedEngine.TurnEnd();
            }

            // DestroyAfter is set by Explosion. The parent then goes back to the pool about 0.2 s
            // later, the value OnEnable sets, which replaces the field's 0.05.
            if (DestroyAfter) {
                DestroyAfterCounter -= Time.deltaTime;
                if (DestroyAfterCounter < 0f) {
                    ObjectPoolManager.Instance.Release(Parent);
                }
            }

            if (ExplodeAfterSec > 0f) {
                ExplodeAfterSecCounter -= Time.deltaTime;
                if (ExplodeAfterSecCounter < 0f) {
                    Explosion();
                    GameCircle.Instance.TurnBasedEngine.TurnEnd();
                    ExplodeAfterSecCounter = 100f;
                }
            }
        }

        protected void FixedUpdate()
        {
            Rigidbody2D.AddForce(GameCircle.Instance.LevelSettings.WindDirectionVector);
        }

        protected void OnEnable()
        {
            ExplodeAfterSecCounter = ExplodeAfterSec;
            if (DamageRange != null) {
                DamageRange.active = false;
            }
            ShowExplosion = false;
            DestroyAfter = false;
            DestroyAfterCounter = 0.2f;
            SpriteRenderer.enabled = true;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            OnTag = collision.tag;
            // Nervos
            if (collision.gameObject.layer == 28) {
                return; 
            }
            
            if (collision.gameObject.layer == 25) {
                // Layer 25 forces an instant explosion. The fuse of this flight is spent (100, as in
                // Update), and OnEnable arms it again from ExplodeAfterSec for the next use.
                ExplodeAfterSecCounter = 100f;
            }

            // A bullet with a fuse ignores every trigger except layer 25, and ShowExplosion stops
            // a second trigger from exploding it again.
            if (ExplodeAfterSec > 0f && collision.gameObject.layer != 25) {
                return;
            }
            
            if (ShowExplosion) {
                return;
            }

            Explosion();
            // The turn ends Delay_Between_Turns seconds after the explosion; the tween serves only
            // as a timer.
            TweenFactory.Tween("turnend_delay", 0f, 1f, GameCircle.Instance.Settings.Delay_Between_Turns, TweenScaleFunctions.Linear, (t) => {
            }, (t) => {
                GameCircle.Instance.TurnBasedEngine.TurnEnd();
            });
        }

        protected void OnCollisionEnter2D(Collision2D collision)
        {
            OnTag = collision.collider.tag;
        }
        private void OnCollisionExit2D(Collision2D collision)
        {
            OnTag = string.Empty;
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            OnTag = string.Empty;
        }

        public void Fire(Vector2 _velocity)
        {
            Rigidbody2D.isKinematic = false;

            // Example: input (3, 4) with SpeedAdjustment 2 and WindDirection 1 gives a velocity of
            // (7, 8).
            Vector2 velocity = _velocity * SpeedAdjustment;
            velocity.x += GameCircle.Instance.LevelSettings.WindDirection;
            Rigidbody2D.velocity = velocity;

        }

        protected void Explosion()
        {
            if (DamageRange != null) {
                DamageRange.active = true;
            }
            
            ObjectPoolManager.Instance.Acquire(GetExplosion(), gameObject.transform.position, Quaternion.identity);

            if (gameObject.tag != "Weak Weapon") {
                Camera2D.Shake(0.6f, 2.9f);
            }
            // Setting DestroyAfter starts the release countdown in Update, and ShowExplosion
            // blocks further trigger explosions.
            Camera2D.Unfollow(gameObject.transform.parent.gameObject);    
            DestroyAfter = true;
            SpriteRenderer.enabled = false;
            Rigidbody2D.velocity = Vector2.zero;  
            ShowExplosion = true;
        }

        protected void FollowRotation()
        {
            if (DisableRotation) {
                return;
            }
            float angle = Mathf.Atan2(Rigidbody2D.velocity.y, Rigidbody2D.velocity.x) * Mathf.Rad2Deg;
            Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
            // Slerp clamps its factor to 1, so when deltaTime × 100 exceeds 1, as at 60 fps, the
            // sprite snaps straight to the velocity angle; velocity (0, 5) gives 90°.
            transform.rotation = Quaternion.Slerp(transform.rotation, q, Time.deltaTime * 100f);
        }

        /// <summary>
        /// Random.Range(1, 5) on ints gives 1 to 4. The bullet's own "Weak Weapon" tag takes
        /// priority; otherwise OnTag, the tag of the last touched collider (cleared on exit), picks
        /// the ground or air effect.
        /// </summary>
        protected string GetExplosion()
        {
            if (gameObject.tag == "Weak Weapon") {
                return "Hit " + Random.Range(1, 5).ToString();
            }

            if (OnTag == "Ground") {
                return "GroundExplode " + Random.Range(1, 5).ToString();
            }
            return "AirExplode " + Random.Range(1, 5).ToString();
        }
    }
}
