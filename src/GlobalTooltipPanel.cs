/*
 * Singleton tooltip panel that registers itself in Awake after the base DelayedTooltip setup.
 * ShowToolTip calls SetRender(true), then sizes both the label and the content rect to the
 * message's preferred text size; HideTooltip only calls SetRender(false).
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class GlobalTooltipPanel : DelayedTooltip
{
    public static GlobalTooltipPanel inst;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private UiTransitionComponent uiTransition;
    private string cacheMessage;
    public GameObject onEnterObject;
    protected override void Awake()
    {
        base.Awake();
        inst = this;
    }

    public void ShowToolTip(string message)
    {
        SetRender(true);
        SetMessage(message);
    }

    public void HideTooltip()
    {
        SetRender(false);
    }

    public void SetMessage(string message)
    {
        // Repeating the same message skips the layout measurement; the cache is updated only after
        // the resize has been applied.
        if (cacheMessage != message)
        {
            Vector2 textVector2 = text.GetPreferredValues(message);
            text.text = message;
            text.rectTransform.sizeDelta = textVector2;
            contentRectTransform.sizeDelta = textVector2;
            cacheMessage = message;
        }


    }

}
