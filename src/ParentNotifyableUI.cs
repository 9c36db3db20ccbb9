/*
 * Holds child notification widgets and relays key and display updates to them. Null entries, such
 * as destroyed children, are kept in the list and skipped when relaying, and adding a child fills
 * the first null slot before appending.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParentNotifyableUI : AbstractNotifyableUI
{
    [Header("ParentNotifyableUI Settings")]
    [SerializeField] private List<AbstractNotifyableUI> childNotifyUI;

    /// <summary>
    /// Ignores null and duplicates. A child that is added gets UpdateNotifyKey with this parent.
    /// </summary>
    public void AddChildNotifyUI(AbstractNotifyableUI child)
    {
        if (!childNotifyUI.Contains(child) && child != null)
        {
            //Reuse the null slot first.
            int index = childNotifyUI.FindIndex(x => x == null);
            if(index != -1)
            {
                childNotifyUI[index] = child;
                childNotifyUI[index].UpdateNotifyKey(this);
            } else
            {
                childNotifyUI.Add(child);
                child.UpdateNotifyKey(this);
            }
        }
    }

    /// <summary>
    /// The removal methods only edit the list and make no call on the removed children.
    /// </summary>
    public void RemoveAllChildNotifyUI() { 
        childNotifyUI.Clear(); 
    }

    public void RemoveChildNotifyUI(AbstractNotifyableUI child)
    {
        childNotifyUI.Remove(child);
    }

    public void TriggerNotifyChild()
    {
        foreach (var notify in childNotifyUI)
        {
            if (notify != null)
            {
                notify.TriggerDisplayNotify(this);
            }
        }
    }
    
    public void OverrideChildNotifyKeys(string key)
    {
        foreach (var notify in childNotifyUI)
        {
            if (notify != null)
            {
                notify.SetNotifyKey(key);
            }
        }
    }
}
