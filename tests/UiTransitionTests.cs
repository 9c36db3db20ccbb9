using System.Reflection;
using UnityEngine;
using Xunit;

public class UiTransitionTests
{
    // Through an override controller the state plays the overriding clip, and a zero-length clip sends all its events on entering.
    [Fact]
    public void UiTransitionFinishesThroughItsDefaultClipsEvents()
    {
        var go = new GameObject("Panel");
        go.SetActive(false);
        var transition = go.AddComponent<UiTransitionComponent>();
        typeof(UiTransitionComponent).GetField("uiTransitionAnimationData", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(transition, Assets.Default(typeof(UiTransitionAnimationDataSO)));
        go.SetActive(true);
        Engine.RunFrame();
        bool finishedIn = false, finishedOut = false;

        transition.PlayTransitionIn(() => finishedIn = true);
        Engine.RunFrame();
        Assert.True(finishedIn);

        transition.PlayTransitionOut(() => finishedOut = true);
        Engine.RunFrame();
        Assert.True(finishedOut);
        Object.Destroy(go);
        Engine.RunFrame();
    }
}
