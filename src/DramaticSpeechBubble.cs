/*
 * Speech bubble variant with a speaker name plate and a switchable look. Callers set the name as
 * plain text and pick a style string, which swaps the background sprites for ones from the
 * serialized resources.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Components;
using TMPro;

public class DramaticSpeechBubble : SpeechBubbleComponent
{
    [Header("Dramatic")]
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private Image dialogBG;
    [SerializeField] private Image namePlateBG;

    [Header("Resource")] 
    [SerializeField] private Sprite thinkingDialogueSprite;
    [SerializeField] private Sprite thinkingNamePlateSprite;
    [SerializeField] private Sprite explosionDialogueSprite;

    private LocalizeStringEvent speakerNameStringEvent;
    protected override void Awake()
    {
        base.Awake();
    }
    
    public void PlayVoiceOver()
    {
    }

    public void SetSpeakerName(string name)
    {
        nameText.text = name;
    }

    public void SetDialogStyle(string style)
    {
        // Matching ignores case. "thinking" swaps both backgrounds; "explosion" swaps only the
        // dialog background and shakes the bubble; any other style leaves the sprites as they are.
        switch (style.ToLower())
        {
            case "thinking":
                dialogBG.sprite = thinkingDialogueSprite;
                namePlateBG.sprite = thinkingNamePlateSprite;
                break;
            case "explosion":
                dialogBG.sprite = explosionDialogueSprite;
                UiTransition.PlayAnimationShake(1);
                break;
        }
    }
}
