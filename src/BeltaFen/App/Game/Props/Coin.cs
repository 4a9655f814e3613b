/*
 * A pooled pickup that pops upward on enable and fades out over Life seconds. It then credits one
 * coin to the game GUI and returns itself to the pool.
 */
using System;
using TMPro;
using UnityEngine;

namespace BeltaFen.App.Game.Props
{
    public class Coin : MonoBehaviour
    {

        public float Life = 0.5f;
        public float PopUpPower = 70f;
        public float LeftDirection = -1f;
        public float RightDirection = 1f;

        private float LifeCounter;
        private SpriteRenderer SpriteRenderer;
        private Rigidbody2D Rigidbody2D;

        private bool Disabled;


        private void Awake()
        {
            SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            Rigidbody2D = gameObject.GetComponent<Rigidbody2D>();
        }

        protected void OnEnable()
        {
            Disabled = false;

            LifeCounter = Life;

            // The horizontal push is random in [-1, 1] and the vertical push is fixed at 2. For
            // example, x = 0.5 with PopUpPower 70 gives a force of (35, 140).
            Vector2 force = new Vector2( UnityEngine.Random.Range(LeftDirection, RightDirection), 2);
            Rigidbody2D.AddForce(force * PopUpPower);

        }

        protected void OnDisable()
        {
            // Deactivating the object below makes Unity call OnDisable again. The flag makes that
            // second call return, so the coin is counted and released once.
            if(Disabled)
            {
                return;
            }

            Disabled = true;
            gameObject.active = false;

            BeltaFen.GUI.Game.Instance.CoinIncrease();
            ObjectPoolManager.Instance.Release(gameObject);
        }

        private void Update()
        {
            // Alpha falls linearly from 1 to 0. For example, with Life 0.5 and 0.25 s left, alpha
            // is 0.5.
            SpriteRenderer.color = new Color(1f, 1f, 1f, (1f / Life) * LifeCounter);

            LifeCounter -= Time.deltaTime;
            if (LifeCounter < 0f)
            {
                OnDisable();
            }

        }


    }
}
