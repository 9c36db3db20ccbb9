/*
 * Plays a hint's UI transition in and out. Playing in also refreshes every key-binding label, so
 * the shown keys match the current bindings.
 */
using UnityEngine;

public class ContextSensitiveDisplay : MonoBehaviour
{
    [SerializeField] private UiTransitionComponent uiTransition;
    [SerializeField] private ActionButtonKeyDisplay[] actionButtonKeys;

    [SerializeField]
    private float displayDelay = 3f;

    public float DisplayDelay
    {
        get => displayDelay;
        set => displayDelay = value;
    }

    public void PlayTransitionIn()
    {
        uiTransition.PlayTransitionIn();

        foreach (ActionButtonKeyDisplay actionButtonKey in actionButtonKeys)
        {
            actionButtonKey.RefreshText();
        }
    }

    public void PlayTransitionOut()
    {
        uiTransition.PlayTransitionOut();
    }

}
