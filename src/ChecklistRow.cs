/*
 * Shows one checklist condition as text with a pass or fail icon, and re-evaluates the condition
 * delegate each time it is checked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChecklistRow : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI conditionText;
    [SerializeField] private GameObject passImageObj;
    [SerializeField] private GameObject failImageObj;

    ChecklistCondition condition;
    ChecklistWarningText warning;

    public void SetupConditionText(string conditionString, ChecklistCondition conditionDelegate, ChecklistWarningText warningDelegate)
    {
        conditionText.text = conditionString;
        condition = conditionDelegate;
        warning = warningDelegate;
        // Evaluates right away so the icon is correct from setup onward; the condition delegate
        // must be non-null by this point.
        CheckCondition();
    }

    public void CheckCondition()
    {
        if (condition())
        {
            passImageObj.SetActive(true);
            failImageObj.SetActive(false);
        }
        else
        {
            passImageObj.SetActive(false);
            failImageObj.SetActive(true);
        }
    }

    /// <summary>
    /// Evaluates the condition again instead of reading the icon state. A missing condition counts
    /// as a fail, and a failing condition fires the warning delegate when one is set.
    /// </summary>
    public bool IsPass()
    {
        if (condition == null)
        {
            return false;
        }
        if (condition())
        {
            return true;
        }
        else
        {
            if (warning != null)
            {
                warning();
            }
            return false;
        }
    }
}
