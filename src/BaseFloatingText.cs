/*
 * Floating UI element that follows a world-space transform on a screen-space canvas and removes
 * itself after a set lifetime. Init stores the canvas, owner and offset and plays the show
 * transition. Update then re-projects the owner position plus offset every frame. LateUpdate
 * counts unscaled time until it reaches totalLifeDuration. At that point LifeExpireAction
 * unregisters through the RemoveFromParentList hook, plays the hide transition and destroys the
 * object when it ends.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class BaseFloatingText : MonoBehaviour
{
    [SerializeField, Header("Setup (Base)")] protected UiTransitionComponent uiTransition;
    [SerializeField] protected TextMeshProUGUI text;
    [SerializeField] protected RectTransform rt;
    /// <summary>
    /// A value of -1 turns off expiry; LateUpdate never advances life in that case.
    /// </summary>
    [SerializeField] protected float totalLifeDuration;

    [SerializeField, Header("Debug (Base)")] protected bool isInit = false;
    [SerializeField] protected RectTransform screenSpaceRt;
    [SerializeField] protected FloatingTextManager parentUi;
    [SerializeField] protected Transform ownerTransform;
    [SerializeField] protected Vector3 offset;
    [SerializeField] protected float life;
    [SerializeField] protected bool isLifeExpired;

    public virtual void Init(RectTransform inScreenSpaceRt, FloatingTextManager inParentUi, Transform inOwnerTransform, Vector3 inOffset)
    {
        isInit = true;
        screenSpaceRt = inScreenSpaceRt;
        parentUi = inParentUi;
        ownerTransform = inOwnerTransform;
        offset = inOffset;

        uiTransition.PlayTransitionIn(null, false);
    }

    void LateUpdate()
    {
        // isLifeExpired stops LifeExpireAction from running twice while the hide transition is
        // still playing.
        if (isLifeExpired || !isInit || totalLifeDuration == -1)
        {
            return;
        }
        life += Time.unscaledDeltaTime;
        if (life >= totalLifeDuration)
        {
            LifeExpireAction();
        }
    }

    public void LifeExpireAction()
    {
        isLifeExpired = true;

        RemoveFromParentList();
        uiTransition.PlayTransitionOut(delegate
        {
            Destroy(gameObject);
        }, true);
    }

    protected virtual void RemoveFromParentList()
    {

    }

    public bool IsValidTextObject(Transform checkTransform)
    {
        return checkTransform == ownerTransform;
    }

    protected virtual void Update()
    {
        if (!isInit)
        {
            return;
        }

        if (ownerTransform == null)
        {
            return;
        }

        var canvasPos = WorldToCanvasPosition(screenSpaceRt, CameraManager.Inst.MainCamera, (ownerTransform.position + offset));
        rt.anchoredPosition = canvasPos;
    }

    /// <summary>
    /// Viewport coordinates (0..1) are scaled to canvas size, then shifted by size*pivot so the
    /// result is relative to the pivot. For example, a 1920x1080 canvas with a 0.5 pivot maps
    /// viewport (0.5, 0.5) to (960, 540) - (960, 540) = (0, 0).
    /// </summary>
    public static Vector2 WorldToCanvasPosition(RectTransform canvas, Camera camera, Vector3 position)
    {
        Vector2 temp = camera.WorldToViewportPoint(position);
        temp.x *= canvas.sizeDelta.x;
        temp.y *= canvas.sizeDelta.y;
        temp.x -= canvas.sizeDelta.x * canvas.pivot.x;
        temp.y -= canvas.sizeDelta.y * canvas.pivot.y;

        return temp;
    }

    /// <summary>
    /// This replaces the duration instead of adding to it; life is not reset, so a value at or
    /// below the current life expires on the next LateUpdate.
    /// </summary>
    public void SetTotalLifeExpand(float time)
    {
        totalLifeDuration = time;
    }

    public void AddOnCurrentOffset(Vector3 offset)
    {
        this.offset = new Vector3(this.offset.x + offset.x, this.offset.y + offset.y, this.offset.z + offset.z);
    }
}
