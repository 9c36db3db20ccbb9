/*
 * Hides the background image while the toggle is on and shows it when off.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSwap : MonoBehaviour
{
    public Image bgImage;

    public void OnToggleChange(bool isOn)
    {
        bgImage.enabled = !isOn;
    }
}
