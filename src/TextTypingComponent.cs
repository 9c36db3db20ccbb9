/*
 * Reveals a TMP text one character at a time by fading each glyph's vertex alpha from 0 to 255
 * along an animation curve. StartTextTyping hides the text and starts a coroutine that waits one
 * frame so the text info is filled. That coroutine then starts a separate fade coroutine per
 * character, at a rate set by the wait between characters. ForceCompleteText stops every
 * coroutine, shows the text at full alpha and invokes OnFinishCallback. It runs when the text is
 * empty, when the last character's fade ends, or when global UI visibility turns on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextTypingComponent : MonoBehaviour
{
    private TMP_Text m_TextComponent;

    private float characterAlphaFadeDuration = 0.5f; // Thời gian hiệu ứng alpha từ 0 lên 1

    [SerializeField]
    private AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    /// <summary>
    /// Invoked on every ForceCompleteText call, including calls made from visibility changes when
    /// no typing is running.
    /// </summary>
    public Action OnFinishCallback;

    private void Awake()
    {
        m_TextComponent = GetComponent<TMP_Text>();
    }

    public void HideText()
    {
        Color newColor = m_TextComponent.color;
        newColor.a = 0f;
        m_TextComponent.color = newColor;
    }
    /// <summary>
    /// -1 selects the default of 0.01 s per character. StopAllCoroutines cancels any earlier run
    /// and its pending fades before the text is hidden.
    /// </summary>
    public void StartTextTyping (float timeWaitBetweenChar = -1f)
    {
        if (timeWaitBetweenChar == -1f)
            timeWaitBetweenChar = 0.01f;

        if (m_TextComponent == null)
            m_TextComponent = GetComponent<TMP_Text>();

        m_TextComponent.ForceMeshUpdate();

        StopAllCoroutines();
        HideText();
        StartCoroutine(TypingCharacterCoroutine(timeWaitBetweenChar));
    }

    public void ForceCompleteText()
    {
        StopAllCoroutines();
        m_TextComponent.alpha = 1;
        OnFinishCallback?.Invoke();
    }

    private void Start()
    {
        // Paired with the removal in OnDestroy.
        GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged += OnGlobalUiVisibilityChanged;
    }

    private void OnGlobalUiVisibilityChanged(bool newVisibility)
    {
        if (newVisibility)
        {
            ForceCompleteText();
        }
    }

    private void OnDestroy()
    {
        GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged -= OnGlobalUiVisibilityChanged;
    }

    private IEnumerator TypingCharacterCoroutine(float timeWaitBetweenChar)
    {
        yield return null;//let text render for textInfo.characterCount has actual value

        float numCharToShowAccum = 0;
        int numCharToShow = 0;
        TMP_TextInfo textInfo = m_TextComponent.textInfo;
        int characterCount = textInfo.characterCount;
        int currentCharacter = 0;
        if (characterCount == 0)
        {
            ForceCompleteText();
            yield break;
        }
        do
        {
            // Unscaled time is unaffected by the time scale. Fractional characters carry over:
            // with 0.01 s per character and a 0.025 s frame, 2.5 gives 2 new characters with 0.5
            // carried.
            numCharToShowAccum += Time.unscaledDeltaTime / timeWaitBetweenChar;
            numCharToShow = Mathf.FloorToInt(numCharToShowAccum);
            numCharToShowAccum -= numCharToShow;

            for (int i = 0; i < numCharToShow; ++i)
            {
                if (currentCharacter >= characterCount)
                    break;
                bool isLastCharacter = (currentCharacter == characterCount - 1);

                StartCoroutine(MainAnimationCoroutine(currentCharacter, isLastCharacter));

                currentCharacter++;
            }

            yield return null;
        } while (currentCharacter < characterCount);
    }

    /// <summary>
    /// Each character is a quad of four vertices starting at vertexIndex in its material's color
    /// array. Only visible characters are faded, but the loop lasts characterAlphaFadeDuration
    /// either way. The last character runs ForceCompleteText when its fade ends; it started last
    /// and all fades are equally long, so the others have finished by then.
    /// </summary>
    private IEnumerator MainAnimationCoroutine(int charIndex, bool isLastChar)
    {
        TMP_TextInfo textInfo = m_TextComponent.textInfo;
        float t = 0;
        Color32[] newVertexColors = null;
        byte alpha = 0;
        int materialIndex = -1;
        int vertexIndex = -1;

        if (charIndex < textInfo.characterInfo.Length)
        {
            materialIndex = textInfo.characterInfo[charIndex].materialReferenceIndex;
            vertexIndex = textInfo.characterInfo[charIndex].vertexIndex;
        }
        else
        {
            ForceCompleteText();
        }

        if (materialIndex < textInfo.meshInfo.Length)
            newVertexColors = textInfo.meshInfo[materialIndex].colors32;
        else
            ForceCompleteText();

        while (t < 1f)
        {
            if (textInfo.characterInfo[charIndex].isVisible)
            {
                alpha = (byte)(curve.Evaluate(t) * 255);
                newVertexColors[vertexIndex + 0].a = alpha;
                newVertexColors[vertexIndex + 1].a = alpha;
                newVertexColors[vertexIndex + 2].a = alpha;
                newVertexColors[vertexIndex + 3].a = alpha;

                m_TextComponent.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
            }

            t += Time.unscaledDeltaTime / characterAlphaFadeDuration;
            yield return null;
        }

        alpha = (byte)(curve.Evaluate(1) * 255);
        newVertexColors[vertexIndex + 0].a = alpha;
        newVertexColors[vertexIndex + 1].a = alpha;
        newVertexColors[vertexIndex + 2].a = alpha;
        newVertexColors[vertexIndex + 3].a = alpha;

        m_TextComponent.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);

        if (isLastChar)
        {
            ForceCompleteText();
        }

        yield return null;
    }
}
