using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class DefaultAssetsTests
{
    // The input action asset holds the maps InputSystemManager looks up, the UI map's actions in E_UIKEY's order.
    [Fact]
    public void InputActionsHaveTheMapsTheGameLooksUp()
    {
        var asset = (InputActionAsset)Assets.Default(typeof(InputActionAsset));
        foreach (var map in new[] { "ShipControl", "OfficersControl", "WeaponsControl", "GeneralControl", "UI", "CameraControl", "DebugConsole", "QuickCheat", "ShipyardControl" })
            Assert.NotNull(asset.FindActionMap(map));
        var ui = asset.FindActionMap("UI");
        Assert.Equal(nameof(E_UIKEY.MOUSELEFT), ui.actions[(int)E_UIKEY.MOUSELEFT].name);
        Assert.Equal(nameof(E_UIKEY.MULTISELECTION), ui.actions[(int)E_UIKEY.MULTISELECTION].name);
        Assert.NotNull(ui.FindAction("Navigate"));
    }

    // The UI screens' controller: each of the triggers the screens set leads to the state of the same name.
    [Fact]
    public void ScreenControllerEntersTheStateOfEachTrigger()
    {
        var go = new GameObject("Screen");
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = (RuntimeAnimatorController)Assets.Default(typeof(RuntimeAnimatorController));
        foreach (var state in new[] { "TransitionIn", "Welcome", "TransitionOut" })
        {
            animator.SetTrigger(state);
            Engine.RunFrame();
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName(state));
        }
        Object.Destroy(go);
        Engine.RunFrame();
    }

    [Fact]
    public void NoDefaultForATypeWithoutOne() => Assert.Null(Assets.Default(typeof(Material)));
}
