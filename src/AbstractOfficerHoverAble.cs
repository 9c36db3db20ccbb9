/*
 * Shows the shared officer detail panel while the pointer is over the element, using the save and
 * static data passed to SetOfficer. Leaving the element always hides the panel.
 */
using GameData.Officers;
using UnityEngine.EventSystems;
using UnityEngine;
public abstract class AbstractOfficerHoverAble : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    protected OfficerSaveData officerSave;
    protected OfficersData officerData;
    public virtual void SetOfficer(OfficerSaveData save, OfficersData data)
    {
        officerSave = save;
        officerData = data;
    }
    public virtual void OnPointerExit(PointerEventData eventData)
    {
        PersistencePanel.Inst.OfficerHoverDetailPanel.SetRenderPanel(false, false);
    }
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        // Until SetOfficer has supplied both objects, hovering shows nothing.
        if(officerData == null || officerSave == null)
        {
            return;
        }
        
        PersistencePanel.Inst.OfficerHoverDetailPanel.DisplayOfficerDetail(officerSave, officerData);
        PersistencePanel.Inst.OfficerHoverDetailPanel.SetRenderPanel(true, false);
    }
    
}
