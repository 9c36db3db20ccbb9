/*
 * Wraps the loading overlay: fade-in and fade-out go through one transition component, and the
 * background images and message text can be recolored or changed while it shows.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField]
    private UiTransitionComponent screenTransition;

    [SerializeField]
    private Image[] loadingBGImages;

    [SerializeField]
    private TMP_Text dynamicText;

    public void PlayTransitionIn(System.Action onFinishTransitionInCallback = null)
    {
        screenTransition.PlayTransitionIn(onFinishTransitionInCallback);
    }

    public void PlayTransitionOut()
    {
        screenTransition.PlayTransitionOut();
    }

    public void ChangeLoadingBGColor(Color color)
    {
        foreach(Image image in loadingBGImages)
        {
            image.color = color;
        }
    }

    public void ResetLoadingBGColor()
    {
        foreach (Image image in loadingBGImages)
        {
            // White is the neutral tint, so each image shows its sprite's own colors again.
            image.color = Color.white;
        }
    }

    public void SetLoadingScreenText(string text)
    {
        // The text field is optional; with none assigned the call does nothing.
        if (dynamicText != null)
        {
            dynamicText.text = text;
        }
    }
}
