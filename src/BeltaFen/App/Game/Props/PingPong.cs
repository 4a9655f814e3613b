/*
 * A Bullet that keeps its rotation fixed and plays its sound on every collision, after the base
 * collision handling runs.
 */
using UnityEngine;

namespace BeltaFen.App.Game.Props
{
    public class PingPong : Bullet
    {
        private AudioSource AudioSource;


        private void Awake()
        {
            base.Awake();

            DisableRotation = true;

            AudioSource = GetComponent<AudioSource>();
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            base.OnCollisionEnter2D(collision);

            AudioSource.Play();
        }

    }
}
