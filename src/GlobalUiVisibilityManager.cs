/*
 * Holds one global UI visibility flag and publishes each change both to
 * OnGlobalUiVisibilityChanged subscribers and to shaders, as the global float _GlobalUiVisibility
 * (1 for visible, 0 for hidden).
 */
using System;
using UnityEngine;

public class GlobalUiVisibilityManager : MonoBehaviour
{
    public static GlobalUiVisibilityManager inst;

    [HideInInspector] public bool globalUiVisibility;

    public Action<bool> OnGlobalUiVisibilityChanged;

    private int shaderVisibilityParam;

    private void Awake()
    {
        inst = this;
        globalUiVisibility = true;
    }

    private void Start()
    {
        // The property id is resolved before the first SetGlobalUiVisibility call from here, which
        // needs it.
        shaderVisibilityParam = Shader.PropertyToID("_GlobalUiVisibility");

        SetGlobalUiVisibility(true);
    }

    public void SetGlobalUiVisibility(bool isVisible)
    {
        globalUiVisibility = isVisible;
        // Subscribers are notified on every call, even when the value is unchanged.
        OnGlobalUiVisibilityChanged?.Invoke(globalUiVisibility);

        Shader.SetGlobalFloat(shaderVisibilityParam, globalUiVisibility ? 1 : 0);
    }

    public void ToggleGlobalUiVisibility()
    {
        SetGlobalUiVisibility(!globalUiVisibility);
    }
}
