/*
 * Sets the text of a serialized TextMeshPro field on request.
 */
using UnityEngine;

public class TextTemplate : MonoBehaviour
{
    [SerializeField]
    private TMPro.TextMeshProUGUI textField;

    public void SetText(string text)
    {
        textField.text = text;
    }
}
