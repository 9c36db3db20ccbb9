/*
 * Popup base that records whether it is open, joins PersistencePanel's popup stack on open, and
 * leaves the stack on close and again on destroy.
 */
using UnityEngine;

public class BaseStackAbleUI : MonoBehaviour
{
    protected bool isPopupOpened;

    //UI text
    public string predefinedHowToPlayStr = "";


    public virtual void OpenPopup()
    {
        isPopupOpened = true;
        PersistencePanel.Inst.AddPopupStack(this);
    }

    public virtual void ClosePopup()
    {
        isPopupOpened = false;
        PersistencePanel.Inst.RemovePopupStack(this);

    }

    public virtual void OnDestroy()
    {
        isPopupOpened = false;
        PersistencePanel.Inst.RemovePopupStack(this);
    }
}
