using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Button that also fades its TextMeshPro label to half opacity when disabled and back to full in
/// the normal state; other states leave the alpha unchanged.
/// </summary>
[System.Serializable]
public class ButtonTextEffectComponent : Button
{
    [SerializeField]
    public TextMeshProUGUI targetText = null;

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);

        if(state == SelectionState.Disabled)
        {
            targetText.alpha = 0.5f;
        }
        else if (state == SelectionState.Normal)
        {
            targetText.alpha = 1.0f;
        }
    }
}
