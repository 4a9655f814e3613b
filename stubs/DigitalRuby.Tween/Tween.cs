// Stand-in for DigitalRuby's Tween plug-in (not on this machine): keyed float / Vector3 / Quaternion
// tweens ticked once per frame by the engine. Scaled time, or unscaled time for tweens made with
// TweenScaleFunctions.UnscaleTime. A tween started under a key that is still running replaces it (the old
// one's completion never runs); at the end CurrentValue = end, progress runs, then completion once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.Tween
{
    public interface ITween<T> { T CurrentValue { get; } }

    public static class TweenScaleFunctions
    {
        public static readonly Func<float, float> Linear = p => p;
        // Linear progress, but the tween advances by Time.unscaledDeltaTime (checked by reference).
        public static readonly Func<float, float> UnscaleTime = p => p;
        public static readonly Func<float, float> CubicEaseOut = p => 1f - (1f - p) * (1f - p) * (1f - p);
        public static readonly Func<float, float> CubicEaseInOut = p => p < 0.5f ? 4f * p * p * p : 1f - (float)Math.Pow(2f - 2f * p, 3) / 2f;
    }

    public abstract class TweenBase
    {
        internal object Key;
        internal float Elapsed, Duration;
        internal Func<float, float> Scale;
        internal bool Dead;
        internal abstract void Step(float progress);
        internal abstract void Finish();
    }

    public class Tween<T> : TweenBase, ITween<T>
    {
        public T CurrentValue { get; private set; }
        readonly T start, end;
        readonly Func<T, T, float, T> lerp;
        readonly Action<ITween<T>> progress, completion;

        internal Tween(object key, T start, T end, float duration, Func<float, float> scale, Func<T, T, float, T> lerp,
            Action<ITween<T>> progress, Action<ITween<T>> completion)
        {
            Key = key; this.start = start; this.end = end; Duration = duration; Scale = scale;
            this.lerp = lerp; this.progress = progress; this.completion = completion; CurrentValue = start;
        }

        internal override void Step(float p) { CurrentValue = lerp(start, end, Scale(p)); progress?.Invoke(this); }

        internal override void Finish()
        {
            CurrentValue = end;
            progress?.Invoke(this);
            if (!Dead) { Dead = true; completion?.Invoke(this); }
        }
    }

    public static class TweenFactory
    {
        static readonly List<TweenBase> tweens = new List<TweenBase>();

        public static Tween<float> Tween(object key, float start, float end, float duration, Func<float, float> scaleFunc,
            Action<ITween<float>> progress, Action<ITween<float>> completion = null)
            => Add(new Tween<float>(key, start, end, duration, scaleFunc, (a, b, t) => a + (b - a) * t, progress, completion));

        public static Tween<Vector3> Tween(object key, Vector3 start, Vector3 end, float duration, Func<float, float> scaleFunc,
            Action<ITween<Vector3>> progress, Action<ITween<Vector3>> completion = null)
            => Add(new Tween<Vector3>(key, start, end, duration, scaleFunc, (a, b, t) => a + (b - a) * t, progress, completion));

        public static Tween<Quaternion> Tween(object key, Quaternion start, Quaternion end, float duration, Func<float, float> scaleFunc,
            Action<ITween<Quaternion>> progress, Action<ITween<Quaternion>> completion = null)
            => Add(new Tween<Quaternion>(key, start, end, duration, scaleFunc, Nlerp, progress, completion));

        // Normalised linear blend along the shorter arc.
        static Quaternion Nlerp(Quaternion a, Quaternion b, float t)
        {
            float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1f : 1f;
            float x = a.x + (s * b.x - a.x) * t, y = a.y + (s * b.y - a.y) * t, z = a.z + (s * b.z - a.z) * t, w = a.w + (s * b.w - a.w) * t;
            float n = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            return n > 0 ? new Quaternion(x / n, y / n, z / n, w / n) : b;
        }

        static Tween<T> Add<T>(Tween<T> t)
        {
            foreach (var old in tweens.ToArray())
                if (Equals(old.Key, t.Key)) { old.Dead = true; tweens.Remove(old); }
            tweens.Add(t);
            return t;
        }

        public static void Clear()
        {
            foreach (var t in tweens) t.Dead = true;
            tweens.Clear();
        }

        // Called by the engine once per frame.
        internal static void Tick()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.Dead) continue;
                t.Elapsed += ReferenceEquals(t.Scale, TweenScaleFunctions.UnscaleTime) ? Time.unscaledDeltaTime : Time.deltaTime;
                if (t.Elapsed >= t.Duration) { tweens.Remove(t); t.Finish(); }
                else t.Step(t.Elapsed / t.Duration);
            }
        }
    }
}
