/*
 * Pairs a part type with its UI Toggle and switches the toggle's background between a normal and a
 * required image by setting their alpha. SetRequiredBG applies the change at once or cross-fades
 * it over 0.3 seconds of unscaled time in a coroutine, stopping any fade still running first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditPartTypeToggle : MonoBehaviour
{
    [SerializeField] private PartTypes partType;
    [SerializeField] private Toggle toggle;
    [SerializeField] private Image bgImage;
    [SerializeField] private Image bgRequiredImage;

    /// <summary>
    /// Handle of the running fade, null when idle.
    /// </summary>
    private Coroutine toggleTransitionCr;

    public PartTypes PartType { get => partType; set => partType = value; }
    public Toggle Toggle { get => toggle; set => toggle = value; }

    /// <summary>
    /// Last requested state. It starts false, so a first call with false does nothing and the
    /// images keep their scene colours.
    /// </summary>
    private bool tmpIsRequired;
    public void SetRequiredBG(bool isRequired, bool isAnimate)
    {
        // Repeating the same state is ignored, so a running fade is not restarted.
        if (tmpIsRequired == isRequired)
        {
            return;
        }
        tmpIsRequired = isRequired;
        if (!isAnimate)
        {
            SetRequiredVisual(isRequired);
        }
        else
        {
            if (toggleTransitionCr != null)
            {
                StopCoroutine(toggleTransitionCr);
            }
            toggleTransitionCr = StartCoroutine(ToggleTransitionCoroutine(isRequired));
        }
    }

    private void SetRequiredVisual(bool isRequired) {
        if (isRequired)
        {
            bgImage.color = new Color(1f, 1f, 1f, 0f);
            bgRequiredImage.color = new Color(1f, 1f, 1f, 1f);
        } else
        {
            bgImage.color = new Color(1f, 1f, 1f, 1f);
            bgRequiredImage.color = new Color(1f, 1f, 1f, 0f);
        }
    }

    /// <summary>
    /// Each fade starts from full opposite alphas at t = 0, so reversing mid-fade jumps rather than
    /// continuing from the current alpha.
    /// </summary>
    private IEnumerator ToggleTransitionCoroutine(bool isRequired)
    {
        float t = 0.0f;
        float duration = 0.3f;
        while (t < 1.0f)
        {
            // t reaches 1 after 0.3 s (about 18 frames at 60 fps); the last step can overshoot 1,
            // and the block after the loop sets the exact end colours.
            t += Time.unscaledDeltaTime / duration;
            if (isRequired)
            {
                bgImage.color = new Color(1f, 1f, 1f, 1f - t);
                bgRequiredImage.color = new Color(1f, 1f, 1f, t);
            } else
            {
                bgImage.color = new Color(1f, 1f, 1f, t);
                bgRequiredImage.color = new Color(1f, 1f, 1f, 1f - t);
            }
            yield return null;
        }

        if (isRequired)
        {
            bgImage.color = new Color(1f, 1f, 1f, 0);
            bgRequiredImage.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            bgImage.color = new Color(1f, 1f, 1f, 1f);
            bgRequiredImage.color = new Color(1f, 1f, 1f, 0);
        }

        toggleTransitionCr = null;
    }
}
