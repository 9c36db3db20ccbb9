/*
 * Base for the location detail sub-panels: SetCanvasEnable shows or hides a panel by switching
 * both its GameObject and its Canvas, and SetupDetailData fills title, description and icon from a
 * MapLocationData, which subclasses override or extend.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseEncouterDetailPanel : MonoBehaviour
{
    [SerializeField] protected Canvas canvas;
    [SerializeField] protected Image icon;
    [SerializeField] protected TextMeshProUGUI title;
    [SerializeField] protected TextMeshProUGUI desc;

    public void SetCanvasEnable(bool enable)
    {
        if (this.gameObject.activeInHierarchy != enable)
        {
            this.gameObject.SetActive(enable);
        }

        canvas.enabled = enable;
    }

    public virtual void SetupDetailData(BaseMap.MapLocationData data)
    {
        title.SetText(LocalizationManager.Inst.GetLocalizedValue(data.name));

        // A null or empty des leaves desc showing whatever text it already had.
        if (!string.IsNullOrEmpty(data.des))
        {
            desc.SetText(LocalizationManager.Inst.GetLocalizedValue(data.des));
        }
        
        icon.sprite = IconSpriteManager.Inst.GetMapIcon(data.refLocationPoint);
    }
}
