/*
 * Deactivates its object once it has been enabled for disable_after seconds, counted in scaled or
 * unscaled time according to ScaleTime; enabling it again restarts the count.
 */
using UnityEngine;

namespace BeltaFen.Tools
{
    public class DisableGameObjectAfter : MonoBehaviour
    {
        public float disable_after;

        public bool ScaleTime = true;

        private float live;

        // Update is called once per frame
        private void Update()
        {
            // The check runs before this frame's time is added, so with disable_after 0 the object
            // deactivates on its first Update.
            if (live >= disable_after)
            {
                live = 0;
                gameObject.active = false;
            }

            if (ScaleTime)
            {
                live += Time.deltaTime;
            }
            else
            {
                live += Time.unscaledDeltaTime;
            }
        }

        private void OnEnable()
        {
            live = 0;
        }
    }
}
