/*
 * Links toggles to one slot of a shared move-condition list. When toggle 0 or 1 is switched on, it
 * writes its condition into the caller's list and shows the condition's name in the label. Toggles
 * past index 1 get no listener, and switching any toggle off changes nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EditMoveConditionList : MonoBehaviour
{
    public TMP_Text moveConditionText;
    public List<Toggle> moveConditionList = new List<Toggle>();

    /// <summary>
    /// The listeners capture the caller's list and the slot, so each write lands in that list. The
    /// slot must be below the list's count when a toggle fires, or the indexer throws.
    /// </summary>
    public void AddListenerToToggle(List<MoveConditions> moveConditions, int slot)
    {
        for (int i = 0; i < moveConditionList.Count; i++)
        {
            switch (i)
            {
                case 0:
                    moveConditionList[0].onValueChanged.AddListener(delegate (bool b)
                    {
                        if (b)
                        {
                            moveConditions[slot] = MoveConditions.Victory;
                            SetMoveConditionText("Victory");
                        }
                    });
                    break;
                case 1:
                    moveConditionList[1].onValueChanged.AddListener(delegate (bool b)
                    {
                        if (b)
                        {
                            moveConditions[slot] = MoveConditions.SceneTransition;
                            SetMoveConditionText("SceneTransition");
                        }
                    });
                    break;
            }
        }
    }

    public void SetMoveConditionText(string text)
    {
        moveConditionText.text = text;
    }
}
