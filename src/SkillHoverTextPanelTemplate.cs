/*
 * Fills a container with hover fields cloned from a template, one per active or passive skill.
 */
using UnityEngine;

public class SkillHoverTextPanelTemplate : MonoBehaviour
{
	[SerializeField] SkillHoverTextField hoverTextFieldTemplate;
	[SerializeField] RectTransform hoverTextFieldContainer;

	public void SpawnSkillHoverTextField(ActiveSkillsData skillsData)
	{
		var field = CreateSkillHoverObject();

		field.name = "ActiveSkills " + skillsData.ID;
		field.SetActiveSkill(skillsData);
	}

	public void SpawnSkillHoverTextField(PassiveSkillsData skillsData)
	{
		var field = CreateSkillHoverObject();

		field.name = "PassiveSkills " + skillsData.ID;
		field.SetPassiveSkill(skillsData);
	}

	/// <summary>
	/// Only the ID of the data is used; the field gets no skill, so it stays None and hovering it
	/// shows nothing.
	/// </summary>
	public void SpawnNoneTextField(PassiveSkillsData skillsData)
	{
		var field = CreateSkillHoverObject();

		field.name = "PassiveSkills " + skillsData.ID;
	}

	private SkillHoverTextField CreateSkillHoverObject()
	{
		var field = Instantiate(hoverTextFieldTemplate, hoverTextFieldContainer);

		// Activated explicitly because the template object it is cloned from may be inactive.
		field.gameObject.SetActive(true);

		return field;
	}
}
