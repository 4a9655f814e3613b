/*
 * A wall block that reacts to hits from layer 15: it lowers its "Energy" animation value, adds
 * score and offers itself to the wall's queue. If the queue accepts it, it moves to layer 16,
 * shows its counter and may spawn a coin. OnEnable restores layer 11, energy 3 and a hidden
 * counter each time the block is enabled.
 */
using UnityEngine;

namespace BeltaFen.App.Game
{
    public class Block : MonoBehaviour
    {
        [HideInInspector]
        public Animator Animator;

        [HideInInspector]
        public GameObject Counter;

        [HideInInspector]
        public TextMesh TextMesh;

        private Rigidbody2D Rigidbody2D;

        public Block()
        {

        }

        void Awake()
        {
            Rigidbody2D = GetComponent<Rigidbody2D>();

            Animator = GetComponent<Animator>();

            // Needs a child named "Counter" carrying a TextMesh.
            Counter = gameObject.transform.Find("Counter").gameObject;
            TextMesh = Counter.GetComponent<TextMesh>();
        }

        void OnEnable()
        {
            Counter.active = false;

            // block active
            this.gameObject.layer = 11;

            Animator.SetInteger("Energy", 3);
        }

        // Update is called once per frame
        void Update()
        {

        }

        private void FixedUpdate()
        {
        }

        /// <summary>
        /// Layers 14 and 17 return early; hits from any layer other than 15 also do nothing.
        /// </summary>
        void OnTriggerEnter2D(Collider2D collision)
        {
            // BulletOut
            if (collision.gameObject.layer == 14)
                return;

            // ChainsOut
            if (collision.gameObject.layer == 17)
                return;

            // Bullet
            if (collision.gameObject.layer == 15)
            {
                Animator.SetInteger("Energy", 1);

                BeltaFen.GUI.Game.Instance.SetScore(50);

                // The queue decides whether to take the block; it is sent with Height -1 and the
                // parent's name as its side.
                var _accepted = Wall.Instance.QueueController.Add(new Wall.BlockCounterQueueStruct()
                {
                    Block = this,
                    Height = -1,
                    Side = gameObject.transform.parent.name
                });

                if (_accepted == true)
                {
                    this.gameObject.layer = 16;
                    Counter.active = true;

                    // The int Range excludes 20, so this draws 0 to 19 and passes 1 time in 20.
                    if (UnityEngine.Random.Range(0, 20) == 0)
                    {
                        // Range(1, 2) on ints always returns 1, so the loop runs once: i 0 passes,
                        // i 1 fails.
                        for (var i = 0; i < UnityEngine.Random.Range(1, 2); i++)
                        {
                            var _coin = ObjectPoolManager.Instance.Acquire("Coin Wall", gameObject.transform.position, Quaternion.identity);
                            _coin.SetActive(true);
                        }

                        // Plays only when the sound isn't already playing, so quick successive
                        // coins don't restart it.
                        if (!Wall.Instance.CoinDropSound.isPlaying)
                            Wall.Instance.CoinDropSound.Play();
                    }
                }
            }
        }
    }
}
