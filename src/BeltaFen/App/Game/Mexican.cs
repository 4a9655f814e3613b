/*
 * Drives one pooled Mexican: it freezes its body while air support flies, and it updates its
 * shadow a short moment after contact with layer 8 starts or ends. It reacts to trigger layers by
 * dying, crossing the border or being pushed. Death and crossing both release it to the pool and
 * report to MexicanController, whose counters decide the round.
 */
using UnityEngine;

namespace BeltaFen.App.Game
{
    public class Mexican : MonoBehaviour
    {
        public bool OnBoard = false;

        private Rigidbody2D Rigidbody2D;

        protected bool DeadFlag;
        private bool OnGround;
        private GameObject Shadow;
        private float ShadowDelayCounter;
        private float ShadowDelay = 0.2f;

        protected void Awake()
        {
            Rigidbody2D = GetComponent<Rigidbody2D>();

            Shadow = gameObject.transform.Find("Shadow").gameObject;
        }

        protected void Update()
        {
            // While AirSupport flies the body is Static; otherwise it is Dynamic, except that
            // OnBoard leaves the type unchanged.
            if (AirSupport.Instance.Flying)
            {
                Rigidbody2D.bodyType = RigidbodyType2D.Static;
            }
            else if (!OnBoard)
            {
                Rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
            }

            // The shadow updates only when the 0.2 s timer crosses below zero, so touching and
            // leaving layer 8 within that time restarts it and only the final state shows.
            if (ShadowDelayCounter > 0)
            {
                ShadowDelayCounter -= Time.deltaTime;
                if (ShadowDelayCounter < 0)
                {
                    if (OnGround)
                        Shadow.active = true;
                    else
                        Shadow.active = false;
                }
            }
        }

        protected void OnEnable()
        {
            // Resets state each time the pool re-enables this object; on first activation OnEnable
            // follows Awake, so Rigidbody2D is already set.
            DeadFlag = false;
            OnBoard = false;
            Rigidbody2D.velocity = Vector2.zero;
            Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.layer == 8)
            {
                OnGround = true;

                ShadowDelayCounter = ShadowDelay;
            }
        }

        void OnCollisionExit2D(Collision2D collision)
        {
            if (collision.gameObject.layer == 8)
            {
                OnGround = false;

                ShadowDelayCounter = ShadowDelay;
            }
        }

        protected void OnTriggerEnter2D(Collider2D collision)
        {
            switch (collision.gameObject.layer)
            {
                case 11: //Border
                    // Dead returns early once DeadFlag is set, so an object already counted is not
                    // counted or released again.
                    Dead();
                    DeadFlag = true;
                    break;

                case 18: //Next_Border
                    if (DeadFlag)
                        return;
                    MexicanController.Instance.PassBorder(gameObject);
                    DeadFlag = true;
                    break;
                case 15:
                    if (!OnGround)
                        return;

                    // y is replaced by 100 and x is scaled by -100, pushing away from the other
                    // collider and upward: an object straight to the right gives force (-100,
                    // 100).
                    Vector2 direction = (collision.transform.position - transform.position).normalized;
                    direction.y = 100;
                    direction.x = direction.x * 100 * -1;

                    this.Rigidbody2D.AddForce(direction);
                    break;

                case 31: //S400
                    Dead();
                    DeadFlag = true;
                    break;
            }
        }

        protected void Dead()
        {
            if (DeadFlag)
                return;
            ObjectPoolManager.Instance.Acquire("Mexican Dead", gameObject.transform.position, Quaternion.identity).active = true;
            MexicanController.Instance.TotalMexicansDie++;
            if (MexicanController.Instance.MexicanEvent != null)
                MexicanController.Instance.MexicanEvent(MexicanController.MexicanEventEnum.DIE);
            ObjectPoolManager.Instance.Release(gameObject);
        }
    }
}
