/*
 * Editor-creatable asset holding an animator controller template, in and out transition clips with
 * their sound effects, and a private multiline text field.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "UiTransitionAnimationData", menuName = "ScriptableObjects/UiTransitionAnimationData", order = 1)]
public class UiTransitionAnimationDataSO : ScriptableObject
{
    [Multiline] [SerializeField] private string comment;
    public RuntimeAnimatorController animControllerTemplate;
    public AnimationClip transitionIn;
    public AnimationClip transitionOut;
    public SfxEnum transitionInSfx = SfxEnum.Play_GUI_Tray_In;
    public SfxEnum transitionOutSfx = SfxEnum.Play_GUI_Tray_Out;
}
