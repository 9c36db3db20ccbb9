using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for setting pages: edits unlock the apply button, and closing with unapplied edits either
/// asks for confirmation or, when forced, undoes them.
/// </summary>
public abstract class AbstractSettingPanel : MonoBehaviour
{
    [SerializeField] protected Button applyButton;

    protected UiTransitionComponent uiTransitionComponent;
    protected SettingMenuPanel settingMenuPanel;

    #region Abstract Method
    /// <summary>
    /// Apply Button that save data except some of them. <br/>
    /// Exception: Language
    /// </summary>
    public abstract void ApplySetting();
    
    /// <summary>
    /// Reset/Undo the setting which not applied yet. <br/>
    /// Only use that when Exit Button, not apply button.
    /// </summary>
    public abstract void ResetSetting();

    /// <summary>
    /// Reset (including remove save data) into default value.
    /// </summary>
    public abstract void ResetToDefault();
    #endregion

    #region Virtual Method

    protected virtual void SaveToPlayerPref()
    {
        PlayerPrefs.Save();   
    }
    #endregion
    
    /// <summary>
    /// Control Flow: <br/> <br/>
    /// SettingMenu -> AbstractSettingPanel <br/>
    /// Using Comparison Flow
    /// </summary>
    /// <param name="panel"></param>
    public void InitUITransition(SettingMenuPanel panel)
    {
        uiTransitionComponent = GetComponent<UiTransitionComponent>();
        settingMenuPanel = panel;
    }
    
    public void OpenPopup()
    {
        OnOpenPopUp();
        
        // Opening always starts with nothing to apply, so an untouched page closes without a
        // prompt.
        if (applyButton != null)
            applyButton.interactable = false;
        
        if (uiTransitionComponent != null)
            uiTransitionComponent.PlayTransitionIn();
    }

    protected virtual void OnOpenPopUp()
    {
        
    }

    public virtual bool TryClosePopup(bool isForce = false)
    {
        // An interactable apply button is what marks unapplied changes; the prompt only appears
        // while the page is open.
        if (IsPopupOpen() && applyButton != null && applyButton.interactable)
        {
            if (isForce)
            {
                // Undo and Exit menu
                ResetSetting();
                if (uiTransitionComponent != null)
                    uiTransitionComponent.PlayTransitionOut();
                return true;
            }
            
            PersistencePanel.Inst.OpenConfirmationPanel(
                LocalizationManager.Inst.GetLocalizedValue("option_warning_settinghasnotbeenapplied"),
                LocalizationManager.Inst.GetLocalizedValue("option_warning_wouldyouliketoexit"),
                LocalizationManager.Inst.GetLocalizedValue("button_exit"),
                LocalizationManager.Inst.GetLocalizedValue("button_cancel"),
                () =>
                {
                    // Undo and Exit menu
                    ResetSetting();
                    
                    if (uiTransitionComponent != null)
                        uiTransitionComponent.PlayTransitionOut();
                    
                    settingMenuPanel.CallbackOnApplyButtonIsNotApplied();
                },
                () =>
                {
                    settingMenuPanel.CallbackOnApplyButtonIsNotAppliedCancel();
                }
            );
            
            // Returns false while the prompt is showing; the menu learns the outcome through its
            // callbacks instead.
            return false;
        }
        
        if (uiTransitionComponent != null)
            uiTransitionComponent.PlayTransitionOut();
        
        return true;
    }

    public bool ClosePopup()
    {
        return TryClosePopup();
    }
    
    public bool IsPopupOpen()
    {
        // A panel with no transition component always counts as open.
        return (uiTransitionComponent == null || uiTransitionComponent.transitionState == UiTransitionState.In);
    }

    protected void EnableApplyButton()
    {
        if (applyButton != null)
            applyButton.interactable = true;
    }
    
    
}
