/*
 * Hover tooltip for world map locations that shows a gold-styled name and appears at the mouse
 * position.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class WorldMapHoverPanel : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI title;
    [SerializeField]
    private UiTransitionComponent uiTransition;

    public void SetupPanel(string name)
    {
        title.SetText("<style=\"gold\">" + name + "</style>");
        // Rebuilds the layout at once so the panel's size matches the new title in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    public void PlayTransitionIn()
    {
        uiTransition.PlayTransitionIn();
        transform.position = Mouse.current.position.ReadValue();
    }

    public void PlayTransitionOut()
    {
        uiTransition.PlayTransitionOut();
    }
}
