/*
 * Drives one action button in the UI: it shows styled text, an icon and an optional hover tooltip,
 * and runs a single stored callback when OnClickActionButton is called. An optional countdown,
 * started with SetTimerToAutoInteraction, fills timerSlider each frame in Update and calls
 * OnClickActionButton itself when it runs out. The countdown waits while the travel controller
 * reports the player at the Maximum or Enforce boundary state. Clicking or transitioning out stops
 * the countdown, so the callback cannot fire later on its own.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ActionButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Button                 button;
    [SerializeField] private TMPro.TextMeshProUGUI  text;
    [SerializeField] private Image                  icon;
    [SerializeField] private TMPro.TextMeshProUGUI  optionalText;
    [SerializeField] private GameObject             clearedImage;
    [SerializeField] private Slider                 timerSlider;
    [SerializeField] private UiTransitionComponent  uiTransition;

    /// <summary>
    /// Only one callback is kept, because AddOnClickListener replaces it rather than adding to it.
    /// </summary>
    private UnityAction interactAction;
    
    private float autoTimer;
    private float currentTimer;
    private bool isTriggerAutoInteract;
    private string toolTipText;
    private TravelController travelController;

    /// <summary>
    /// The countdown pauses rather than resets at the blocked boundary states, and currentTimer
    /// keeps its value. With autoTimer 5 and 3 seconds already counted, the action fires after 2
    /// more unblocked seconds.
    /// </summary>
    private void Update()
    {
        if (isTriggerAutoInteract)
        {
            if (travelController == null)
            {
                // Looked up lazily on the first counting frame and cached from then on.
                travelController = SceneController.Inst.GetGameController<TravelController>();
            }

            if (travelController.CurrentPlayerBoundaryState == StreamingIslandLocationPoint.PlayerBoundaryStates.Maximum ||
                travelController.CurrentPlayerBoundaryState == StreamingIslandLocationPoint.PlayerBoundaryStates.Enforce)
            {
                return;
            }

            currentTimer += Time.deltaTime;
            timerSlider.value = currentTimer;
            
            // Reaching autoTimer goes through OnClickActionButton, which clears
            // isTriggerAutoInteract, so the action fires once per SetTimerToAutoInteraction call.
            if(currentTimer >= autoTimer)
            {
                OnClickActionButton();
            }
        }
    }

    public void SetText(string txt, string tooltip = "", string optionalTxt = "", bool showClearedImage = false)
    {
        // The label is always wrapped in the medalliongold TextMeshPro style. The tooltip,
        // optional text and cleared image are set alongside it, and the last two only when those
        // references are assigned.
        text.SetText("<style=\"medalliongold\">" + txt + "</style>");
        toolTipText = tooltip;

        if (optionalText != null)
        {
            optionalText.text = optionalTxt;
        }

        if (clearedImage != null)
        {
            clearedImage.SetActive(showClearedImage);
        }
    }
    
    public void SetIcon(Sprite iconSprite)
    {
        icon.sprite = iconSprite;
    }

    public void SetToolTipText(string tooltip)
    {
        toolTipText = tooltip;
    }

    public void AddOnClickListener(UnityAction call)
    {
        interactAction = call;
    }

    public void SetButtonEnable(bool enable)
    {
        button.interactable = enable;
    }

    public bool IsButtonEnable()
    {
        return button.interactable;
    }

    /// <summary>
    /// Restarts the countdown from zero. The slider's maxValue matches the timer, so the slider is
    /// full when the action fires. A timer of 0 fires on the first unblocked frame.
    /// </summary>
    public void SetTimerToAutoInteraction(float timer)
    {
        timerSlider.enabled = true;
        autoTimer = timer;
        currentTimer = 0;
        timerSlider.maxValue = timer;
        isTriggerAutoInteract = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        GlobalTooltipPanel.inst.HideTooltip();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (toolTipText != "")
        {
            GlobalTooltipPanel.inst.ShowToolTip(toolTipText);
        }
    }
    
    public void OnClickActionButton()
    {
        // Stops Update from counting, so a manual click during the countdown prevents a second,
        // automatic call of the same action.
        if (isTriggerAutoInteract)
        {
            timerSlider.enabled = false;
            currentTimer = autoTimer;
            isTriggerAutoInteract = false;
        }

        GlobalTooltipPanel.inst.HideTooltip();
        interactAction?.Invoke();
    }

    public void PlayTransitionIn(Action onFinishTransitionInCallback = null)
    {
        uiTransition.PlayTransitionIn(onFinishTransitionInCallback);
    }

    public void PlayTransitionOut(Action onFinishTransitionInCallback = null)
    {
        // This is the same stop as in OnClickActionButton, so a button leaving the screen never
        // fires its action later by itself.
        if (isTriggerAutoInteract)
        {
            timerSlider.enabled = false;
            currentTimer = autoTimer;
            isTriggerAutoInteract = false;
        }

        uiTransition.PlayTransitionOut(onFinishTransitionInCallback);
    }

    public UiTransitionState TransitionState()
    {
        return uiTransition.transitionState;
    }
}
