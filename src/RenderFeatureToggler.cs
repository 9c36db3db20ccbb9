using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches the renderer features listed in the inspector on and off by key, e.g. "SSAO".
/// </summary>
public class RenderFeatureToggler : MonoBehaviour
{
    [SerializeField]
    private List<RenderFeatureToggle> renderFeatureToggles = new List<RenderFeatureToggle>();

    /// <summary>
    /// Every entry with the key is switched; an unknown key changes nothing.
    /// </summary>
    public void SetRenderFeatureActive(string key, bool toActive)
    {
        for (int i = 0; i < renderFeatureToggles.Count; ++i)
        {
            RenderFeatureToggle toggle = renderFeatureToggles[i];
            if (toggle.key != key)
                continue;

            toggle.feature.SetActive(toActive);
            toggle.isEnabled = toActive;
            renderFeatureToggles[i] = toggle;
        }
    }
}
