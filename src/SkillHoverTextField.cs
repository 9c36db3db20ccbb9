/*
 * Shows a skill name in green and, while the pointer is over it, fills and shows the shared skill
 * detail panel for the skill it holds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class SkillHoverTextField : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField] private TextMeshProUGUI skillNameText;

	private ActiveSkillsData activeSkillsData;
	private PassiveSkillsData passiveSkillsData;

	/// <summary>
	/// Stays None until a Set call, in which case hovering does nothing.
	/// </summary>
	private SkillDataType skillDataType;

	public void SetActiveSkill(ActiveSkillsData skillsData)
	{
		activeSkillsData = skillsData;
		// Wraps the localized name in a TextMeshPro named style.
		skillNameText.text = "<style=\"lawngreen\">" + LocalizationManager.Inst.GetLocalizedValue(activeSkillsData.Name) +"</style>";
		skillDataType = SkillDataType.Active;
	}

	public void SetPassiveSkill(PassiveSkillsData skillsData)
	{
		passiveSkillsData = skillsData;
		skillNameText.text = "<style=\"lawngreen\">" + LocalizationManager.Inst.GetLocalizedValue(passiveSkillsData.Name) + "</style>";
		skillDataType = SkillDataType.Passive;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Hides the shared panel even for a None field that never showed it.
		PersistencePanel.Inst.SkillHoverDetailPanel.SetRenderPanel(false);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		switch (skillDataType)
		{
			case SkillDataType.None:
				return;

			case SkillDataType.Active:
				PersistencePanel.Inst.SkillHoverDetailPanel.DisplayActiveSkillInfo(activeSkillsData);
				break;

			case SkillDataType.Passive:
				PersistencePanel.Inst.SkillHoverDetailPanel.DisplayPassiveSkillInfo(passiveSkillsData);
				break;
		}
		
		PersistencePanel.Inst.SkillHoverDetailPanel.SetRenderPanel(true);
	}

	private enum SkillDataType
	{
		None,
		Active,
		Passive,
	}
}
