/*
 * Fills a battle summary panel and shows it through the UiTransitionComponent on the same object.
 * The header text is chosen from LocalizationManager by outcome, and two fixed pools of KeyItemRow
 * objects display the obtained and discarded item names. HidePanel starts the out transition and
 * runs the callback given to ShowPanel once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class VictoryAndKeyItemPanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI battleSummaryHeader;
    [SerializeField] private GameObject obtainedItemHeader;
    [SerializeField] private KeyItemRow[] obtainedKeyItemRows;
    [SerializeField] private GameObject discardedItemHeader;
    [SerializeField] private KeyItemRow[] discardedKeyItemRows;

    private UiTransitionComponent uiTransition;

    public UnityAction OnHidePanel;


    void Start()
    {
        // The transition component is found in Start, so ShowPanel depends on Start having already
        // run.
        uiTransition = GetComponent<UiTransitionComponent>();
    }

    public void ShowPanel(bool isVictory, List<string> obtainedKeyitems, List<string> removedKeyitems, UnityAction onHidePanel)
    {
        OnHidePanel = onHidePanel;

        if (isVictory)
        {
            battleSummaryHeader.text = LocalizationManager.Inst.GetLocalizedValue("battle_summary_victory");
        }
        else
        {
            battleSummaryHeader.text = LocalizationManager.Inst.GetLocalizedValue("battle_summary_surrender");
        }

        // Each section header is shown only when its list has at least one entry.
        obtainedItemHeader.SetActive(obtainedKeyitems.Count > 0);

        // Rows are reused by index. With 5 rows and 3 items, rows 0–2 are shown and set up and
        // rows 3–4 are hidden; items beyond the row count are not displayed.
        for (int i = 0; i < obtainedKeyItemRows.Length; i++)
        {
            if (i < obtainedKeyitems.Count)
            {
                obtainedKeyItemRows[i].gameObject.SetActive(true);
                obtainedKeyItemRows[i].Setup(obtainedKeyitems[i]);
            }
            else
            {
                obtainedKeyItemRows[i].gameObject.SetActive(false);
            }
        }

        discardedItemHeader.SetActive(removedKeyitems.Count > 0);

        for (int i = 0; i < discardedKeyItemRows.Length; i++)
        {
            if (i < removedKeyitems.Count)
            {
                discardedKeyItemRows[i].gameObject.SetActive(true);
                discardedKeyItemRows[i].Setup(removedKeyitems[i]);
            }
            else
            {
                discardedKeyItemRows[i].gameObject.SetActive(false);
            }
        }

        uiTransition.PlayTransitionIn();
    }

    public void HidePanel()
    {
        uiTransition.PlayTransitionOut();
        // The callback runs immediately, not when the out animation finishes. It is then cleared,
        // so a second HidePanel does not call it again.
        OnHidePanel?.Invoke();
        OnHidePanel = null;
    }

}
