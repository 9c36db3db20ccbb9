/*
 * Builds one act card of the storyline screen from a StoryLineData entry. SetupGroup hides the
 * connecting headers at the ends of the chain and clears tabs left from an earlier call. It then
 * styles the card as unlocked or locked, and the manager's current act can override that styling.
 * It finishes by instantiating tab prefabs under content in a fixed order (hostile, function,
 * commission, permit, then officer), which also sets their order in the layout.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class StoryLineGroup : MonoBehaviour
{
    [SerializeField] private Sprite unlocked;
    [SerializeField] private Sprite locked;
    [SerializeField] private Sprite current;

    [SerializeField] private StoryLineTab tabPrefab;
    [SerializeField] private Transform content;
    [SerializeField] private GameObject cover;
    
    [SerializeField] private Image headerLeft;
    [SerializeField] private Image headerRight;

    [FormerlySerializedAs("ActStatusIcon")]
    [SerializeField] private Image actStatusIcon;
    
    [SerializeField] private Image actImage;
    
    [FormerlySerializedAs("actID")]
    [SerializeField] private TextMeshProUGUI actName;
    
    [FormerlySerializedAs("actName")]
    [SerializeField] private TextMeshProUGUI actDes;

    /// <summary>
    /// Key used for a locked act's description, so its real text stays hidden behind the localized
    /// question-mark value.
    /// </summary>
    private readonly string questionMarklocalizeKey = "storyline_questionmark";
    
    public void SetupGroup(StoryLineData data, bool isActOne = false, bool isLastAct = false)
    {
        // The first act has no left connector and the last act has no right one; with a single act
        // both are hidden.
        headerLeft.gameObject.SetActive(!isActOne);
        headerRight.gameObject.SetActive(!isLastAct);

        // Every Setup*Tabs method only appends, so without this, tabs from an earlier call would
        // pile up.
        ClearContentChild();
        
        //Stuff that doesn't change
        actName.SetText(LocalizationManager.Inst.GetLocalizedValue(data.ActNameLocID));
        
        //Stuff that does
        if (data.IsUnlockedAct)
        {
            actStatusIcon.sprite = unlocked;
            cover.gameObject.SetActive(false);
            actImage.color = Color.white;
            // activeInHierarchy is also false when any parent is inactive, so header colours are
            // only applied while the card itself is active.
            if (headerLeft.gameObject.activeInHierarchy)
            {
                headerLeft.color = Color.green;
            }
            
            if (headerRight.gameObject.activeInHierarchy)
            {
                headerRight.color = Color.green;
            }
            actDes.SetText(LocalizationManager.Inst.GetLocalizedValue(data.ActDesLocalized));
        }
        else
        {
            actStatusIcon.sprite = locked;
            cover.gameObject.SetActive(true);
            actImage.color = Color.cyan;
            if (headerLeft.gameObject.activeInHierarchy)
            {
                headerLeft.color = Color.grey;
            }
            
            if (headerRight.gameObject.activeInHierarchy)
            {
                headerRight.color = Color.grey;
            }
            actDes.SetText(LocalizationManager.Inst.GetLocalizedValue(questionMarklocalizeKey));
        }

        // Runs after the unlocked/locked branch and overwrites it. The current act, matched by
        // reference, shows the current sprite, no cover and its real description, with the left
        // header green and the right one grey, even if the act is locked.
        if (StoryLineManager.Inst.currentAct == data)
        {
            actStatusIcon.sprite = current;
            cover.gameObject.SetActive(false);
            actImage.color = Color.white;
            if (headerLeft.gameObject.activeInHierarchy)
            {
                headerLeft.color = Color.green;
            }
            if (headerRight.gameObject.activeInHierarchy)
            {
                headerRight.color = Color.grey;
            }
            actDes.SetText(LocalizationManager.Inst.GetLocalizedValue(data.ActDesLocalized));
        }
        
        actImage.sprite = OfficersManager.Inst.GetOfficerSplashArtByImageName(data.ActImageID);

        SetupHostileTabs(data);
        SetupFunctionTabs(data);
        SetupCommissionTabs(data);
        SetupPermitTabs(data);
        SetupOfficerTabs(data);
        
    }

    private void SetupOfficerTabs(StoryLineData data){
        if (data.OfficersIDs.Count > 0)
        {
            for (int i = 0; i < data.OfficersIDs.Count; i++)
            {
                StoryLineTab newTab = Instantiate(tabPrefab, content);
                newTab.SetupStoryLineOfficerTab(data.OfficersIDs[i]);
            }
        }
    }

    private void SetupCommissionTabs(StoryLineData data){
        if (data.CommissionQuestList.Count > 0)
        {
            for (int i = 0; i < data.CommissionQuestList.Count; i++)
            {
                StoryLineStringPair stringPair = data.CommissionQuestList[i];
                StoryLineTab newTab = Instantiate(tabPrefab, content);

                
                // Highlight lists are matched by index and may be shorter than the quest list.
                // With 3 commissions and 2 highlight entries, i = 2 is past the last index 1, so
                // that tab gets null. An empty highlight list gives Count - 1 = -1, so every tab
                // gets null.
                if (i > data.CommissionQHighlightItemIDList.Count - 1)
                {
                    //No highlighted items for this entry; display it without them.
                    newTab.SetupStoryLineItemTab(stringPair.Main, null, stringPair.Unlocked); 
                }
                else
                {
                    newTab.SetupStoryLineItemTab(stringPair.Main, data.CommissionQHighlightItemIDList[i], stringPair.Unlocked);
                }

            }
        }
    }
    
    private void SetupPermitTabs(StoryLineData data){
        if (data.PermitsList.Count > 0)
        {
            for (int i = 0; i < data.PermitsList.Count; i++)
            {
                StoryLineStringPair stringPair = data.PermitsList[i];
                StoryLineTab newTab = Instantiate(tabPrefab, content);

                
                // Same index rule as commissions: a permit past the end of
                // PermitsHighlightedItemIDList gets no highlighted items.
                if (i > data.PermitsHighlightedItemIDList.Count - 1)
                {
                    //No highlighted items for this entry; display it without them.
                    newTab.SetupStoryLineItemTab(stringPair.Main, null, stringPair.Unlocked); 
                }
                else
                {
                    newTab.SetupStoryLineItemTab(stringPair.Main, data.PermitsHighlightedItemIDList[i], stringPair.Unlocked);
                }
            }
        }
    }

    private void SetupFunctionTabs(StoryLineData data){
        if (data.FunctionList.Count > 0)
        {
            for (int i = 0; i < data.FunctionList.Count; i++)
            {
                StoryLineStringPair stringPair = data.FunctionList[i];
                StoryLineTab newTab = Instantiate(tabPrefab, content);

                
                if (i > data.FunctionHighlightedItemIDList.Count - 1)
                {
                    //No highlighted items for this entry; display it without them.
                    newTab.SetupStoryLineItemTab(stringPair.Main, null, stringPair.Unlocked); 
                }
                else
                {
                    newTab.SetupStoryLineItemTab(stringPair.Main, data.FunctionHighlightedItemIDList[i], stringPair.Unlocked); 
                }
                

            }
        }
    }

    private void SetupHostileTabs(StoryLineData data){
        // All hostile entries collapse into one tab, shown unlocked only when every entry is
        // unlocked. The count check stops an empty list, for which All would return true, from
        // adding a tab that is always unlocked.
        if (data.HostileUnlockItemIDList.Count > 0)
        {
            StoryLineTab newTab = Instantiate(tabPrefab, content);
            newTab.SetupStoryLineItemTab(LocalizationManager.Inst.GetLocalizedValue(data.HostileLocID), null, data.HostileUnlockItemIDList.All(x => x.Unlocked));
        }
    }
    
    private void ClearContentChild()
    {
        // Unity's Destroy is deferred until the end of the frame, so children keep their indices
        // during the loop and each one is visited.
        for (int i = 0; i < content.childCount; i++)
        {
            if (content.GetChild(i) != null)
            {
                Destroy(content.GetChild(i).gameObject);
            }
        }
    }
}
