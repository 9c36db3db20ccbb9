/*
 * Switches a set of inspector-listed UI and transform values between an "original" and a "flipped"
 * value whenever the component is edited in the inspector. Each FlipData entry names a target,
 * which property to change, and the two values to choose between. The doFlip flag picks which of
 * the two values every entry applies. The settingUp flag turns the whole pass off so entries can
 * be filled in without anything being moved.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FlipHelperComponent : MonoBehaviour
{
    /* 
     * can flip: 
     * TransformPosX: local position x
     * TransformScaleX: local scale x
     * RectTransformAnchorMinX: anchorMin.x
     * RectTransformAnchorMaxX: anchorMax.x
     * RectTransformPivotX: pivot.x
     * TMProUI_Alignment: Text.Alignment (Enum:TextAlignmentOptions) special for Text
     * HLayoutGroup_Alignment: HLayoutGroup.childAlignment (Enum:TextAnchor) special for HLayoutGroup
     */
    enum FlipType
    {
        PosX,
        ScaleX,
        AnchorMinX,
        AnchorMaxX,
        PivotX,
        TMProUI_Alignment,
        HLayoutGroup_Alignment,
    };

    /// <summary>
    /// One entry per property to flip. The float pair serves the position, scale, anchor and pivot
    /// types. The two enum pairs are used only by the text-alignment and layout-alignment types.
    /// </summary>
    [System.Serializable]
    struct FlipData
    {
        public string comment;
        public Transform target;
        public FlipType type;
        public float originalValue;
        public float flippedValue;

        [Header("TMProUI_Alignment Only")]
        public TextAlignmentOptions originalAlignment;
        public TextAlignmentOptions flippedAlignment;
        
        [Header("HLayoutGroup_Alignment Only")]
        public TextAnchor originalHAlignment;
        public TextAnchor flippedHAlignment;
    };

    /// <summary>
    /// Chooses for every entry at once: true applies the flipped values, false applies the original
    /// values.
    /// </summary>
    [SerializeField]
    bool doFlip;

    /// <summary>
    /// While set, edits apply nothing, so targets and values can be entered without the targets
    /// jumping between states.
    /// </summary>
    [SerializeField]
    bool settingUp;

    [SerializeField]
    FlipData[] data;

    // Called when changed value on inspector
    void OnValidate()
    {
        // Unity calls this on inspector edits, so the flip runs in the editor as well as in play
        // mode.
        if (settingUp)
        {
            return;
        }

        foreach (var flipData in data)
        {
            // Every type changes only the X component or the alignment; the Y and Z values stay
            // whatever the target already has.
            switch (flipData.type)
            {
                case FlipType.PosX:
                    flipData.target.localPosition = new Vector3(doFlip ? flipData.flippedValue : flipData.originalValue,
                                                                flipData.target.localPosition.y,
                                                                flipData.target.localPosition.z);
                    break;
                case FlipType.ScaleX:
                    flipData.target.localScale = new Vector3(doFlip ? flipData.flippedValue : flipData.originalValue,
                                                               flipData.target.localScale.y,
                                                               flipData.target.localScale.z);
                    break;
                case FlipType.AnchorMinX:
                    // The anchor and pivot types need the target to carry a RectTransform; the two
                    // alignment types need a TextMeshProUGUI or a HorizontalLayoutGroup on the
                    // target.
                    var rtransMin = flipData.target.GetComponent<RectTransform>();
                    rtransMin.anchorMin = new Vector2(doFlip ? flipData.flippedValue : flipData.originalValue,
                                                       rtransMin.anchorMin.y);
                    break;
                case FlipType.AnchorMaxX:
                    var rtransMax = flipData.target.GetComponent<RectTransform>();
                    rtransMax.anchorMax = new Vector2(doFlip ? flipData.flippedValue : flipData.originalValue,
                                                       rtransMax.anchorMax.y);
                    break;
                case FlipType.PivotX:
                    var rect = flipData.target.GetComponent<RectTransform>();
                    rect.pivot = new Vector2(doFlip ? flipData.flippedValue : flipData.originalValue,
                                              rect.pivot.y);
                    break;
                case FlipType.TMProUI_Alignment:
                    var tmpro = flipData.target.GetComponent<TextMeshProUGUI>();
                    tmpro.alignment = doFlip ? flipData.flippedAlignment : flipData.originalAlignment;
                    break;
                case FlipType.HLayoutGroup_Alignment:
                    var hlayout = flipData.target.GetComponent<HorizontalLayoutGroup>();
                    hlayout.childAlignment = doFlip ? flipData.flippedHAlignment : flipData.originalHAlignment;
                    break;
            }
        }
    }
}
