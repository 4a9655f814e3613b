// Stand-in for UnityEngine's AudioSource and AudioClip (Unity is not on this machine). No sound is made:
// isPlaying is true from Play (or PlayDelayed) until Stop, Pause, the object going inactive, or the clip's
// length (scaled by pitch) in unscaled time, unless it loops. playOnAwake starts it when enabled, as in Unity.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake = true;
        public float pitch = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] float startedAt;

        public bool isPlaying => playing && clip != null
            && (loop || Time.unscaledTime - startedAt < clip.length / Math.Max(Math.Abs(pitch), 1e-6f));

        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay) { playing = true; startedAt = Time.unscaledTime + delay; }
        public void Stop() => playing = false;
        public void Pause() => playing = false;

        internal override void OnEngineEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void OnEngineDisable() => playing = false;
    }
}
