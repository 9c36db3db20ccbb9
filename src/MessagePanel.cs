/*
 * Drives a resizable message log panel with three display states, each setting the panel height,
 * the number of log lines requested and the expand arrow's look. Start binds the reference text
 * field to the MessageSystem singleton and registers UpdateText as its refresh callback, so new
 * messages redraw the panel. State changes go through SetExpandState into UpdatePanel, which sets
 * the line count, calls UpdateText and then animates the height. The toggle handlers choose a
 * message type filter, and UpdateText applies it only while some toggle in the group is on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Narrative;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class MessagePanel : MonoBehaviour
{
    /// <summary>
    /// Target panel heights per state; each one pairs with the line count below it and the text
    /// field height offset after that.
    /// </summary>
    const float MINIMIZE_SIZE = 196;
    const float EXPANDING_SIZE = 530;
    const float HIDDEN_SIZE = 36;
    const int MINIMIZE_LINE = 3;
    const int EXPANDING_LINE = 12;
    const int HIDDEN_LINE = 1;
    const float MINIMIZE_SIZEDELTA_Y = -60;
    const float EXPANDING_SIZEDELTA_Y = -60;
    const float HIDDEN_SIZEDELTA_Y = -10;
    const float BUTTON_DISABLE_DELAY = 0.3f;

    #region Private Variable
    ExpandMessageState state;
    int numLine;
    CurveAnimatedComponent curveAnimatedHelper;
    /// <summary>
    /// Handle to the running height animation, kept so a new state change can stop it before
    /// starting another.
    /// </summary>
    Coroutine frameResizingCoroutine;
    UiTransitionComponent messagePanelTransition;
    #endregion

    #region SerializeField
    [SerializeField] RectTransform panelRect;
    [SerializeField] Image expandArrowImage;
    [SerializeField] TextMeshProUGUI textField;
    [SerializeField] TextMeshProUGUI refTextField;
    [SerializeField] ToggleGroup toggleGroup;
    [SerializeField] Button expandButton;
    #endregion

    #region Private Function
    void Start()
    {
        messagePanelTransition = GetComponent<UiTransitionComponent>();
        curveAnimatedHelper = GetComponent<CurveAnimatedComponent>();
        MessageSystem.GetInstance().BindRefTextField(refTextField);
        MessageSystem.GetInstance().AddTextUpdatCallback(UpdateText);
        UpdatePanel();
    }

    /// <summary>
    /// Filter used only while a toggle is on; it keeps its previous value until a Display handler
    /// receives a selection.
    /// </summary>
    MessageSystem.MessageType currentType;

    #endregion

    public void ChangeExpandState()
    {
        // Steps to the next enum value; reaching RESET wraps back to Minimize, so RESET itself is
        // never kept as a state.
        state = state + 1;
        if (state == ExpandMessageState.RESET)
        {
            state = ExpandMessageState.Minimize;
        }

        SetExpandState(state);

        // Briefly hides the expand button so a second click cannot advance the state again right
        // after the first.
        StartCoroutine(DelayDisableButton());
    }

    public void SetExpandState(ExpandMessageState state)
    {
        this.state = state;
        UpdatePanel();
    }

    private void UpdatePanel()
    {
        // The current height is the animation's start point, so an interrupted animation resumes
        // from wherever it stopped.
        Vector2 size = panelRect.sizeDelta;
        float sizeY = size.y;
        float targetY = 0;

        Vector2 textFieldPos = textField.rectTransform.anchoredPosition;
        Vector2 textFieldSize = textField.rectTransform.sizeDelta;

        switch (state)
        {
            case ExpandMessageState.Minimize:
                textField.gameObject.SetActive(true);
                targetY = MINIMIZE_SIZE;
                numLine = MINIMIZE_LINE;
                textFieldSize.y = MINIMIZE_SIZEDELTA_Y;
                // Fades the arrow fully in over 0.1 seconds; the Hidden case fades it out, while
                // Expand leaves alpha unchanged and only turns the arrow by 180 degrees.
                curveAnimatedHelper.StartAnimation(expandArrowImage.color.a, 1, 0.1f, (val) =>
                {
                    expandArrowImage.color = new Color(expandArrowImage.color.r, expandArrowImage.color.g, expandArrowImage.color.b, val);
                });
                expandArrowImage.rectTransform.localEulerAngles = new Vector3(0, 0, 0);
                break;
            case ExpandMessageState.Expand:
                textField.gameObject.SetActive(true);
                targetY = EXPANDING_SIZE;
                numLine = EXPANDING_LINE;
                textFieldSize.y = EXPANDING_SIZEDELTA_Y;
                expandArrowImage.rectTransform.localEulerAngles = new Vector3(0, 0, 180);
                break;
            case ExpandMessageState.Hidden:
                textField.gameObject.SetActive(false);
                targetY = HIDDEN_SIZE;
                numLine = HIDDEN_LINE;
                textFieldSize.y = HIDDEN_SIZEDELTA_Y;
                curveAnimatedHelper.StartAnimation(expandArrowImage.color.a, 0, 0.1f, (val) =>
                {
                    expandArrowImage.color = new Color(expandArrowImage.color.r, expandArrowImage.color.g, expandArrowImage.color.b, val);
                });
                break;
        }

        textField.rectTransform.anchoredPosition = textFieldPos;
        textField.rectTransform.sizeDelta = textFieldSize;
        // Must run after the switch, because numLine decides how many log lines are fetched.
        UpdateText();

        // Stopping the previous animation keeps two animations from writing sizeDelta at once when
        // states change quickly.
        if (frameResizingCoroutine != null)
            StopCoroutine(frameResizingCoroutine);
        frameResizingCoroutine = curveAnimatedHelper.StartAnimation(sizeY, targetY, 0.2f, (val) =>
        {
            size.y = val;
            panelRect.sizeDelta = size;
        });
    }

    public void UpdateText()
    {
        // With no toggle on, every message type is shown regardless of currentType, so clearing
        // all filters shows everything.
        if (!toggleGroup.AnyTogglesOn())
        {
            textField.text = MessageSystem.GetInstance().GetLastMessagesLog(numLine, MessageSystem.MessageType.All, false);
        }
        else
        {
            textField.text = MessageSystem.GetInstance().GetLastMessagesLog(numLine, currentType, false);
        }
    }

    #region Transition
    public void PlayTransitionIn()
    {
        //当在播放剧情的时候，不播放UI transition进入动画
        if (!NarrativeManager.Inst.IsPlayDramatic)
            messagePanelTransition.PlayTransitionIn(null, false);
    }

    public void PlayTransitionOut()
    {
        messagePanelTransition.PlayTransitionOut(null, false);
    }
    #endregion

    #region MessageSystem Type
    public void DisplaySystemType(bool isSelect)
    {
        // A deselect leaves currentType unchanged but still refreshes, letting UpdateText fall
        // back to All if no toggle remains on.
        if (isSelect) currentType = MessageSystem.MessageType.System;
        UpdateText();
    }
    public void DisplayGeneralType(bool isSelect)
    {
        if (isSelect) currentType = MessageSystem.MessageType.General;
        UpdateText();
    }
    public void DisplayBattleType(bool isSelect)
    {
        if (isSelect) currentType = MessageSystem.MessageType.Battle;
        UpdateText();
    }

    public void DisplayTradingType(bool isSelect)
    {
        if (isSelect) currentType = MessageSystem.MessageType.Trading;
        UpdateText();
    }
    #endregion

    IEnumerator DelayDisableButton()
    {
        expandButton.gameObject.SetActive(false);

        yield return new WaitForSeconds(BUTTON_DISABLE_DELAY);

        expandButton.gameObject.SetActive(true);

        yield return null;
    }
}
