// Stand-in for uGUI's graphics (Graphic, MaskableGraphic, Image, RawImage, Text): they hold what is set on them; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;
        static Material s_DefaultGraphicMaterial;
        public static Material defaultGraphicMaterial => s_DefaultGraphicMaterial ??= new Material(Shader.Find("UI/Default"));
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// The dirty marks are empty here, while uGUI queues the graphic for a canvas rebuild, so
        /// nothing is rebuilt after a change.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }
        public virtual void Rebuild(CanvasUpdate update) { }
        /// <summary>
        /// Both fades are empty, while uGUI tweens the canvas renderer's color, so Selectable tints
        /// and Toggle checkmarks change nothing visible here.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender, MaxUpdateValue }

    public abstract class MaskableGraphic : Graphic
    {
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        Sprite m_OverrideSprite;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s == null || rectTransform == null) return;
            rectTransform.sizeDelta = s.textureRect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

        public override void SetNativeSize()
        {
            if (m_Texture == null || rectTransform == null) return;
            rectTransform.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
        public bool supportRichText = true;
    }
}
