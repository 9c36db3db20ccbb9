using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AnimatorEventTests
{
    public class Receiver : MonoBehaviour
    {
        public readonly List<string> calls = new List<string>();
        void Begin() => calls.Add("Begin@" + Time.time.ToString("0.00"));
        void End() => calls.Add("End@" + Time.time.ToString("0.00"));
    }

    static RuntimeAnimatorController.State State(string name, AnimationClip clip) => new RuntimeAnimatorController.State { name = name, motion = clip };

    // A state plays its clip; the events fire as the state's time passes theirs, those at 0 on entering.
    [Fact]
    public void ClipEventsFireWhenTheStatesTimePassesThem()
    {
        var clip = new AnimationClip { name = "Clip", length = 0.5f, events = new[] { new AnimationEvent { functionName = "Begin" }, new AnimationEvent { functionName = "End", time = 0.5f } } };
        var controller = new RuntimeAnimatorController { defaultState = "Idle" };
        controller.states.Add(new RuntimeAnimatorController.State { name = "Idle" });
        controller.states.Add(State("Play", clip));
        controller.transitions.Add(new RuntimeAnimatorController.Transition { to = "Play", conditions = { new RuntimeAnimatorController.Condition { parameter = "Go" } } });
        var go = new GameObject("Animated");
        var receiver = go.AddComponent<Receiver>();
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;

        Engine.RunFrames(3);
        Assert.Empty(receiver.calls);
        animator.SetTrigger("Go");
        Engine.RunFrame();
        Assert.Single(receiver.calls);
        Assert.StartsWith("Begin", receiver.calls[0]);
        Engine.RunFrames(40);
        Assert.Equal(2, receiver.calls.Count);
        Assert.StartsWith("End", receiver.calls[1]);
        Object.Destroy(go);
        Engine.RunFrame();
    }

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
