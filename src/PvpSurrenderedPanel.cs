/*
 * Forwards show and hide requests to its UiTransitionComponent by playing its in or out
 * transition.
 */
using UnityEngine;

public class PvpSurrenderedPanel : MonoBehaviour
{
    [SerializeField] private UiTransitionComponent uiTransition;

    public void PlayTransitionIn() {
        uiTransition.PlayTransitionIn();
    }
    
    public void PlayTransitionOut() {
        uiTransition.PlayTransitionOut();
    }
}
