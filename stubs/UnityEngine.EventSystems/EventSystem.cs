// Stand-in for UnityEngine.EventSystems (Unity UI package; Unity is not on this machine): the event
// system, pointer event data and the handler interfaces that game scripts implement. The player's
// down/up/drag commands call the handlers of the named object directly; IsPointerOverGameObject looks
// for UI under the mouse.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        // The scene's EventSystem sets itself when enabled.
        public static EventSystem current { get; private set; }

        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }

        // True when an active Graphic with raycastTarget on holds Input.mousePosition in its rect (screen
        // units, as on the scenes' overlay canvases: sizeDelta placed around the position by the pivot).
        public bool IsPointerOverGameObject()
        {
            Vector2 m = Input.mousePosition;
            foreach (var go in Engine.AllObjects())
            {
                var g = go.GetComponent<UI.Graphic>();
                if (g == null || !g.enabled || !g.raycastTarget || !go.activeInHierarchy || !(go.transform is RectTransform r)) continue;
                if (new Rect(r.position.x - r.sizeDelta.x * r.pivot.x, r.position.y - r.sizeDelta.y * r.pivot.y, r.sizeDelta.x, r.sizeDelta.y).Contains(m)) return true;
            }
            return false;
        }
        public bool IsPointerOverGameObject(int pointerId) { return IsPointerOverGameObject(); }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

    // The scene wires the movement arrows' press and release to Game.MovementIconDown/Up with this.
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry { public EventTriggerType eventID = EventTriggerType.PointerDown; public TriggerEvent callback = new TriggerEvent(); }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var e in triggers) if (e.eventID == id) e.callback.Invoke(eventData);
        }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
    }
}
