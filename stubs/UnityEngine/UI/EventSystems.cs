// Stand-in for UnityEngine.EventSystems: the EventSystem (current selection, OnSelect/OnDeselect,
// submit and explicit-navigation moves that the start drives), event data, the handler
// interfaces and ExecuteEvents.Execute, which calls a handler on every active and enabled
// component of the target that implements it.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }

    public enum MoveDirection { Left, Up, Right, Down, None }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used { get { return m_Used; } }
        public virtual void Use() { m_Used = true; }
        public virtual void Reset() { m_Used = false; }
    }

    public class BaseEventData : AbstractEventData
    {
        EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
        public GameObject selectedObject {
            get { return system != null ? system.currentSelectedGameObject : null; }
            set { if (system != null) system.SetSelectedGameObject(value); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public MoveDirection moveDir { get; set; }
    }

    public class UIBehaviour : MonoBehaviour
    {
        // Behaviour.enabled on an active object (Unity's IsActive).
        public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, d) => h.OnMove((AxisEventData)d);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            List<T> handlers = new List<T>();
            foreach (Component c in target.GetComponents<Component>()) {
                if (!(c is T)) continue;
                Behaviour b = c as Behaviour;
                if (b != null && !(b.enabled && b.gameObject.activeInHierarchy)) continue;
                handlers.Add((T)(object)c);
            }
            foreach (T h in handlers)
                functor(h, eventData);
            return handlers.Count > 0;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> all = new List<EventSystem>();
        static EventSystem currentSystem;
        GameObject selected;
        bool selecting;

        static EventSystem() { Engine.Resetting += Reset; }
        public EventSystem() { all.Add(this); }

        // The set one while it lives, else the first live, active and enabled EventSystem.
        public static EventSystem current {
            get {
                if (currentSystem != null) return currentSystem;
                all.RemoveAll(e => e == null);
                foreach (EventSystem e in all)
                    if (e.IsActive()) return e;
                return null;
            }
            set { currentSystem = value; }
        }

        public GameObject currentSelectedGameObject {
            get { return selected != null ? selected : null; }
        }

        // Deselects the old object (IDeselectHandler), then selects the new one (ISelectHandler).
        // A call made from inside OnSelect/OnDeselect is ignored, as in Unity.
        public void SetSelectedGameObject(GameObject obj)
        {
            if (selecting || obj == selected) return;
            if (obj == null) obj = null;
            selecting = true;
            try {
                BaseEventData data = new BaseEventData(this);
                ExecuteEvents.Execute(selected, data, ExecuteEvents.deselectHandler);
                selected = obj;
                ExecuteEvents.Execute(obj, data, ExecuteEvents.selectHandler);
            } finally {
                selecting = false;
            }
        }

        // Start hook: the input module's submit on the current selection (ISubmitHandler, so
        // Button.onClick and Toggle flips). Nothing happens while this EventSystem is disabled.
        public bool Submit()
        {
            if (!IsActive() || currentSelectedGameObject == null) return false;
            return ExecuteEvents.Execute(currentSelectedGameObject, new BaseEventData(this), ExecuteEvents.submitHandler);
        }

        // Start hook: the input module's move (x, y each -1, 0 or 1) along the selection's navigation.
        public bool Move(float x, float y)
        {
            if (!IsActive() || currentSelectedGameObject == null) return false;
            AxisEventData data = new AxisEventData(this);
            data.moveDir = x < 0 ? MoveDirection.Left : x > 0 ? MoveDirection.Right : y > 0 ? MoveDirection.Up : y < 0 ? MoveDirection.Down : MoveDirection.None;
            if (data.moveDir == MoveDirection.None) return false;
            return ExecuteEvents.Execute(currentSelectedGameObject, data, ExecuteEvents.moveHandler);
        }

        internal static void Reset()
        {
            all.Clear();
            currentSystem = null;
        }
    }
}
