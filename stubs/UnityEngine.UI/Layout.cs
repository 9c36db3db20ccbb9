// Stand-in for uGUI's layout, scrolling, masking, scaling and raycasting components: they hold their settings; no layout pass is run.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float minWidth = -1f;
        public float minHeight = -1f;
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
        public float flexibleWidth = -1f;
        public float flexibleHeight = -1f;
        public int layoutPriority = 1;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment;
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true;
        public bool childForceExpandHeight = true;
        public bool childControlWidth = true;
        public bool childControlHeight = true;
        public bool childScaleWidth;
        public bool childScaleHeight;
        public bool reverseArrangement;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Corner startCorner;
        public Axis startAxis;
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit;
        public FitMode verticalFit;
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode;
        public float scaleFactor = 1f;
        public float referencePixelsPerUnit = 100f;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic = true;
        public Graphic graphic => GetComponent<Graphic>();
        public RectTransform rectTransform => transform as RectTransform;
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
        public Vector4 padding;
        public Vector2Int softness;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
        public bool useGraphicAlpha = true;
    }

    public class Outline : Shadow { }

    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }
        public BlockingObjects blockingObjects = BlockingObjects.None;
        public bool ignoreReversedGraphics = true;
        public LayerMask blockingMask;
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IScrollHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public float scrollSensitivity = 1f;
        public Scrollbar horizontalScrollbar;
        public Scrollbar verticalScrollbar;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 m_Position = new Vector2(0f, 1f);

        public Vector2 normalizedPosition
        {
            get => m_Position;
            set { if (m_Position == value) return; m_Position = value; onValueChanged.Invoke(value); }
        }
        public float horizontalNormalizedPosition { get => m_Position.x; set => normalizedPosition = new Vector2(value, m_Position.y); }
        public float verticalNormalizedPosition { get => m_Position.y; set => normalizedPosition = new Vector2(m_Position.x, value); }
        public void StopMovement() => velocity = Vector2.zero;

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
