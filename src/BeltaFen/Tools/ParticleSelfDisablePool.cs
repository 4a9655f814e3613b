/*
 * Releases its object to ObjectPoolManager after disable_after seconds of scaled time, and resets
 * the timer so the next use from the pool starts fresh.
 */
using UnityEngine;

namespace BeltaFen.Tools
{
    public class ParticleSelfDisablePool : MonoBehaviour
    {
        public float disable_after;

        private float live;

        // Update is called once per frame
        private void Update()
        {
            if (live >= disable_after)
            {
                live = 0;
                ObjectPoolManager.Instance.Release(gameObject);

            }
            live += Time.deltaTime;
        }

        private void OnEnable()
        {
            live = 0;
        }
    }
}
