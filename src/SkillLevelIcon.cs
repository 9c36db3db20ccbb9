/*
 * Shows a skill's icon and level, and can be reset to an empty icon that ignores the pointer.
 * ResetIcon(true) sets preventHovering, clears the skill data and stops the background taking
 * raycasts; the next SetupSkillDetail or SetPassiveSkill turns raycasts back on before loading the
 * new skill.
 */
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillLevelIcon : AbstractSkillHoverAble
{
	[SerializeField] private Image skillIconImage;
	[SerializeField] private TextMeshProUGUI levelText;
	/// <summary>
	/// True only after ResetIcon(true); cleared again when a skill is set.
	/// </summary>
	private bool preventHovering;

	[SerializeField] private Image BG;

	private static Regex romanRegex = new Regex(@"\bX{0,3}(IX|IV|V?I{0,3})\b");

	public override void SetupSkillDetail(ActiveSkillsData skillsData)
	{
		base.SetupSkillDetail(skillsData);
		if (preventHovering)
		{
			BG.raycastTarget = true;
			preventHovering = false;
		}
		InitSkill(skillsData.Name, skillsData.DisplayLvName, skillsData.Icon);
	}

	public override void SetPassiveSkill(PassiveSkillsData skillsData)
	{
		base.SetPassiveSkill(skillsData);
		if (preventHovering)
		{
			BG.raycastTarget = true;
			preventHovering = false;
		}
		InitSkill(skillsData.Name, skillsData.DisplayLvName, skillsData.Icon);
	}

	private void InitSkill(string name, string displayLV, string icon)
	{
		skillIconImage.sprite = OfficersManager.GetOfficerSkillSprite(icon);
		// The level text is only updated when an icon name is given, so an empty icon keeps
		// whatever text was shown before.
		if (!string.IsNullOrEmpty(icon))
		{
			SetLevelText(displayLV);
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		// Besides the background's raycast being off, this also blocks hovering while no skill is
		// held.
		if (preventHovering)
		{
			return;
		}
		
		base.OnPointerEnter(eventData);
	}

	public void SetLevelText(string name)
	{
		levelText.text = GetStringLevel(name);

		// Text that ResetIcon cleared stays hidden until the next call, which reactivates it.
		if (!levelText.gameObject.activeInHierarchy)
		{
			levelText.gameObject.SetActive(true);
		}
	}

	public Color GetIconImageColor()
	{
		return skillIconImage.color;
	}

	public void SetIconImageColor(Color color)
	{
		skillIconImage.color = color;
	}

	public void ResetIcon(bool resetToNoneType = false) 
	{
		skillIconImage.sprite = OfficersManager.GetOfficerSkillSprite("Empty");
		levelText.text = "";
		// Leaving the empty state re-enables raycasts; entering it turns them off below.
		if (preventHovering && !resetToNoneType)
		{
			BG.raycastTarget = true;
		}
		preventHovering = resetToNoneType;
		if (preventHovering)
		{
			skillDataType = SkillDataType.None;
			activeSkillsData = null;
			passiveSkillsData = null;
			BG.raycastTarget = false;
		}
	}

	private string GetStringLevel(string skillName)
	{
		// The level is the last space-separated word: "Gunnery III" gives "III", and a single word
		// gives an empty string.
		string[] skillSplitName = skillName.Split(' ');
		if (skillSplitName.Length > 1)
		{
			return skillSplitName[skillSplitName.Length - 1];	
		}
		return String.Empty;
	}
}
