/*
 * Skill button inside an officer skill tray that shows the skill name or icon and a cooldown fill,
 * and runs a stored callback when clicked. Hovering selects the button. Selecting an interactable
 * one opens the tray popup, while selecting a disabled one moves focus to a neighbour in the stick
 * direction after the frame ends. Deselection waits a frame and closes the tray when focus has
 * moved onto a skill button of another tray. Activation is refused during cooldown or when the
 * button is not interactable, and closes the popup after the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;

public class OfficerSkillButton : AbstractSkillHoverAble, ISelectHandler, IDeselectHandler, IPointerClickHandler
{
    [SerializeField]
    private TextMeshProUGUI skilltext = null;
    [SerializeField]
    private SkillLevelIcon skillIconImage = null;
    [SerializeField]
    private Image cooldownImage = null;
    [SerializeField]
    private Selectable selectable = null;    
    [SerializeField]
    private TextMeshProUGUI activationText = null;

    /// <summary>
    /// Set from outside through TrayParent; OnSelect, ActivateSkill and the deselect check all call
    /// it, so it must be assigned before the button is used.
    /// </summary>
    private OfficerSkillTray trayParent = null;

    private UnityAction activateCallback = null;
    /// <summary>
    /// Written by SetCurrentCoolDown and read by ActivateSkill to refuse activation.
    /// </summary>
    private bool isCooldown = false;
    public OfficerSkillTray TrayParent
    {
        get
        {
            return trayParent;
        }
        set
        {
            trayParent = value;
        }
    }
    
    public Selectable Selectable
    {
        get
        {
            return selectable;
        }
    }       
    public ActiveSkillsData ActiveSkill
    {
        get
        {
            return activeSkillsData;
        }
    }

    public override void SetupSkillDetail(ActiveSkillsData activeSkill)
    {
        base.SetupSkillDetail(activeSkill);
        skilltext.text = LocalizationManager.Inst.GetLocalizedValue(activeSkill.Name);
        // When an icon sprite exists for the skill, the icon is shown and the name text hidden;
        // otherwise the icon is reset and the text stays visible.
        if (OfficersManager.GetOfficerSkillSprite(activeSkill.Icon))
        {
            skillIconImage.SetupSkillDetail(activeSkill);
            skilltext.gameObject.SetActive(false);
        }
        else
        {
            skillIconImage.ResetIcon(false);
        }
        activationText.gameObject.SetActive(false);
    }

    public void SetCurrentCoolDown(float currentFill)
    {
        // Any fill above zero counts as cooling down, e.g. 0.4 shows 40% of the overlay, while 0
        // hides it.
        isCooldown = currentFill > 0;
        // enabled is written only when it actually changes.
        if (cooldownImage.enabled != isCooldown)
        {
            cooldownImage.enabled = isCooldown;
        }

        cooldownImage.fillAmount = currentFill;
    }

    public void SetInteractable(bool isInteractable)
    {
        selectable.interactable = isInteractable;
        // Disabled buttons tint the icon grey.
        skillIconImage.SetIconImageColor(isInteractable ? Color.white : Color.grey);
    }

    public void AddOnClickListener(UnityAction call)
    {
        // Replaces any earlier callback rather than adding to it.
        activateCallback = call;
    }
    
    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering makes this the selected object, so pointer and controller input share the
        // OnSelect path.
        EventSystem.current.SetSelectedGameObject(gameObject);
        base.OnPointerEnter(eventData);
    }
    public virtual void OnSelect(BaseEventData eventData)
    {
        if(selectable.interactable)
        {
            if (!trayParent.IsTrayOpen())
            {
                trayParent.OpenPopup();
            }
        }
        else
        {
            // A disabled button should not keep focus, so the current move input of the input
            // system UI module decides which neighbour receives it.
            Vector2 controlPointerValue = EventSystem.current.currentInputModule.GetComponent<InputSystemUIInputModule>().move.action.ReadValue<Vector2>();
            
            // Moving left tries the left neighbour and falls back to the right one when none is
            // found or it is inactive; the other three directions mirror this.
            if (controlPointerValue.x < 0)
            {
                Selectable nextSelect = selectable.FindSelectableOnLeft();

                if (nextSelect == null
                    || !nextSelect.gameObject.activeInHierarchy)
                {
                    nextSelect = selectable.FindSelectableOnRight();
                }
                StartCoroutine(DelaySelect(nextSelect));
            }
            else if (controlPointerValue.x > 0)
            {
                Selectable nextSelect = selectable.FindSelectableOnRight();

                if (nextSelect == null
                    || !nextSelect.gameObject.activeInHierarchy)
                {
                    nextSelect = selectable.FindSelectableOnLeft();
                }
                StartCoroutine(DelaySelect(nextSelect));
            }

            // Checked separately from x, so a diagonal move can start two delayed selections.
            if (controlPointerValue.y < 0)
            {
                Selectable nextSelect = selectable.FindSelectableOnDown();

                if (nextSelect == null
                    || !nextSelect.gameObject.activeInHierarchy)
                {
                    nextSelect = selectable.FindSelectableOnUp();
                }
                StartCoroutine(DelaySelect(nextSelect));
            }
            else if (controlPointerValue.y > 0)
            {
                Selectable nextSelect = selectable.FindSelectableOnUp();

                if (nextSelect == null
                    || !nextSelect.gameObject.activeInHierarchy)
                {
                    nextSelect = selectable.FindSelectableOnDown();
                }
                StartCoroutine(DelaySelect(nextSelect));
            }
        }
       
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
        StartCoroutine(WaitDelayDeselect());
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        ActivateSkill();
        PersistencePanel.Inst.SkillHoverDetailPanel.SetRenderPanel(false);
    }

    public void ActivateSkill()
    {
        if (isCooldown)
        {
            return;
        }

        if (!Selectable.interactable)
        {
            return;
        }

        activateCallback?.Invoke();
        trayParent.ClosePopup();
    }

    private IEnumerator DelaySelect(Selectable select)
    {
        // Selection waits for the end of the frame rather than changing focus inside the current
        // select event.
        yield return new WaitForEndOfFrame();

        if (select != null
            && select.gameObject.activeInHierarchy)
        {
            select.Select();
        }
        else
        {
            // Reached when neither neighbour exists or is active, so the navigation links lead
            // nowhere.
            Debug.LogWarning("Please make sure your explicit navigation is configured correctly.");
            yield break;
        }

    }

    private IEnumerator WaitDelayDeselect()
    {
        // Waiting one frame lets the event system settle on the newly selected object before it is
        // inspected.
        yield return 0;
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            OfficerSkillButton currentSelected = EventSystem.current.currentSelectedGameObject.GetComponent<OfficerSkillButton>();
            if (currentSelected != null 
                && currentSelected.trayParent != trayParent)
            {
                trayParent.CloseTray();
            }
        }
    }

    #region FTUE Getters
    public SkillLevelIcon IconImage()
    {
        return skillIconImage;
    }
    #endregion
}
