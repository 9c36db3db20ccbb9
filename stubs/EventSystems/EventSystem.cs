// Stand-in for Unity's EventSystems (uGUI): the current EventSystem with its selection, the event data, the handler interfaces and ExecuteEvents. No raycasts are made.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current
        {
            get => systems.Count > 0 ? systems[0] : null;
            set { systems.Remove(value); if (value != null) systems.Insert(0, value); }
        }

        [NonSerialized] GameObject selected;
        bool selecting;
        public GameObject currentSelectedGameObject => selected;
        public bool alreadySelecting => selecting;
        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();

        protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting || selected == this.selected) return;
            selecting = true;
            ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
            this.selected = selected;
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            selecting = false;
        }
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Use() => m_Used = true;
        public virtual void Reset() => m_Used = false;
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem eventSystem;
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        public GameObject selectedObject
        {
            get => eventSystem != null ? eventSystem.currentSelectedGameObject : null;
            set => eventSystem?.SetSelectedGameObject(value, this);
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter;
        public RaycastResult pointerCurrentRaycast;
        public Vector2 position;
        public Vector2 scrollDelta;
        public InputButton button;
    }

    public enum MoveDirection { Left, Up, Right, Down, None }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public MoveDirection moveDir;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public virtual void Process() { }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();
        protected PointerEventData GetLastPointerEventData(int id) => m_PointerData.TryGetValue(id, out var data) ? data : null;
    }

    public class StandaloneInputModule : PointerInputModule
    {
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);

        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (var c in go.GetComponents<Component>())
                if (c is T t && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(t);
            return list;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }
    }
}
