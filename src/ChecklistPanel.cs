/*
 * Keeps a list of checklist rows cloned from a template under this panel, each bound to a
 * condition delegate and an optional warning delegate. AddCheckList creates and wires a row,
 * ClearChecklist destroys them all, and IsAllChecklistPassed refreshes every row's icons before
 * reporting whether all conditions hold.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ChecklistPanel : MonoBehaviour
{
    [SerializeField] private ChecklistRow checklistRowTemplate;
    public List<ChecklistRow> checklistRows;

    private void Awake()
    {
        checklistRows = new List<ChecklistRow>();
    }

    public void AddCheckList(string conditionString, ChecklistCondition conditionDelegate, ChecklistWarningText warningDelegate)
    {
        ChecklistRow checklistRow = Instantiate(checklistRowTemplate);
        checklistRow.transform.SetParent(gameObject.transform, false);
        checklistRow.gameObject.SetActive(true);
        checklistRow.gameObject.name = checklistRow.gameObject.name.Replace("*", "");
        checklistRow.SetupConditionText(conditionString, conditionDelegate, warningDelegate);
        checklistRows.Add(checklistRow);
    }

    public void ClearChecklist()
    {
        // Each row is destroyed by its own reference, and only then is the list replaced.
        for (int i = checklistRows.Count - 1; i >= 0; i--)
        {
            Destroy(checklistRows[i].gameObject);
        }
        checklistRows = new List<ChecklistRow>();
    }

    public void RecheckAllCondition()
    {
        foreach(ChecklistRow row in checklistRows)
        {
            row.CheckCondition();
        }
    }

    public bool IsAllChecklistPassed()
    {
        RecheckAllCondition();
        // Stops at the first failing row, so only that row's warning runs; an empty list passes.
        foreach (ChecklistRow row in checklistRows)
        {
            if (!row.IsPass())
            {
                return false;
            }
        }
        return true;
    }
}
