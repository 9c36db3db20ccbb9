/*
 * A reusable yes/no dialog: callers set the header, the body, the button labels and two callbacks,
 * then open it. Opening plays the transition in and, one frame later, resizes the panel height to
 * fit the body text. Confirm and back each close the base popup, clear the open flag, run their
 * own callback and play the transition out. The callbacks stay set until they are replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UiTransitionComponent))]
public class ConfirmationPanel : BaseFullScreenPopup
{
    [SerializeField, Header("UI")] private TMP_Text headetText;
    [SerializeField] private TMP_Text subText;
    [SerializeField] private TMP_Text confirmButtonText;
    [SerializeField] private TMP_Text backButtonText;
    [SerializeField] private RectTransform panelRect;
    
    /// <summary>
    /// Fixed heights of the rest of the panel, 424 in all; the body text height is added on top.
    /// </summary>
    private const float TOTAL_COMPONENT_FULL_HEIGHTS = 194f + 60f + 160f + 10f;  
    
    private Action onConfirm;
    private Action onCancel;
    private bool isOpen;
    public void SetHeaderText(string header)
    {
        headetText.text = header;
    }

    public void SetSubText(string txt)
    {
        subText.SetText(txt);
    }

    public void SetButtonText(string confirmText, string backText)
    {
        confirmText = confirmText.ToUpper();
        backText = backText.ToUpper();
        confirmButtonText.text = confirmText;
        backButtonText.text = backText;
    }

    public void SetOnConfirm(Action callback)
    {
        onConfirm = callback;
    }

    public void SetOnCancel(Action callback)
    {
        onCancel = callback;
    }

    public override void OpenPopup()
    {
        OpenPopupWithoutForceCloseOthers();
        mainUiTransition.PlayTransitionIn();
        isOpen = true;
        StartCoroutine(DelayUpdateLayout());
    }

    /// <summary>
    /// Any outside close counts as a cancel, so onCancel fires.
    /// </summary>
    public override void ClosePopup()
    {
        OnClickBack();
    }

    public void OnClickConfirm()
    {
        // Confirm clears isOpen, like back.
        base.ClosePopup();
        isOpen = false;
        onConfirm?.Invoke();
        mainUiTransition.PlayTransitionOut();
    }

    public void OnClickBack()
    {
        base.ClosePopup();
        onCancel?.Invoke();
        mainUiTransition.PlayTransitionOut();
        isOpen = false;
    }

    public bool IsOpen()
    {
        return isOpen;
    }

    /// <summary>
    /// Delay once because of the force update will force the text value to be set 1 frame later...
    /// </summary>
    /// <returns></returns>
    private IEnumerator DelayUpdateLayout()
    {
        yield return null;
        subText.ForceMeshUpdate();
        // Example: a body text 120 high gives a panel height of 424 + 120 = 544, and the width is
        // kept.
        panelRect.sizeDelta = new Vector2(panelRect.sizeDelta.x, TOTAL_COMPONENT_FULL_HEIGHTS + subText.rectTransform.sizeDelta.y);
    }

}
