using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A substitute of untrannsformable original notification element
/// </summary>
public class AlertOfficerNotifyComp : MonoBehaviour
{
    /// <summary>
    /// Both images are toggled together so the pulse never shows without the icon.
    /// </summary>
    [SerializeField] private Image pulseImg;
    [SerializeField] private Image iconImg;

    public void OnHideNotify(bool isHide)
    {
        pulseImg.enabled = !isHide;
        iconImg.enabled = !isHide;
    }
}
