/*
 * Fills a skill hover panel from either active or passive skill data. Name, icon, description and
 * tag are localized first, then one reused StringBuilder assembles TextMeshPro rich text for the
 * bonus lines and, for active skills only, the cost rows. AppendBonusString writes and colours
 * each bonus entry. The builder is created in Awake, so the Display methods must not run before
 * Awake. When the assembled text is empty, the separator line and the bonus label are hidden.
 */
using System;
using System.Text;
using GameData.Officers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkillHoverDetailPanel : MonoBehaviour
{
    [SerializeField, Header("SkillInfo")]
    TextMeshProUGUI skillNameText;

    [SerializeField] SkillLevelIcon skillIcon;
    [SerializeField] TextMeshProUGUI skillTagText;
    [SerializeField] TextMeshProUGUI skillCooldownText;
    [SerializeField] TextMeshProUGUI skillCooldownNumText;
    [SerializeField] TextMeshProUGUI skillDescriptionText;

    [SerializeField] Image lineImage;

    [SerializeField] TextMeshProUGUI skillBonusModificationText;
    [SerializeField] TextMeshProUGUI skillBonusModificationNumTxt;

    [SerializeField] private DelayedTooltip tooltip;

    /// <summary>
    /// Shared by every section and cleared before each one, so no content survives from one section
    /// to the next.
    /// </summary>
    private StringBuilder stringBuilder;

    [SerializeField]
    private Color negativeColor;

    [SerializeField]
    private Color positiveColor;

    [SerializeField]
    private Color balancedColor;

    public void Awake()
    {
        stringBuilder = new StringBuilder();
    }

    public void DisplayActiveSkillInfo(ActiveSkillsData skillsData)
    {
        skillNameText.SetText(LocalizationManager.Inst.GetLocalizedValue(skillsData.Name));
        skillIcon.SetupSkillDetail(skillsData);
        skillDescriptionText.SetText(LocalizationManager.Inst.GetLocalizedValue(skillsData.Description));

        stringBuilder.Clear();

        // Tags in the first group get negativeColor, the second group positiveColor and the third
        // balancedColor; any other tag keeps the colour set by the previous call.
        switch (skillsData.SKILLTAGS)
        {
            case SkillTags.Offense:
            case SkillTags.Suicide:
            case SkillTags.Retreat:
            case SkillTags.Disable:
                skillTagText.color = negativeColor;
                break;
            case SkillTags.Recovery:
            case SkillTags.Repair:
            case SkillTags.Recharge:
            case SkillTags.Resupply:
                skillTagText.color = positiveColor;
                break;
            case SkillTags.Defense:
            case SkillTags.Avoidance:
            case SkillTags.Balanced:
                skillTagText.color = balancedColor;
                break;
        }


        // The key is built from the enum name, so SkillTags.Repair looks up skill_tag_Repair.
        skillTagText.SetText(
            LocalizationManager.Inst.GetLocalizedValue("skill_tag_" + skillsData.SKILLTAGS.ToString()));

        stringBuilder.Clear();
        stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("officer_skill_recovery"));
        stringBuilder.Append(" : ");
        skillCooldownText.SetText(stringBuilder.ToString());

        // The cooldown is the raw number, a space, then the localized seconds unit, so a cooldown
        // of 12 shows as 12 followed by that unit.
        stringBuilder.Clear();
        stringBuilder.Append(skillsData.Cooldown);
        stringBuilder.Append(" ");
        stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("metric_seconds"));

        skillCooldownNumText.SetText(stringBuilder.ToString());

        // DisplayPassiveSkillInfo hides these two labels, so they have to be turned back on each
        // time an active skill is shown.
        skillCooldownText.gameObject.SetActive(true);
        skillCooldownNumText.gameObject.SetActive(true);

        stringBuilder.Clear();

        // PerformanceTypeList, ModTypes and BonusList are read together by index, so they must be
        // the same length; a newline goes between entries but not after the last one.
        for (int i = 0; i < skillsData.PerformanceTypeList.Count; i++)
        {
            AppendBonusString(skillsData.PerformanceTypeList[i], skillsData.ModTypes[i], skillsData.BonusList[i]);

            if (i + 1 < skillsData.PerformanceTypeList.Count)
            {
                stringBuilder.Append("\n");
            }
        }

        // Ends the bonus block with a line break only if at least one bonus was written.
        if (stringBuilder.Length > 0)
        {
            stringBuilder.Append("\n");
        }

        // An extra break separates bonuses from costs only when a cost exists; with no bonuses
        // this becomes a leading blank line.
        if (skillsData.ActivationCostTypeList.Count > 0 || skillsData.SustainedCostTypeList.Count > 0)
        {
            stringBuilder.Append("\n");
        }

        // Rows follow CostType declaration order, not list order, and each type found in either
        // cost list yields one row; IndexOf returns the first match, so only the first occurrence
        // of a type in each list is used.
        foreach (CostType value in Enum.GetValues(typeof(CostType)))
        {
            int activationCostIndex = -1;
            int sustainedCostIndex = -1;

            activationCostIndex = skillsData.ActivationCostTypeList.IndexOf(value);
            sustainedCostIndex = skillsData.SustainedCostTypeList.IndexOf(value);
            if (activationCostIndex != -1 || sustainedCostIndex != -1)
            {
                stringBuilder.Append(
                    "<align=\"left\"><style=\"gray2\">");

                // The flat and percent variants of a resource share the same sprite and label.
                switch (value)
                {
                    case CostType.Fuel:
                    case CostType.FuelPercent:
                        stringBuilder.Append("<sprite name=\"Fuel\">");
                        stringBuilder.Append(
                            LocalizationManager.Inst.GetLocalizedValue("ship_supply_fuelcost")
                        );
                        stringBuilder.Append(" : ");
                        break;
                    case CostType.Morale:
                    case CostType.MoralePercent:
                        stringBuilder.Append("<sprite name=\"Morale\">");
                        stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("ship_supply_moralecost"));
                        stringBuilder.Append(" : ");
                        break;
                    case CostType.Energy:
                    case CostType.EnergyPercent:
                        stringBuilder.Append("<sprite name=\"Power\">");
                        stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("ship_supply_energycost"));
                        stringBuilder.Append(" : ");
                        break;
                    case CostType.Ammo:
                    case CostType.AmmoPercent:
                        stringBuilder.Append("<sprite name=\"Ammo\">");
                        stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("ship_supply_ammocost"));
                        stringBuilder.Append(" : ");
                        break;
                    case CostType.Material:
                    case CostType.MaterialPercent:
                        stringBuilder.Append("<sprite name=\"Material\">");
                        stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("ship_supply_materialcost"));
                        stringBuilder.Append(" : ");
                        break;
                }

                // A zero line height before the newline makes the right-aligned value that follows
                // render on the same visual line as the left-aligned label; the height goes back
                // to 1em at the end of the row.
                stringBuilder.Append("<line-height=0>\n");

                bool isPercent = false;

                // Only the Percent variants put a % sign after the amount.
                switch (value)
                {
                    case CostType.MoralePercent:
                    case CostType.EnergyPercent:
                    case CostType.FuelPercent:
                    case CostType.AmmoPercent:
                    case CostType.MaterialPercent:
                        isPercent = true;
                        break;
                }

                stringBuilder.Append("<align=\"right\"><style=\"palegold2\">");


                // Amounts are taken from ActivationCostList and SustainedCostList at the indexes
                // found in their type lists, so each pair must line up. For example, FuelPercent
                // with activation 10 and sustained 2 renders 10%, the Instant sprite, then 2% /
                // and the short seconds unit.
                if (activationCostIndex != -1)
                {
                    stringBuilder.Append(skillsData.ActivationCostList[activationCostIndex]);

                    if (isPercent)
                        stringBuilder.Append("%");

                    stringBuilder.Append("<sprite name=\"Instant\">");
                }


                if (sustainedCostIndex != -1)
                {
                    if (activationCostIndex != -1) stringBuilder.Append(", ");
                    stringBuilder.Append(skillsData.SustainedCostList[sustainedCostIndex]);

                    if (isPercent)
                        stringBuilder.Append("%");

                    stringBuilder.Append(" / ");
                    stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("metric_shortsec"));
                }

                stringBuilder.Append("<line-height=1em>");
                stringBuilder.Append("\n");
            }
        }

        skillBonusModificationText.SetText(stringBuilder.ToString());

        // The check runs on the component's text after SetText; empty output hides both the
        // separator line and the bonus label.
        if (skillBonusModificationText.text == "")
        {
            lineImage.gameObject.SetActive(false);
            skillBonusModificationText.gameObject.SetActive(false);
        }
        else
        {
            lineImage.gameObject.SetActive(true);
            skillBonusModificationText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Passive skills have no cooldown or costs: the tag is always the localized officer_trait
    /// label and the cooldown labels are hidden.
    /// </summary>
    public void DisplayPassiveSkillInfo(PassiveSkillsData skillsData)
    {
        skillNameText.SetText(LocalizationManager.Inst.GetLocalizedValue(skillsData.Name));
        skillIcon.SetPassiveSkill(skillsData);
        skillDescriptionText.SetText(LocalizationManager.Inst.GetLocalizedValue(skillsData.Description));
        skillTagText.SetText(
            LocalizationManager.Inst.GetLocalizedValue("officer_trait"));

        stringBuilder.Clear();

        skillCooldownText.gameObject.SetActive(false);
        skillCooldownNumText.gameObject.SetActive(false);

        stringBuilder.Clear();

        // PERFORMANCETYPES, MODTYPES and Bonus are indexed together and must match in length.
        for (int i = 0; i < skillsData.PERFORMANCETYPES.Count; i++)
        {
            AppendBonusString(skillsData.PERFORMANCETYPES[i], skillsData.MODTYPES[i], skillsData.Bonus[i]);

            if (i + 1 < skillsData.PERFORMANCETYPES.Count)
            {
                stringBuilder.Append("\n");
            }
        }

        skillBonusModificationText.SetText(stringBuilder.ToString());

        if (skillBonusModificationText.text == "")
        {
            lineImage.gameObject.SetActive(false);
            skillBonusModificationText.gameObject.SetActive(false);
        }
        else
        {
            lineImage.gameObject.SetActive(true);
            skillBonusModificationText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Visibility is handed to the DelayedTooltip assigned in the inspector.
    /// </summary>
    public void SetRenderPanel(bool active)
    {
        tooltip.SetRender(active);
    }

    /// <summary>
    /// Appends one styled entry with no trailing newline; callers add the separators.
    /// </summary>
    private void AppendBonusString(PerformanceTypes performance, ModTypes modTypes, float bonus)
    {
        //正面效益
        bool isPositive = bonus > 0;

        // The sign is flipped when IsNegativeBuffPerformance is true for the type, so a negative
        // bonus there gets the intgrid style. A zero bonus on an ordinary type counts as not
        // positive and gets the tomato style.
        if (OfficerSkillManager.IsNegativeBuffPerformance(performance))
            isPositive = !isPositive;


        if (isPositive)
        {
            stringBuilder.Append("<style=\"intgrid\">");
        }
        else
        {
            stringBuilder.Append("<style=\"tomato\">");
        }


        // The localized officer_attribute_ string is a format pattern whose {0} receives the
        // signed value: 15 with Percent becomes +15%, and -3 with any other mod becomes -3, since
        // negatives already carry their sign.
        stringBuilder.Append(
            string.Format(LocalizationManager.Inst.GetLocalizedValue("officer_attribute_" +
                                                                     performance
                                                                         .ToString()),
                ((bonus > 0 ? "+" : "") +
                 bonus +
                 (modTypes == ModTypes.Percent ? "%" : ""))));

        stringBuilder.Append("</style>");
    }
}
