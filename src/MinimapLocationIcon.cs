/*
 * Draws one minimap marker for a location point. InitIcon picks the marker's sprite and tint from
 * the point's type, then sets up range rings and a heading arrow for encounter points. Hostile or
 * guarded encounters get three rings: a pursue ring, a fixed interaction ring and a spawn ring.
 * Each ring is sized in pixels from a metre range through module.ConvertKmToPixel and
 * counter-scaled against the icon's own scale. The pursue ring grows in with an eased coroutine
 * that OnEnable restarts if it was cut off, and UpdateEnemyShipDirectionArrow, fed successive
 * world positions, turns the arrow along a smoothed ground-plane heading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using static AbstractLocationPoint;

public class MinimapLocationIcon : LocationPointButton
{
    #region Location Icon Color
    [SerializeField] Image iconImage;
    [SerializeField] Image iconGlow;
    [SerializeField] Color portColor;
    [SerializeField] Color portGlowColor;
    [SerializeField] Color encounterColor;
    [SerializeField] Color encounterGlowColor;
    [SerializeField] Color pirateColor;
    /// <summary>
    /// Use only alpha, for range indicator
    /// </summary>
    [SerializeField] Color PursueAlpha;
    /// <summary>
    /// Use only alpha, for range indicator
    /// </summary>
    [SerializeField] Color interactionRangeAlpha;
    [SerializeField] Color pirateGlowColor;
    [SerializeField] Color resourceColor;
    [SerializeField] Color resourceGlowColor;
    [SerializeField] Color environmentColor;
    [SerializeField] Color environtmentGlowColor;
    #endregion



    #region Range Indicator
    [HideInInspector] public bool isShowingRangeIndicator;
    [SerializeField] RectTransform pursueRangeImg;
    /// <summary>
    /// Pursue radius in metres, copied from the encounter point; the ring's pixel diameter is
    /// derived from it on demand.
    /// </summary>
    float cachePursueRange;
    [SerializeField] RectTransform interactionRangeImg;
    float cacheInteractionRange;
    [SerializeField] public RectTransform spawnRangeImg;
    [SerializeField] public PortTrackingImage portTrackingImg;
    float cacheSpawnRange;
    float cachePursueDistance;
    /// <summary>
    /// Handle of the running grow-in animation, non-null only while it runs, which is how OnEnable
    /// tells an interrupted animation from a finished one.
    /// </summary>
    Coroutine scalePursueRangeCr;
    #endregion

    #region Direction Arrow
    [SerializeField] public RectTransform directionArrowImg;
    [HideInInspector] public bool hasValidDirectionArrow;
    Vector3 averageDirection = Vector3.zero;
    /// <summary>
    /// World position from the previous arrow update; it starts at the origin, so the first heading
    /// is measured from there.
    /// </summary>
    Vector3 cacheLastPosition = Vector2.zero;
    /// <summary>
    /// Recent unit headings, capped at five, used to smooth the arrow's rotation.
    /// </summary>
    Queue<Vector3> cacheDirectionQueue = new Queue<Vector3>();
    #endregion

    public TMP_Text locationIDText;

    /// <summary>
    /// Override init icon
    /// </summary>
    /// <param name="retainSomeValueForQuestFiltering"></param>
    public override void InitIcon(bool retainSomeValueForQuestFiltering = false)
    {
        EnableVFXImage(false);

        // Sprite and tint are reassigned on every init, so a reused icon takes on the new point's
        // look.
        locationIcon.sprite = IconSpriteManager.Inst.GetMapIcon(ReferenceLocationPoint);
        locationIcon.SetNativeSize();

        // Location ids are shown only when the map is in editor mode and a text field is assigned.
        if (worldMap != null && worldMap.isEditor)
        {
            if (locationIDText != null)
            {
                locationIDText.gameObject.SetActive(true);
                locationIDText.text = ReferenceLocationPoint.BaseId.ToString();
            }
        }

        // Types UNKNOWN and unmatched values leave the icon and glow with whatever tint they
        // already had.
        switch (ReferenceLocationPoint.Type)
        {
            case AbstractLocationPoint.LocationType.PORT:
                {
                    iconImage.color = portColor;
                    iconGlow.color = portGlowColor;
                    // Ports also hand their id to the tracking image.
                    portTrackingImg.PortId = ReferenceLocationPoint.BaseId;
                }
                break;
            case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
            case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
                {
                    // The as cast means an encounter-typed point that is not an
                    // EncounterLocationPoint keeps its previous tint instead of throwing.
                    EncounterLocationPoint encounterLocationPoint = ReferenceLocationPoint as EncounterLocationPoint;
                    if (encounterLocationPoint != null)
                    {
                        if (encounterLocationPoint.Hostility)
                        {
                            iconImage.color = pirateColor;
                            iconGlow.color = pirateGlowColor;
                        }
                        else
                        {
                            iconImage.color = encounterColor;
                            iconGlow.color = encounterGlowColor;
                        }
                    }
                }
                break;
            case AbstractLocationPoint.LocationType.RESOURCE:
                {
                    iconImage.color = resourceColor;
                    iconGlow.color = resourceGlowColor;
                }
                break;
            case AbstractLocationPoint.LocationType.ENVIRONMENT:
                {
                    iconImage.color = environmentColor;
                    iconGlow.color = environtmentGlowColor;
                }
                break;
            case AbstractLocationPoint.LocationType.UNKNOWN:
                break;
            default:
                break;
        }

        // Rings and arrow are rebuilt after tinting; both read ReferenceLocationPoint, so it must
        // already be set.
        SetupRangeIndicator();
        SetupDirectionArrowForEnemyAirship();

        // Passing true keeps the quest icon and visual ids from an earlier init; otherwise they
        // return to None and -1.
        if (!retainSomeValueForQuestFiltering)
        {
            currentQuestMapIconID = GuideMapIconType.None;
            currentVisualID = -1;
        }
    }

    #region Set Encounter Point Range Indicator
    /// <summary>
    /// Hides the pursue and interaction rings unless the point is a hostile or guarded encounter.
    /// For those it casts directly to EncounterLocationPoint and to RandomEncounterData or
    /// ScriptedEncounterData, so a mismatched class throws InvalidCastException.
    /// </summary>
    void SetupRangeIndicator()
    {
        isShowingRangeIndicator = false;

        if (ReferenceLocationPoint.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER ||
            ReferenceLocationPoint.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER)
        {
            BaseEncounterData data = ((EncounterLocationPoint)ReferenceLocationPoint).EncounterData;

            if (((EncounterLocationPoint)ReferenceLocationPoint).Hostility || ((EncounterLocationPoint)ReferenceLocationPoint).Guarded)
            {
                isShowingRangeIndicator = true;

                // pursue range
                cachePursueRange = ((EncounterLocationPoint)ReferenceLocationPoint).PursueRange;
                UpdatePursueRangeVisual();

                // interaction range
                cacheInteractionRange = 500f;
                // The interaction radius is fixed at 500 m, which becomes a 1 km diameter once
                // doubled and converted.
                UpdateInteractionRangeVisual();

                // pursue distance
                cachePursueDistance = ((EncounterLocationPoint)ReferenceLocationPoint).PursueDistance;

                // spawn range
                if (ReferenceLocationPoint.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
                {
                    cacheSpawnRange = ((RandomEncounterData)data).Arearange;
                }
                else if (ReferenceLocationPoint.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER)
                {
                    cacheSpawnRange = ((ScriptedEncounterData)data).Proximityrange;
                }
                // Only the spawn ring's scale is set here; its pixel size comes from
                // ScaleSizeDelta and its visibility from ActiveSpawnRangeImg.
                UpdateSpawnRangeVisual();
                // Both rings share the hostile or guard RGB, with hostile winning when both flags
                // are set, and each takes only the alpha of its serialized alpha colour.
                Color hostileOrGuardColor = ((EncounterLocationPoint)ReferenceLocationPoint).Hostility ?
                    GlobalData.hostileUiColor :
                    GlobalData.guardUiColor;
                Color interactionRangeColor = hostileOrGuardColor;
                hostileOrGuardColor.a = PursueAlpha.a;
                interactionRangeColor.a = interactionRangeAlpha.a;
                pursueRangeImg.GetComponent<UnityEngine.UI.Image>().color = hostileOrGuardColor;
                interactionRangeImg.GetComponent<UnityEngine.UI.Image>().color = interactionRangeColor;

                // A coroutine cannot start on an inactive object, so the pursue ring jumps
                // straight to full size instead; a 1500 m range, for example, gives
                // ConvertKmToPixel(3) pixels.
                if (gameObject.activeInHierarchy)
                {
                    if (scalePursueRangeCr != null)
                        StopCoroutine(scalePursueRangeCr);
                    scalePursueRangeCr = StartCoroutine(ScalePursueRangeOvertimeCoroutine());
                }
                else
                {
                    pursueRangeImg.sizeDelta = Vector2.one * module.ConvertKmToPixel(2 * cachePursueRange * 0.001f); // unit: m -> km
                }
            }
        }

        pursueRangeImg.gameObject.SetActive(isShowingRangeIndicator);
        interactionRangeImg.gameObject.SetActive(isShowingRangeIndicator);
    }

    /// <summary>
    /// Unity stops coroutines when the object is disabled, leaving the handle set, so re-enabling
    /// replays the animation from zero. A finished animation has already nulled the handle and is
    /// not replayed.
    /// </summary>
    void OnEnable()
    {
        // play scaling animation
        if (scalePursueRangeCr != null)
        {
            StopCoroutine(scalePursueRangeCr);
            scalePursueRangeCr = StartCoroutine(ScalePursueRangeOvertimeCoroutine());
        }
    }

    public void UpdatePursueRangeVisual()
    {
        // Counter-scales the ring against the icon so its on-screen size depends only on
        // sizeDelta: an icon at scale 2 gives the ring 0.5. The icon's x scale must be nonzero.
        float s = 1.0f / transform.localScale.x;
        pursueRangeImg.transform.localScale = Vector3.one * s;
    }

    public void UpdateInteractionRangeVisual()
    {
        // sizeDelta holds the diameter, hence the factor 2 on the radius.
        interactionRangeImg.sizeDelta = Vector2.one * module.ConvertKmToPixel(2 * cacheInteractionRange * 0.001f); // unit: m -> km

        float s = 1.0f / transform.localScale.x;
        interactionRangeImg.transform.localScale = Vector3.one * s;
    }

    public void UpdateSpawnRangeVisual()
    {
        float s = 1.0f / transform.localScale.x;
        spawnRangeImg.transform.localScale = Vector3.one * s;
    }

    public void ScaleSizeDelta()
    {
        // Recomputes both pixel sizes from the cached metre ranges, so the rings follow whatever
        // scale ConvertKmToPixel reports at the time of the call.
        pursueRangeImg.sizeDelta = Vector2.one * module.ConvertKmToPixel(2 * cachePursueRange * 0.001f); // unit: m -> km
        spawnRangeImg.sizeDelta = Vector2.one * module.ConvertKmToPixel(2 * cacheSpawnRange * 0.001f); // unit: m -> km
    }

    IEnumerator ScalePursueRangeOvertimeCoroutine()
    {
        // Grows the ring from zero to its target over about one second of unscaled time, so it
        // animates even while the game is paused. The ease-out curve 1-(1-t)^3 reaches 87.5% of
        // the size at t = 0.5.
        float t = 0;
        Vector2 targetSize = Vector2.one * module.ConvertKmToPixel(2 * cachePursueRange * 0.001f); // unit: m -> km
        while (t < 1f)
        {
            t += Time.unscaledDeltaTime;
            if (t > 1f) t = 1;

            pursueRangeImg.sizeDelta = Vector2.Lerp(Vector2.zero, targetSize, 1.0f - Mathf.Pow(1.0f - t, 3.0f));

            // The ring's material parameters are refreshed every frame as the size changes, so
            // this RectTransform must carry a PursueRingImage.
            pursueRangeImg.GetComponent<PursueRingImage>().UpdateMaterialParam();

            yield return null;
        }

        // Clearing the handle marks the animation as done so that OnEnable will not replay it.
        scalePursueRangeCr = null;
        yield return null;
    }
    #endregion

    #region Set Enemy Ship Directino Arrow
    /// <summary>
    /// Shows the arrow only for encounter points whose type flags include BATTLE or TRADE, and
    /// tints it only when the point is hostile or guarded. hasValidDirectionArrow is set to true on
    /// that path and is not cleared here.
    /// </summary>
    void SetupDirectionArrowForEnemyAirship()
    {
        EncounterLocationPoint encounterLocationPoint = ReferenceLocationPoint as EncounterLocationPoint;
        if (encounterLocationPoint != null)
        {
            BaseEncounterData data = ((EncounterLocationPoint)ReferenceLocationPoint).EncounterData;

            Color hostileOrGuardColor = ((EncounterLocationPoint)ReferenceLocationPoint).Hostility ?
                    GlobalData.hostileUiColor :
                    GlobalData.guardUiColor;

            if (encounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE) ||
                 encounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE))
            {
                directionArrowImg.gameObject.SetActive(true);

                if (((EncounterLocationPoint)ReferenceLocationPoint).Hostility || ((EncounterLocationPoint)ReferenceLocationPoint).Guarded)
                {
                    // if hostile or guarded, then change arrow color
                    directionArrowImg.GetComponent<UnityEngine.UI.Image>().color = hostileOrGuardColor;
                }

                hasValidDirectionArrow = true;
            }
            else
            {
                directionArrowImg.gameObject.SetActive(false);
            }
        }
        else
        {
            directionArrowImg.gameObject.SetActive(false);
        }
    }

    public void UpdateEnemyShipDirectionArrow(Vector3 currentPosition)
    {
        // The heading comes from the step since the last call, with world x and z mapped onto the
        // UI's x and y. A move from (0,0,0) to (3,0,4), for example, gives (0.6, 0.8, 0); a zero
        // step normalizes to zero.
        Vector3 dir = new Vector3(currentPosition.x - cacheLastPosition.x,
         currentPosition.z - cacheLastPosition.z, 0.0f);
        dir = Vector3.Normalize(dir);

        // While the game is paused no heading is queued or summed, so a frozen position does not
        // pull the smoothed heading toward zero.
        if (Time.timeScale != 0)
            cacheDirectionQueue.Enqueue(dir);

        // Enqueueing before dequeueing keeps at most five headings in the queue.
        if (cacheDirectionQueue.Count > 5.0f)
            cacheDirectionQueue.Dequeue();

        if (Time.timeScale != 0)
            foreach (Vector3 _dir in cacheDirectionQueue)
            {
                averageDirection += _dir;
            }

        averageDirection /= 5;
        averageDirection = Vector3.Normalize(averageDirection);

        if (Mathf.Approximately(averageDirection.magnitude, 0))
        {
            // With forward fixed to the screen normal, LookRotation turns the arrow within the UI
            // plane so its up axis points along the heading.
            directionArrowImg.localRotation = Quaternion.LookRotation(Vector3.forward, averageDirection);
        }
        else
        {
            directionArrowImg.localRotation = Quaternion.LookRotation(Vector3.forward, averageDirection);
        }

        // Stored last so the next call measures its step from this position.
        cacheLastPosition = currentPosition;
    }
    #endregion

    /// <summary>
    /// The spawn ring is only switched on here; SetupRangeIndicator never toggles it.
    /// </summary>
    public override void ActiveSpawnRangeImg()
    {
        spawnRangeImg.gameObject.SetActive(true);
    }
}
