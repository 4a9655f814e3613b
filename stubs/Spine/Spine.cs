// Stand-in for the Spine runtime and spine-unity (Esoteric Software; not on this machine): the
// SkeletonAnimation component with its skeleton (ScaleX / FlipX) and an AnimationState whose Event
// subscribers receive the animation events. No skeletal animation is played; the engine's Animator
// clip events raise the named events through AnimationState.RaiseEvent.
namespace Spine
{
    public class EventData
    {
        public EventData(string name) { Name = name; }
        public string Name { get; }
    }

    public class Event
    {
        public Event(EventData data) { Data = data; }
        public EventData Data { get; }
    }

    public class TrackEntry { }

    public class Skeleton
    {
        public float ScaleX = 1f;
        // Flipping on X is a negative ScaleX.
        public bool FlipX { set => ScaleX = value ? -System.Math.Abs(ScaleX) : System.Math.Abs(ScaleX); }
    }

    public class AnimationState
    {
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
        public event TrackEntryEventDelegate Event;

        // Called by the engine's Animator for a scene-given clip event.
        public void RaiseEvent(string name) => Event?.Invoke(new TrackEntry(), new Event(new EventData(name)));
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        public Skeleton skeleton { get; } = new Skeleton();
        public Spine.AnimationState AnimationState { get; } = new Spine.AnimationState();
    }
}
