// Stand-in for UnityEngine's Animator (Unity is not on this machine). No clips are played: it keeps its bool and
// integer parameters (floats are read by no one, so they are dropped), and the scene may give it clip events
// ("when trigger or bool X is set, or integer X is set to V (key "X=V"), after t seconds of scaled time, or of
// unscaled time with updateMode UnscaledTime, send message M to this object and raise Spine event E"), which is
// how the clips' animation events reach the scripts. Pending events wait while the animator is inactive or
// disabled, and are dropped when it gets disabled (the clip stops); setting the parameter again restarts them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, UnscaledTime }

    public class Animator : Behaviour
    {
        [Serializable]
        class ClipEvent { public string Key, Message, SpineEvent; public float Seconds; }

        class Pending { public ClipEvent Event; public float Left; }

        [SerializeField] List<ClipEvent> clipEvents = new List<ClipEvent>();
        readonly List<Pending> pending = new List<Pending>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;

        public void AddClipEvent(string parameter, float seconds, string message, string spineEvent = null)
            => clipEvents.Add(new ClipEvent { Key = parameter, Seconds = seconds, Message = message, SpineEvent = spineEvent });

        public void SetBool(string name, bool value) { bools[name] = value; if (value) Fire(name); }
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        // A trigger is a bool that stays set (no state machine consumes it here).
        public void SetTrigger(string name) { bools[name] = true; Fire(name); }
        public void SetInteger(string name, int value) { ints[name] = value; Fire(name + "=" + value); }
        public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
        public void SetFloat(string name, float value) { }

        void Fire(string key)
        {
            foreach (var e in clipEvents)
                if (e.Key == key)
                {
                    pending.RemoveAll(p => p.Event == e);
                    pending.Add(new Pending { Event = e, Left = e.Seconds });
                }
            if (pending.Count > 0 && !Engine.animators.Contains(this)) Engine.animators.Add(this);
        }

        // Each frame, by the engine.
        internal void Tick()
        {
            if (pending.Count == 0) { Engine.animators.Remove(this); return; }
            if (!engineEnabled) return;
            foreach (var p in pending.ToArray())
            {
                p.Left -= updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
                if (p.Left > 0f || !pending.Remove(p)) continue;
                if (p.Event.Message != null) Engine.Send(gameObject, p.Event.Message);
                if (p.Event.SpineEvent != null) GetComponent<Spine.Unity.SkeletonAnimation>()?.AnimationState.RaiseEvent(p.Event.SpineEvent);
                if (!engineEnabled) break;
            }
        }

        internal override void OnEngineDisable() => pending.Clear();
    }
}
