/*
 * A sub-munition that stays parked on its shell until Shoot launches it, then explodes on its
 * first trigger contact outside layer 28. OnEnable restores the local pose set in the editor and a
 * static body, so a pooled shell can reuse its bullets. Shoot makes the body dynamic and pushes it
 * along its up axis. After Explosion, Update counts down and then deactivates the bullet, and
 * FollowRotation keeps it facing its velocity while it flies.
 */
using UnityEngine;

namespace BeltaFen.App.Game.Props
{
    public class ClusterBullet : MonoBehaviour
    {

        public Vector3 StartPosition;
        public Vector3 StartRotation;

        protected Rigidbody2D Rigidbody2D;
        protected GameObject DamageArea;
        protected GameObject FireTail;
        protected SpriteRenderer SpriteRenderer;

        protected bool DestroyAfter;
        protected bool Launch;

        protected float DestroyAfterCounter = .05f;


        private void Awake()
        {
            SpriteRenderer = GetComponent<SpriteRenderer>();
            Rigidbody2D = GetComponent<Rigidbody2D>();
            DamageArea = gameObject.transform.Find("Damage Area").gameObject;
            FireTail = gameObject.transform.Find("Tail").gameObject;
        }

        protected void OnEnable()
        {
            Rigidbody2D.bodyType = RigidbodyType2D.Static;
            transform.localPosition = StartPosition;
            transform.localRotation = Quaternion.Euler(StartRotation);
            Launch = false;
            DestroyAfter = false;
            // This overrides the 0.05 s field initializer, so after a hit the damage area stays
            // active for about 0.2 s before Update deactivates the bullet.
            DestroyAfterCounter = 0.2f;
            DamageArea.active = false;
            FireTail.active = false;
            SpriteRenderer.enabled = true;
        }

        private void Update()
        {
            if (!Launch)
            {
                return;
            }

            FollowRotation();

            if (DestroyAfter == true)
            {
                DestroyAfterCounter -= Time.deltaTime;
                if (DestroyAfterCounter < 0f)
                {
                   gameObject.active = false;
                }
            }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {

            // Unlaunched bullets overlap the shell, so their triggers are ignored until Shoot, and
            // a bullet that has exploded does not explode again.
            if (!Launch || DestroyAfter)
            {
                return;
            }

            if ( collision.gameObject.layer == 28)
            {
                return;
            }


            Explosion();
        }

        protected void Explosion()
        {
            if (DamageArea != null)
            {
                DamageArea.active = true;
            }

            // Int Random.Range excludes 5, so one of four pooled effects, "Hit 1" through "Hit 4",
            // spawns at the impact point.
            ObjectPoolManager.Instance.Acquire( "Hit " + UnityEngine.Random.Range(1,5).ToString(), gameObject.transform.position, Quaternion.identity);

            DestroyAfter = true;
            Rigidbody2D.velocity = Vector2.zero;
            SpriteRenderer.enabled = false;

        }

        public void Shoot(float _strength)
        {
            Rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
            // The force is the shell's BulletStrength, for example 250, along this bullet's up
            // axis as tilted by StartRotation.
            Rigidbody2D.AddForce(transform.up * _strength);
            Launch = true;


            FireTail.active = true;
        }

        protected void FollowRotation()
        {
            if (!Launch)
            {
                return;
            }

            // For example, a velocity of (3, 3) gives 45 degrees. AngleAxis about z then points
            // the local x axis along the flight path.
            float targetAngle = Mathf.Atan2(Rigidbody2D.velocity.y, Rigidbody2D.velocity.x) * Mathf.Rad2Deg;
            Quaternion targetRotation = Quaternion.AngleAxis(targetAngle, Vector3.forward);
            // At 60 fps the blend factor is about 1.67, and Slerp clamps it to 1, so the bullet in
            // effect snaps to the target angle each frame.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 100f);
        }




    }
}
