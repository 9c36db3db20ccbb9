/*
 * Shows the shared skill detail panel on hover for either an active or a passive skill. Whichever
 * setter ran last sets skillDataType, which chooses what OnPointerEnter displays. Leaving or
 * destroying the element hides the panel.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public abstract class AbstractSkillHoverAble : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    protected enum SkillDataType
    {
        None,
        Active,
        Passive,
    }

    protected ActiveSkillsData activeSkillsData;
    protected PassiveSkillsData passiveSkillsData;

    /// <summary>
    /// Starts as None, so hovering an element with no skill hides the panel. Setting one kind
    /// leaves the other kind's field in place, but the switch ignores it.
    /// </summary>
    protected SkillDataType skillDataType;
   

    public virtual void SetupSkillDetail(ActiveSkillsData skillsData)
    {
        activeSkillsData = skillsData;
        skillDataType = SkillDataType.Active;
    }

    public virtual void SetPassiveSkill(PassiveSkillsData skillsData)
    {
        passiveSkillsData = skillsData;
        skillDataType = SkillDataType.Passive;
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        PersistencePanel.Inst.SkillHoverDetailPanel.SetRenderPanel(false);
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        switch (skillDataType)
        {
            case SkillDataType.None:
                PersistencePanel.Inst.SkillHoverDetailPanel.SetRenderPanel(false);
                break;
            case SkillDataType.Active:
                PersistencePanel.Inst.SkillHoverDetailPanel.DisplayActiveSkillInfo(activeSkillsData);
                PersistencePanel.Inst.SkillHoverDetailPanel.SetRenderPanel(true);
                break;
            case SkillDataType.Passive:
                PersistencePanel.Inst.SkillHoverDetailPanel.DisplayPassiveSkillInfo(passiveSkillsData);
                PersistencePanel.Inst.SkillHoverDetailPanel.SetRenderPanel(true);
                break;
        }
    }

    /// <summary>
    /// Hides the panel when the element is destroyed, so it does not stay open after its source
    /// disappears mid-hover.
    /// </summary>
    private void OnDestroy()
    {
        PersistencePanel.Inst.SkillHoverDetailPanel.SetRenderPanel(false);
    }



}
