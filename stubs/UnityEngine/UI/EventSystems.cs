// Stand-in for UnityEngine.EventSystems: the EventSystem (current selection, OnSelect, and the
// submit that the start drives), event data, the handler
// interfaces and ExecuteEvents.Execute, which calls a handler on every active and enabled
// component of the target that implements it.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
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

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            List<T> handlers = new List<T>();
            foreach (Component c in target.GetComponents<Component>()) {
                if (!(c is T)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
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

        // Selects the new object (ISelectHandler). A call made from inside OnSelect is ignored, as in Unity.
        public void SetSelectedGameObject(GameObject obj)
        {
            if (selecting || obj == selected) return;
            if (obj == null) obj = null;
            selecting = true;
            try {
                BaseEventData data = new BaseEventData(this);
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

        internal static void Reset()
        {
            all.Clear();
            currentSystem = null;
        }
    }
}
