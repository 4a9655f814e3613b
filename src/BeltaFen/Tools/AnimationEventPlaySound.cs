/*
 * Caches the object's AudioSource in Awake and plays it each time Play is invoked.
 */
using UnityEngine;

namespace BeltaFen.Tools
{
    public class AnimationEventPlaySound : MonoBehaviour
    {
        protected AudioSource AudioSource;

        private void Awake()
        {
            AudioSource = GetComponent<AudioSource>();
        }

        private void Play()
        {
            AudioSource.Play();
        }
    }
}
