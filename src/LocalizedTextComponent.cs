/*
 * Fills the sibling TextMeshPro text once in Start with LocalizationManager's value for key. Later
 * table changes don't update it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedTextComponent : MonoBehaviour
{
    private TextMeshProUGUI text;
    [SerializeField] private string key;

    private void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        text.SetText(LocalizationManager.Inst.GetLocalizedValue(key));
    }

}
