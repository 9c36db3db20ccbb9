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

    // A position tween (started by the object's transitions, as PlayerAnimation starts it) moves its object from the start to
    // the end along its curve, also where the object rests at the end already, as a panel at its layout position animating in.
    [Fact]
    public void APositionTweenStartsFromItsStartWhereItsObjectRestsAtTheEnd()
    {
        var go = new GameObject("Panel");
        var tween = go.AddComponent<TweenPositionAnimation>();
        tween.curve = AnimationCurve.Linear(0, 0, 1, 1);
        go.AddComponent<PlayerAnimation>().StartCoroutine(tween.Tween(new Vector3(0, 100, 0), Vector3.zero));
        Engine.RunFrame();
        Assert.Equal(new Vector3(0, 100, 0), go.transform.localPosition);
        tween.timer = 0.5f;
        Engine.RunFrame();
        Assert.Equal(new Vector3(0, 50, 0), go.transform.localPosition);
        Object.Destroy(go);
        Engine.RunFrame();
    }
}
