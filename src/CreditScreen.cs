/*
 * Shows a full-screen credits roll that scrolls upward in real time and loops back to its start
 * position, and lets the player hold a skip key to scroll five times faster. OpenPopup resets the
 * roll and allows the skip prompt only once the intro transition finishes. ClosePopup stops the
 * scrolling and hides the prompt.
 */
using System.Collections;
using UnityEngine;

public class CreditScreen : BaseFullScreenPopup
{
    [SerializeField] private RectTransform creditTransfrom;
    [SerializeField] private Vector2 creditStartPos;
    [SerializeField] private Vector2 creditEndPos;
    [SerializeField] private GameObject skipPromptText;

    [SerializeField] float speed;

    bool isShowing;

    Coroutine skipPromptTextCr;
    
    bool enableSkip;

    public UnityEngine.Events.UnityAction OnClosePopup { get; set; }
    private void Update()
    {
        if (isShowing)
        {
            bool isHoldingSkip = InputSystemManager.IsSkipKeyPressed();
            // While the key is held, the prompt coroutine is restarted every frame, so the prompt
            // stays visible until three seconds after release.
            if(isHoldingSkip && enableSkip)
            {
                if(skipPromptTextCr != null)
                    StopCoroutine(skipPromptTextCr);
                
                skipPromptTextCr = StartCoroutine(ShowSkipPromptTextCoroutine());
            }
            
            // Unscaled time keeps the roll moving while the game is paused or slowed, and the
            // fivefold speed-up applies even before enableSkip is set.
            creditTransfrom.Translate(Vector3.up * Time.unscaledDeltaTime * speed * (isHoldingSkip ? 5 : 1));

            // Once the roll's anchored y reaches the end position it jumps back to the start, so
            // the credits loop until closed.
            if (creditTransfrom.anchoredPosition.y >= creditEndPos.y)
            {
                creditTransfrom.anchoredPosition = creditStartPos;
            }
        }
    }

    public override void OpenPopup()
    {
        base.OpenPopup();
        creditTransfrom.anchoredPosition = creditStartPos;
        isShowing = true;
        enableSkip = false;
        mainUiTransition.PlayTransitionIn(() =>
        {
            enableSkip = true;
        });
        skipPromptText.SetActive(false);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        OnClosePopup?.Invoke();
        isShowing = false;
        mainUiTransition.PlayTransitionOut();
        skipPromptText.SetActive(false);
        if(skipPromptTextCr != null)
            StopCoroutine(skipPromptTextCr);
    }
    
    private IEnumerator ShowSkipPromptTextCoroutine() {
        skipPromptText.SetActive(true);
        yield return new WaitForSecondsRealtime(3f);
        skipPromptText.SetActive(false);
        skipPromptTextCr = null;
    }
}
