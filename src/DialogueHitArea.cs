/*
 * Turns left mouse presses during dialogue into the OnDialogueHit callback, and shows or hides the
 * continue prompt and the skip button. While the hit-area image is disabled, Update polls the
 * mouse every frame, so a press anywhere counts. Once EnableHitAreaImage(true) runs, polling stops
 * and only presses that reach the image through the event system's OnPointerDown fire the
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class DialogueHitArea : MonoBehaviour, IPointerDownHandler // required interface when using the OnPointerDown method.
{
    [SerializeField] private Image hitArea;
    [SerializeField] private Button skipButton;
    [SerializeField] private Transform clickToContinueIU;
    public UnityAction OnDialogueHit { get; set; }
    private bool hitAreaIsEnable = false;

    void Update()
    {
        if (!hitAreaIsEnable)
        {
            OnClickWhileDisplayingDialogue();
        }
    }

    public void EnableHitAreaImage(bool enable)
    {
        hitArea.enabled = enable;
        // Keeps the flag in step with the image, so Update stops polling at the same moment the
        // image starts receiving pointer events.
        hitAreaIsEnable = enable;
    }

    public void SetDisplayDramaticUI()
    {
        clickToContinueIU.gameObject.SetActive(true);
        skipButton.gameObject.SetActive(true);
    }

    public void SetDisplayImmersiveUI()
    {
        clickToContinueIU.gameObject.SetActive(true);
    }

    public void HideDialogueUI()
    {
        clickToContinueIU.gameObject.SetActive(false);
        skipButton.gameObject.SetActive(false);
    }

    public void AddSkipListener(UnityAction call)
    {
        skipButton.onClick.AddListener(call);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnClickWhileDisplayingDialogue();
    }

    public bool IsPointerOver()
    {
        return hitArea.isActiveAndEnabled;
    }

    void OnClickWhileDisplayingDialogue()
    {
        if (Mouse.current.leftButton.wasPressedThisFrame)
        {
            OnDialogueHit?.Invoke();
        }
    }
}
