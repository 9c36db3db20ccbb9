// Stand-in for uGUI's layout, scrolling, masking and raycasting components: they hold their settings; no layout pass is run.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        /// <summary>
        /// Both are empty, while uGUI recomputes the layout under the given root, either at once or
        /// at the next canvas update.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float preferredWidth = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }
        public BlockingObjects blockingObjects = BlockingObjects.None;
        /// <summary>
        /// Returns no hits, while uGUI appends the graphics under the pointer, so pointer events
        /// never reach UI through this raycaster.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IScrollHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public bool horizontal = true;
        public bool vertical = true;
        public float scrollSensitivity = 1f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 m_Position = new Vector2(0f, 1f);

        public Vector2 normalizedPosition
        {
            get => m_Position;
            set { if (m_Position == value) return; m_Position = value; onValueChanged.Invoke(value); }
        }
        public float verticalNormalizedPosition { get => m_Position.y; set => normalizedPosition = new Vector2(m_Position.x, value); }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive()) return;
            var d = data.scrollDelta * scrollSensitivity * 0.01f;
            normalizedPosition = new Vector2(horizontal ? Mathf.Clamp01(m_Position.x + d.x) : m_Position.x, vertical ? Mathf.Clamp01(m_Position.y + d.y) : m_Position.y);
        }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
