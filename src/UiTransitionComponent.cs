/*
 * Shows and hides a Canvas through an Animator whose controller is cloned from a template and
 * given the in and out clips of a UiTransitionAnimationDataSO. PlayTransitionIn and
 * PlayTransitionOut set triggers and store a finish callback. Animation events on the clips then
 * enable or disable the canvas, switch raycast blocking, play sounds, toggle the LayoutElement and
 * run the callback. Canvas visibility combines this component's own flag with the global flag from
 * GlobalUiVisibilityManager. A static counter shared by all instances asks SceneController to
 * block raycasts while any counted transition runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Canvas))]
public class UiTransitionComponent : MonoBehaviour
{
    [SerializeField] private UiTransitionAnimationDataSO uiTransitionAnimationData;
    [SerializeField] private bool ignoreLayoutWhenHidden;
    /// <summary>
    /// When set, each shown state gathers all child TextMeshProUGUI texts, marks
    /// layoutGrpsToRebuild for rebuild and forces the text meshes to update.
    /// </summary>
    [SerializeField] private bool alwaysGatherAndFixAllTexts = false;

    [SerializeField] private bool visibleWhenStart;
    [HideInInspector] public UiTransitionState transitionState;

    [SerializeField] private RectTransform[] layoutGrpsToRebuild;
    [SerializeField] private bool ignoreGlobalUiVisibility;


    /// <summary>
    /// Transitions add to the shared raycast-blocking counter only when this is true.
    /// </summary>
    [HideInInspector] public bool willDisableMouseInputDuringTransition;

    private Canvas canvas;
    private GraphicRaycaster raycaster;
    private Animator anim;
    private LayoutElement layout;

    public Canvas Canvas { get => canvas; }
    public bool VisibleWhenStart { get => visibleWhenStart; }

    private Action onFinishTransitionIn;
    private Action onFinishTransitionOut;

    private List<TextMeshProUGUI> textsToUpdate;
    private Coroutine updateTextsRoutine;

    /// <summary>
    /// Records whether this component wants its canvas shown. ApplyProperCanvasVisibility combines
    /// it with the global visibility flag.
    /// </summary>
    private bool uiShouldVisible;
    /// <summary>
    /// This is set at the end of Start. The Play methods call Start themselves if it has not run
    /// yet, and this flag stops the global event from being subscribed twice.
    /// </summary>
    private bool isStartCalled;




    /// <summary>
    /// The count is static and shared by every instance. It holds the number of instances with a
    /// counted transition in progress.
    /// </summary>
    private static int transitioningCount;
    /// <summary>
    /// This ensures each instance adds to transitioningCount at most once at a time. The count is
    /// only decremented while this is true.
    /// </summary>
    bool isTransitioning;


    public void Awake()
    {
        //Get proper components !

        canvas = GetComponent<Canvas>();

        raycaster = GetComponent<GraphicRaycaster>();

        if (raycaster == null)
        {
            // A raycaster is added if missing, because the transition code switches its
            // blockingObjects.
            raycaster = gameObject.AddComponent<GraphicRaycaster>();
        }

        // Needed for disabling canvas by script ( Transparent Window mod? )
        if (GetComponent<CanvasGroup>() == null)
        {
            gameObject.AddComponent<CanvasGroup>();
        }

        if (ignoreLayoutWhenHidden)
        {
            // The LayoutElement is only fetched or added when ignoreLayoutWhenHidden is set, and
            // the code that uses layout checks that flag first.
            layout = GetComponent<LayoutElement>();

            if (layout == null)
            {
                layout = gameObject.AddComponent<LayoutElement>();
            }
        }






        anim = GetComponent<Animator>();

        if (anim == null)
        {
            anim = gameObject.AddComponent<Animator>();
        }

        // Force animator to update using unscaled time.
        anim.updateMode = AnimatorUpdateMode.UnscaledTime;

        // Setup animator to always play independent of any renderers.
        anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;

        // Apply the Anim Controller and Transition Data.
        SetUiTransitionAnimationData(uiTransitionAnimationData);



    }

    void Start()
    {
        // Start may already have been called early by PlayTransitionIn or PlayTransitionOut, so
        // Unity's own later call returns here.
        if (isStartCalled)
        {
            return;
        }

        if (!ignoreGlobalUiVisibility && GlobalUiVisibilityManager.inst != null)
        {
            GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged += OnGlobalUiVisibilityChanged;
        }

        // By default, I'm putting here because I still not have any idea how to use SetActive properly to optomize UiTransition Component.
        // Anyway, it should work fine at least from the mod Transparent Window Launcher
        uiShouldVisible = canvas.enabled || visibleWhenStart;

        // The starting state is applied instantly, without animation. ForceSetState then
        // overwrites uiShouldVisible: true for In, false for Out.
        if (visibleWhenStart)
        {
            ForceSetState(UiTransitionState.In);
        }
        else
        {
            ForceSetState(UiTransitionState.Out);
        }

        isStartCalled = true;
    }

    void OnDestroy()
    {
        if (!ignoreGlobalUiVisibility && GlobalUiVisibilityManager.inst != null)
        {
            GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged -= OnGlobalUiVisibilityChanged;
        }

        // Releases this instance's share of the counter if it is destroyed mid-transition, so
        // raycasts are not left blocked.
        CheckToRemoveTransitioningCount();
    }

    void OnGlobalUiVisibilityChanged(bool newVisibility)
    {
        // When the global UI becomes visible, texts and layouts are refreshed first. The canvas
        // state is then reapplied below for either value.
        if (newVisibility)
        {
            GatherTextsToUpdateMesh();
            ForceUpdateLayoutGroups();

            if (updateTextsRoutine != null)
            {
                StopCoroutine(ForceUpdateTextsCoroutine());
            }

            // StartCoroutine cannot run on an inactive object, hence the activeInHierarchy check.
            if (gameObject.activeInHierarchy)
            {
                updateTextsRoutine = StartCoroutine(ForceUpdateTextsCoroutine());
            }
        }

        ApplyProperCanvasVisibility();
    }

    private void ApplyProperCanvasVisibility()
    {
        if (!ignoreGlobalUiVisibility)
        {
            if (GlobalUiVisibilityManager.inst != null)
            {
                // Both flags must be true to show the canvas. For example, a global visibility of
                // false hides it even when uiShouldVisible is true. If no manager exists, the
                // canvas is left unchanged.
                canvas.enabled = GlobalUiVisibilityManager.inst.globalUiVisibility && uiShouldVisible;
            }
        }
        else
        {
            canvas.enabled = uiShouldVisible;
        }
    }

    public void SetUiTransitionAnimationData(UiTransitionAnimationDataSO data)
    {
        if (uiTransitionAnimationData != data)
        {
            // Update cached data
            uiTransitionAnimationData = data;
        }

        // A new override controller, named after this GameObject, is built on every call, so each
        // instance gets its own clip overrides without changing the shared template.
        AnimatorOverrideController a = new AnimatorOverrideController(uiTransitionAnimationData.animControllerTemplate);
        a.name = $"Clone ({gameObject.name}Anim)";


        List<KeyValuePair<AnimationClip, AnimationClip>> outOverrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();
        // The template's placeholder clips are found by these exact clip names and replaced with
        // the data's transition clips.
        outOverrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(a["A_UI_EmptyTransitionIn"], uiTransitionAnimationData.transitionIn));
        outOverrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(a["A_UI_EmptyTransitionOut"], uiTransitionAnimationData.transitionOut));

        a.ApplyOverrides(outOverrides);
        anim.runtimeAnimatorController = a;
    }

    public void PlayTransitionIn(Action onFinishTransitionInCallback = null, bool ignoreStateCheck = false)
    {
        // A request for the state already set is ignored unless ignoreStateCheck is passed.
        if (!ignoreStateCheck && transitionState == UiTransitionState.In) return;

        if (!isStartCalled)
        {
            // Call Start to avoid error that OnGlobalUiVisibilityChanged was not called when OnDisable next
            Start();
        }

        transitionState = UiTransitionState.In;

        // This replaces any earlier pending callback. The counter-release lambda appended below
        // runs after the caller's callback when the finish event fires.
        onFinishTransitionIn = onFinishTransitionInCallback;

        // Releasing before adding keeps the count at one per instance when a new transition
        // interrupts one that has not finished.
        CheckToRemoveTransitioningCount();
        AddTransitioningCount();

        onFinishTransitionIn += () =>
        {
            CheckToRemoveTransitioningCount();
        };

        // Reset other state params
        anim.ResetTrigger("TransitionOut");
        // The opposite trigger is reset and its callback dropped, so an interrupted Out transition
        // neither plays afterwards nor runs its callback.
        onFinishTransitionOut = null;

        // Set the appropriate animation trigger!
        anim.SetTrigger("TransitionIn");
    }


    public void PlayTransitionOut(Action onFinishTransitionOutCallback = null, bool ignoreStateCheck = false)
    {
        if (!ignoreStateCheck && transitionState == UiTransitionState.Out) return;

        if (!isStartCalled)
        {
            // Call Start to avoid error that OnGlobalUiVisibilityChanged was not called when OnDisable next
            Start();
        }

        transitionState = UiTransitionState.Out;

        onFinishTransitionOut = onFinishTransitionOutCallback;

        CheckToRemoveTransitioningCount();
        AddTransitioningCount();

        onFinishTransitionOut += () =>
        {
            CheckToRemoveTransitioningCount();
        };


        // Reset other state params
        anim.ResetTrigger("TransitionIn");
        // Mirrors PlayTransitionIn, with In and Out swapped.
        onFinishTransitionIn = null;

        // Set the appropriate animation trigger!
        anim.SetTrigger("TransitionOut");
    }


    public void PlayAnimationShake(int level)
    {
        // Level is set before the trigger so that it is already in place when the animator reacts
        // to Shake.
        anim.SetInteger("Level", level);
        anim.SetTrigger("Shake");
    }

    public void PlayAnimationJump(int level)
    {
        anim.SetInteger("Level", level);
        anim.SetTrigger("Jump");
    }

    /// <summary>
    /// Applies a state instantly, doing directly what the begin and finish animation events would
    /// do; None changes nothing. Instant In sets blockingObjects to None, whereas the animated In
    /// event sets All.
    /// </summary>
    public void ForceSetState(UiTransitionState state)
    {
        switch (state)
        {
            case UiTransitionState.None:
                break;
            case UiTransitionState.In:
                transitionState = UiTransitionState.In;

                // Before active canvas, ignore layout to recalculate any layout first.
                if (ignoreLayoutWhenHidden)
                {
                    // Turning ignoreLayout off before the canvas is enabled lets the parent layout
                    // include this element again.
                    layout.ignoreLayout = false;
                }

                uiShouldVisible = true;
                ApplyProperCanvasVisibility();

                raycaster.blockingObjects = GraphicRaycaster.BlockingObjects.None;

                if (alwaysGatherAndFixAllTexts)
                {
                    GatherTextsToUpdateMesh();
                    ForceUpdateLayoutGroups();

                    if (updateTextsRoutine != null)
                    {
                        StopCoroutine(ForceUpdateTextsCoroutine());
                    }
                    updateTextsRoutine = StartCoroutine(ForceUpdateTextsCoroutine());
                }

                // No animation runs here, so any counted transition for this instance is released
                // at once.
                CheckToRemoveTransitioningCount();
                break;

            case UiTransitionState.Out:
                transitionState = UiTransitionState.Out;

                // After canvas is disabled, then ignore layout.
                if (ignoreLayoutWhenHidden && layout != null)
                {
                    layout.ignoreLayout = true;
                }

                uiShouldVisible = false;
                ApplyProperCanvasVisibility();

                CheckToRemoveTransitioningCount();
                break;
        }
    }

    // Functions for throwing animation event, to fit custom behavior when animation was started or was ended.
    #region Animation Event
    public void AnimationEvent_OnBeginTransitionIn()
    {
        if (SoundManager.Inst)
        {
            SoundManager.Inst.PlayGUISfx(uiTransitionAnimationData.transitionInSfx);
        }

        // Before active canvas, ignore layout to recalculate any layout first.
        if (ignoreLayoutWhenHidden)
        {
            layout.ignoreLayout = false;
        }

        uiShouldVisible = true;
        ApplyProperCanvasVisibility();

        raycaster.blockingObjects = GraphicRaycaster.BlockingObjects.All;


        if (alwaysGatherAndFixAllTexts)
        {
            GatherTextsToUpdateMesh();
            ForceUpdateLayoutGroups();

            if (updateTextsRoutine != null)
            {
                StopCoroutine(ForceUpdateTextsCoroutine());
            }
            updateTextsRoutine = StartCoroutine(ForceUpdateTextsCoroutine());
        }
    }

    /// <summary>
    /// Called by an event on the In clip. Clearing the callback after invoking it makes it run
    /// once, and the appended lambda releases the transitioning count.
    /// </summary>
    public void AnimationEvent_OnFinishTransitionIn()
    {
        onFinishTransitionIn?.Invoke();
        onFinishTransitionIn = null;
    }

    public void AnimationEvent_OnBeginTransitionOut()
    {
        raycaster.blockingObjects = GraphicRaycaster.BlockingObjects.None;

        if (SoundManager.Inst)
        {
            SoundManager.Inst.PlayGUISfx(uiTransitionAnimationData.transitionOutSfx);
        }

        if (ignoreLayoutWhenHidden && layout != null)
        {
            layout.ignoreLayout = true;
        }
    }

    /// <summary>
    /// The canvas is hidden only when the Out clip reaches this event, so the animation stays
    /// visible while it plays.
    /// </summary>
    public void AnimationEvent_OnFinishTransitionOut()
    {
        uiShouldVisible = false;
        ApplyProperCanvasVisibility();

        onFinishTransitionOut?.Invoke();
        onFinishTransitionOut = null;
    }
    #endregion
    private void GatherTextsToUpdateMesh()
    {
        // The list is rebuilt from scratch on each call and includes inactive children.
        textsToUpdate = GetComponentsInChildren<TextMeshProUGUI>(true).ToList();
    }

    private void ForceUpdateLayoutGroups()
    {
        // Update layout elements
        foreach (RectTransform lg in layoutGrpsToRebuild)
        {
            LayoutRebuilder.MarkLayoutForRebuild(lg);
        }
    }

    private IEnumerator ForceUpdateTextsCoroutine()
    {
        // Update texts mesh
        foreach (TextMeshProUGUI text in textsToUpdate)
        {
            text.ForceMeshUpdate();
        }

        // Every mesh is updated in the first step; the single yield only ends the coroutine on the
        // next frame.
        yield return null;
    }


    /// <summary>
    /// These event wrappers let animation clips start a transition with the default arguments.
    /// </summary>
    public void AnimationEvent_PlayTransitionIn()
    {
        PlayTransitionIn();
    }

    public void AnimationEvent_PlayTransitionOut()
    {
        PlayTransitionOut();
    }


    private void AddTransitioningCount()
    {

        if (willDisableMouseInputDuringTransition)
        {
            isTransitioning = true;
            UiTransitionComponent.transitioningCount++;
            // RefreshBlockRaycast tells SceneController whether any instance is still
            // transitioning.
            RefreshBlockRaycast();
        }

    }

    private void CheckToRemoveTransitioningCount()
    {
        if (isTransitioning && willDisableMouseInputDuringTransition)
        {
            isTransitioning = false;
            UiTransitionComponent.transitioningCount--;
            RefreshBlockRaycast();
        }

    }

    /// <summary>
    /// For example, two panels transitioning give a count of 2, and raycasts stay blocked until
    /// both finish and the count returns to 0.
    /// </summary>
    public static void RefreshBlockRaycast()
    {
        if (SceneController.Inst)
        {
            SceneController.Inst.BlockRaycastFromUiTransitionComponentClass((UiTransitionComponent.transitioningCount > 0));
        }
    }

}
