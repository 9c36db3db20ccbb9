/*
 * Plays a hover sound on pointer enter and a click sound on pointer release for an interactable
 * Selectable, then clears the EventSystem selection on release. PlaySound is virtual so subclasses
 * can change how a sound is played.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSoundComponent : MonoBehaviour , IPointerEnterHandler, IPointerUpHandler
{
    /// <summary>
    /// One EventSystem reference is shared by every instance and looked up by the first Awake that
    /// finds it unset.
    /// </summary>
    static protected EventSystem es = null;
    private Selectable btn = null;

    [SerializeField]
    private SfxEnum OnHoverSound = SfxEnum.Play_GUI_Hover_In;
    [SerializeField]
    private SfxEnum OnClickSound = SfxEnum.Play_GUI_Click;

    private void Awake()
    {
        btn = GetComponent<Selectable>();
        if(es == null)
        {
            es = GameObject.FindObjectOfType<EventSystem>();
        }
    }

    protected virtual void PlaySound(SfxEnum key)
    {
        SoundManager.Inst.PlayGUISfx(key);
    }

    #region Hover
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Setting a sound to SfxEnum.None mutes it without removing the component.
        if (btn.interactable && OnHoverSound != SfxEnum.None)
        {
            PlaySound(OnHoverSound);
        }
    }
    #endregion

    #region Click

    public void OnPointerUp(PointerEventData eventData)
    {
        if (btn.interactable && OnClickSound != SfxEnum.None)
        {
            PlaySound(OnClickSound);
        }
        // Clearing the selection after release keeps a clicked button from staying in its selected
        // state.
        if (btn.interactable)
        {
            es.SetSelectedGameObject(null);
        }
    }

    #endregion

    public void SetOnClickSound(SfxEnum OnClickSoundIn)
    {
        OnClickSound = OnClickSoundIn;
    }
}
