/*
 * Shows a warning arrow pointing from the player ship toward a battle location point while the
 * player is inside its pursue range. Setup picks shader colors from the point's hostile or guarded
 * state through a property block. Update then decides each frame whether to warn, shows or hides
 * the mesh with a scale-and-fade coroutine, and turns the arrow toward the point. OnDisable snaps
 * any interrupted transition to its end state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerEndangerArrow : MonoBehaviour
{
    [SerializeField] private Color hostileColor = Color.red;
    [SerializeField] private Color hostileColor2 = Color.red;
    [SerializeField] private Color guardedColor = Color.yellow;
    [SerializeField] private Color guardedColor2 = Color.red;

    [SerializeField] private MeshRenderer meshRenderer;
    private BattleLocationPoint battleLocationPoint;
    private GameObject cacheMeshGameObject;
    private Transform cacheTransform;
    private bool isSetup;
    private bool isInitProperty;

    private MaterialPropertyBlock mPropertyBlock;
    /// <summary>
    /// Shader property IDs are static and shared by all arrows; -1 marks an ID that has not been
    /// looked up yet.
    /// </summary>
    private static int colorPropertyId = -1;
    private static int color2PropertyId = -1;
    private static int timeOffsetPropertyId = -1;
    private static int alphaPropertyId = -1;

    private void Awake()
    {
        cacheMeshGameObject = meshRenderer.gameObject;
        cacheTransform = transform;
    }

    void Start()
    {
        // Setup may run before Start, so both places call InitProperty only when isInitProperty is
        // not yet set.
        if (!isInitProperty)
        {
            InitProperty();
        }
    }

    private void InitProperty()
    {
        mPropertyBlock = new MaterialPropertyBlock();
        if (colorPropertyId == -1)
        {
            colorPropertyId = Shader.PropertyToID("_Color");
        }
        if (color2PropertyId == -1)
        {
            color2PropertyId = Shader.PropertyToID("_Color2");
        }
        if (timeOffsetPropertyId == -1)
        {
            timeOffsetPropertyId = Shader.PropertyToID("_TimeOffset");
        }
        if (alphaPropertyId == -1)
        {
            alphaPropertyId = Shader.PropertyToID("_Alpha");
        }

        isInitProperty = true;
    }

    public void Setup(BattleLocationPoint battleLocationPoint)
    {
        if (!isInitProperty)
        {
            InitProperty();
        }

        this.battleLocationPoint = battleLocationPoint;
        // Reading the block first keeps values already on the renderer, such as alpha, when only
        // the colors change.
        meshRenderer.GetPropertyBlock(mPropertyBlock);

        // Hostility is checked before Guarded; a point that is neither keeps whatever colors the
        // block already held.
        if (battleLocationPoint.Hostility)
        {
            mPropertyBlock.SetColor(colorPropertyId, hostileColor);
            mPropertyBlock.SetColor(color2PropertyId, hostileColor2);
            mPropertyBlock.SetFloat(timeOffsetPropertyId, Time.time);
        }
        else if (battleLocationPoint.Guarded)
        {
            mPropertyBlock.SetColor(colorPropertyId, guardedColor);
            mPropertyBlock.SetColor(color2PropertyId, guardedColor2);
            mPropertyBlock.SetFloat(timeOffsetPropertyId, Time.time);
        }

        meshRenderer.SetPropertyBlock(mPropertyBlock);
        isSetup = true;
    }

    void Update()
    {
        if (!isSetup) { return; }

        // The arrow removes itself once its point is gone or is being destroyed.
        if (battleLocationPoint == null || battleLocationPoint.IsDestroying)
        {
            Destroy(gameObject);
            return;
        }

        bool isInPursueRange = battleLocationPoint.PlayerDistance <= battleLocationPoint.PursueRange;
        bool canWarn = false;
        if (battleLocationPoint.Hostility)
        {
            // A hostile point warns only while in range and not pursue-limited; a guarded one
            // warns whenever it is in range; any other point never warns.
            canWarn = isInPursueRange && !battleLocationPoint.isPursueLimited;
        }
        else if (battleLocationPoint.Guarded)
        {
            canWarn = isInPursueRange;
        }

        //pursue 범위 내에 들어온 경우
        if (canWarn)
        {
            if (!cacheMeshGameObject.activeSelf)
            {
                cacheMeshGameObject.SetActive(true);
                // Appearing grows the arrow from scale 10 to 20 while fading it in over 0.5
                // seconds. The alert sound plays only on this inactive-to-active change, not every
                // frame.
                PlayScaleTransition(10, 20, 0.5f, ETransitionState.EnemyInRange);

                (SceneController.Inst.GetGameController(AbstractGameModeController.GameMode.TRAVEL.ToString()) as TravelController).RequestPlayHostileAlertSfx();
            }
            Vector3 dir3 = battleLocationPoint.transform.position - PlayerManager.Inst.Airship.GetPlayerShip().Position();
            // Dropping y keeps the arrow level, so it turns only around the vertical axis.
            dir3.y = 0;
            cacheTransform.rotation = Quaternion.LookRotation(Vector3.Normalize(dir3), Vector3.up);
        }
        else
        {
            if (cacheMeshGameObject.activeSelf)
            {
                // While any transition runs, hiding waits, so a grow-in finishes before the
                // shrink-out starts and a running shrink-out is not restarted.
                if (scaleTransitionCr != null) { return; }
                // Leaving grows the arrow from 20 to 30 while fading it out; the mesh is
                // deactivated only after the fade completes.
                PlayScaleTransition(20, 30, 0.5f, ETransitionState.EnemyOutOfRange, () =>
                {
                    cacheMeshGameObject.SetActive(false);
                });
            }
        }
    }
    private enum ETransitionState
    {
        None,
        EnemyInRange,
        EnemyOutOfRange,
    }
    /// <summary>
    /// Shown in the inspector for debugging; it records the running transition so OnDisable can
    /// finish it.
    /// </summary>
    [SerializeField, Header("Debug")] private ETransitionState transitionState;
    private Coroutine scaleTransitionCr;
    private void PlayScaleTransition(float startScale, float targetScale, float duration, ETransitionState startTransitionState, System.Action onFinishCallback = null)
    {
        // The previous transition is stopped so only one coroutine scales the arrow at a time.
        if (scaleTransitionCr != null)
        {
            StopCoroutine(scaleTransitionCr);
        }

        transitionState = startTransitionState;
        scaleTransitionCr = StartCoroutine(PlayScaleTransitionCoroutine(startScale, targetScale, duration, startTransitionState, onFinishCallback));
    }

    private IEnumerator PlayScaleTransitionCoroutine(float startScale, float targetScale, float duration, ETransitionState startTransitionState, System.Action onFinishCallback = null)
    {
        float timer = 0;
        transform.localScale = Vector3.one * startScale;
        bool isEnemyInRangeTransition = startTransitionState == ETransitionState.EnemyInRange;

        while (timer < 1)
        {
            // Unscaled time keeps the animation moving when the time scale changes; with duration
            // 0.5 at 60 frames per second, timer rises by about 0.033 each frame.
            timer += (Time.unscaledDeltaTime / duration);
            timer = Mathf.Clamp01(timer);
            // Ease-out cubic: at timer 0.5 the factor is 1 - 0.5^3 = 0.875, so a 10-to-20
            // transition is at scale 18.75.
            transform.localScale = Vector3.one * Mathf.Lerp(startScale, targetScale, 1 - Mathf.Pow(1 - timer, 3));
            meshRenderer.GetPropertyBlock(mPropertyBlock);
            // Alpha follows timer linearly, rising from 0 to 1 when entering range and falling
            // from 1 to 0 when leaving.
            mPropertyBlock.SetFloat(alphaPropertyId, isEnemyInRangeTransition ? timer : 1 - timer);
            meshRenderer.SetPropertyBlock(mPropertyBlock);
            yield return null;
        }

        scaleTransitionCr = null;
        transitionState = ETransitionState.None;
        onFinishCallback?.Invoke();
    }

    private void OnDisable()
    {
        // Disabling the object stops its coroutines, so the interrupted transition is jumped to
        // its final scale and alpha here; otherwise the arrow would stay half-scaled and the
        // finish callback would never hide the mesh.
        if (scaleTransitionCr != null || transitionState != ETransitionState.None)
        {
            StopCoroutine(scaleTransitionCr);
            scaleTransitionCr = null;
            switch (transitionState)
            {
                case ETransitionState.EnemyInRange:
                    transform.localScale = Vector3.one * 20f;
                    meshRenderer.GetPropertyBlock(mPropertyBlock);
                    mPropertyBlock.SetFloat(alphaPropertyId, 1);
                    meshRenderer.SetPropertyBlock(mPropertyBlock);
                    break;
                case ETransitionState.EnemyOutOfRange:
                    transform.localScale = Vector3.one * 30f;
                    meshRenderer.GetPropertyBlock(mPropertyBlock);
                    mPropertyBlock.SetFloat(alphaPropertyId, 0);
                    meshRenderer.SetPropertyBlock(mPropertyBlock);
                    cacheMeshGameObject.SetActive(false);
                    break;
            }
            transitionState = ETransitionState.None;
        }
    }
}
