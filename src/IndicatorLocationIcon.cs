/*
 * Draws one map indicator for a location point: an icon, a direction arrow, a distance or
 * interaction label, and the location's name. ReferenceLocationPoint must be set before SetText or
 * UpdateLocationText, since both read it. After that, a caller drives the indicator through
 * SetText, SetArrowPointingDirection, SetIconStateAndVisual and the position setter. SetText
 * rewrites the label only when its value changes, then calls AdjustLayout. AdjustLayout
 * re-measures both texts and, when switching between the with-name and without-name layouts,
 * slides the icon and name into place or snaps them there if the object is inactive.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class IndicatorLocationIcon : MonoBehaviour
{
    public enum EState
    {
        None,
        Normal,
        Inverted
    }
    public enum ELayoutState
    {
        None,
        HasLocationText,
        NoLocationText
    }

    /// <summary>
    /// f1 gives one decimal for values already divided by 1000; N0 gives a whole number with the
    /// culture's group separators.
    /// </summary>
    private static string DECIMAL_FORMAT_STRING = "f1";
    private static string NODECIMAL_FORMAT_STRING = "N0";

    [Header("Location Icon")]
    [SerializeField] private TextMeshProUGUI locationText;
    [SerializeField] private TextMeshProUGUI distanceText;
    [SerializeField] private Image iconImg;
    [SerializeField] private RectTransform arrowRotationPivot;
    [SerializeField] private Image currentDestinationMarkerImg;
    [SerializeField] private GameObject currentDestinationMarker;
    [SerializeField] private RectTransform rect;
    [SerializeField] private PortTrackingImage portTrackingImg;

    [Header("Input")]
    [SerializeField] private InputActionReference quickInteractionAction;

    private EState iconState = EState.None;
    private AbstractLocationPoint referenceLocationPoint;

    private Image cacheArrowImageComponent;

    /// <summary>
    /// Last value written to the distance label, used to skip redundant text and layout work. -1
    /// marks the key prompt and -2 the blocked message, so switching between them and a distance
    /// still counts as a change.
    /// </summary>
    private float lastDistance = 0;

    [HideInInspector] public int sortingOrder;

    private Color whiteColor = Color.white;
    /// <summary>
    /// Alpha 0, so the Inverted state makes every recoloured element fully transparent rather than
    /// tinted.
    /// </summary>
    private Color dimColor = new Color(1, 1, 1, 0);
    private string cacheBlockedStr = "";

    private bool isInit = false;

    /// <summary>
    /// Setting the point also updates portTrackingImg: a port passes its BaseId, and any other
    /// point type turns port tracking off.
    /// </summary>
    public AbstractLocationPoint ReferenceLocationPoint
    {
        get => referenceLocationPoint;
        set
        {
            referenceLocationPoint = value;
            if (referenceLocationPoint is PortLocationPoint)
            {
                portTrackingImg.PortId = referenceLocationPoint.BaseId;
            }
            else
            {
                portTrackingImg.SetPortIsTracking(false);
            }
        }
    }

    private void Start()
    {
        if (!isInit)
        {
            Init();
        }
    }

    private void OnEnable()
    {
        // A slide cut short by deactivation resumes from where it stopped.
        if (adjustLayoutCr != null)
        {
            adjustLayoutCr = StartCoroutine(AdjustLayoutCoroutine(layoutState));
        }
    }

    /// <summary>
    /// Builds the cached grey blocked-state label from localized text. SetText calls this too, so
    /// the label exists even if SetText runs before Start.
    /// </summary>
    private void Init()
    {
        cacheBlockedStr = "<color=#aaaaaa><sprite name=\"Blocked\" color=#aaaaaa> " + LocalizationManager.Inst.GetLocalizedValue("travel_activity_blocked") + "</color>";
    }

    public void SetText(float distanceM, bool isQuickInteraction ) 
    {
        if (!isInit)
        {
            Init();
        }

        // In the INTERACT state, the label shows a key prompt, the blocked message or the
        // distance, and the layout includes the location name. In any other state, only the
        // distance shows, without the name.
        if (referenceLocationPoint.CurrentState == AbstractLocationPoint.LocationStates.INTERACT)
        {
            if (isQuickInteraction)
            {
                if (referenceLocationPoint.IsLocationAvailable)
                {
                    if (lastDistance != -1)
                    {
                        lastDistance = -1;
                        // Reads the first binding of the quick interaction action as readable
                        // text, drops anything from " [" onward, and wraps the rest in brackets.
                        string bindButton = InputControlPath.ToHumanReadableString(quickInteractionAction.action.bindings[0].effectivePath);
                        bindButton = bindButton.Split(" [")[0];
                        distanceText.text = string.Format("[{0}]", bindButton);
                        AdjustLayout(true);
                    }
                }
                else
                {
                    if (lastDistance != -2)
                    {
                        lastDistance = -2;
                        distanceText.text = cacheBlockedStr;
                        AdjustLayout(true);
                    }
                }
            }
            else
            {
                // Rounds to whole units. A result above 1000 switches to the value divided by
                // 1000, rounded to two places and shown with one decimal. For example, 1534.7
                // rounds to 1535, becomes 1.53 and shows as 1.5. By contrast, 999.6 rounds to
                // 1000, which is not above 1000, so it shows as 1,000.
                float distanceRounded = (float)Math.Round(distanceM);
                bool useDecimal = false;
                if (distanceRounded > 1000)
                {
                    useDecimal = true;
                    distanceRounded = (float)Math.Round(distanceM / 1000, 2);
                }
                if (lastDistance != distanceRounded)
                {
                    lastDistance = distanceRounded;
                    string unitText = WorldMap.GetUnitText(distanceM);
                    distanceText.text = distanceRounded.ToString(useDecimal ? DECIMAL_FORMAT_STRING : NODECIMAL_FORMAT_STRING) + unitText;
                    AdjustLayout(true);
                }
            }
        }
        else
        {
            // Same rounding and formatting as the distance case above, but the layout leaves out
            // the location name.
            float distanceRounded = (float)Math.Round(distanceM);
            bool useDecimal = false;
            if (distanceRounded > 1000)
            {
                useDecimal = true;
                distanceRounded = (float)Math.Round(distanceM / 1000, 2);
            }
            if (lastDistance != distanceRounded)
            {
                lastDistance = distanceRounded;
                string unitText = WorldMap.GetUnitText(distanceM);
                distanceText.text = distanceRounded.ToString(useDecimal ? DECIMAL_FORMAT_STRING : NODECIMAL_FORMAT_STRING) + unitText;
                AdjustLayout(false);
            }
        }
    }

    public void SetLocationIcon(Sprite spr)
    {
        iconImg.sprite = spr;
    }

    /// <summary>
    /// Sizes the name's rect to its preferred size. AdjustLayout calls this first, so the slide
    /// reads the current name width.
    /// </summary>
    public void UpdateLocationText()
    {
        locationText.text = LocalizationManager.Inst.GetLocalizedValue(referenceLocationPoint.LocationName).ToUpper();

        Vector2 locationTextPreferredSize = locationText.GetPreferredValues(locationText.text);
        locationText.rectTransform.sizeDelta = locationTextPreferredSize;
    }

    /// <summary>
    /// The length of dir picks the mode. At or below minDistanceToShowArrow, the pivot gets a fixed
    /// local rotation. Beyond it, the pivot's world rotation turns its up axis along dir in the
    /// screen plane.
    /// </summary>
    public void SetArrowPointingDirection(Vector2 dir, float minDistanceToShowArrow)
    {
        Vector3 pointingDirection = new Vector3(dir.x, dir.y, 0);
        float distance = dir.magnitude;
        pointingDirection = Vector3.Normalize(pointingDirection);

        if (distance <= minDistanceToShowArrow)
        {
            arrowRotationPivot.localRotation = Quaternion.LookRotation(Vector3.right, Vector3.up);
        }
        else
        {
            arrowRotationPivot.rotation = Quaternion.LookRotation(Vector3.forward, pointingDirection);
        }
    }

    public void SetIconStateAndVisual(bool isInverted)
    {
        EState targetState = EState.None;

        if (isInverted)
        {
            targetState = EState.Inverted;
        }
        else
        {
            targetState = EState.Normal;
        }

        // Returns when the state is unchanged, so per-frame calls rewrite the colours only on a
        // switch.
        if (iconState == targetState)
            return;

        iconState = targetState;

        if (!cacheArrowImageComponent)
        {
            cacheArrowImageComponent = arrowRotationPivot.GetComponent<Image>();
        }

        switch (iconState)
        {
            case EState.Normal:
                iconImg.color = whiteColor;
                distanceText.color = whiteColor;
                locationText.color = whiteColor;
                cacheArrowImageComponent.color = whiteColor;
                currentDestinationMarkerImg.color = whiteColor;
                portTrackingImg.Image().color = whiteColor;
                break;
            case EState.Inverted:
                iconImg.color = dimColor;
                distanceText.color = dimColor;
                locationText.color = dimColor;
                cacheArrowImageComponent.color = dimColor;
                currentDestinationMarkerImg.color = dimColor;
                portTrackingImg.Image().color = dimColor;
                break;
        }
    }

    public void ShowCurrentDestinationMarker(bool toShow)
    {
        if (currentDestinationMarker.activeSelf == toShow)
            return;

        currentDestinationMarker.SetActive(toShow);
    }

    public void SetRectAnchoredPosition(Vector2 anchoredPos)
    {
        rect.anchoredPosition = anchoredPos;
    }

    /// <summary>
    /// Both texts are re-measured on every call, but a slide starts only when the layout state
    /// changes. A new slide stops any running one. An inactive object can't start a coroutine, so
    /// it jumps straight to the end layout.
    /// </summary>
    private void AdjustLayout(bool hasLocationText)
    {
        UpdateLocationText();

        Vector2 distanceTextPreferredSize = distanceText.GetPreferredValues(distanceText.text);
        distanceText.rectTransform.sizeDelta = distanceTextPreferredSize;

        ELayoutState targetState = hasLocationText ? ELayoutState.HasLocationText : ELayoutState.NoLocationText;

        if (layoutState == targetState)
            return;

        if (adjustLayoutCr != null)
        {
            StopCoroutine(adjustLayoutCr);
        }

        if (gameObject.activeInHierarchy)
        {
            adjustLayoutCr = StartCoroutine(AdjustLayoutCoroutine(targetState));
        }
        else
        {
            ForceFinishAdjustLayout(targetState);
        }
    }

    /// <summary>
    /// Layout applied or being animated toward. It stays None until the first AdjustLayout, so the
    /// first call always lays out.
    /// </summary>
    private ELayoutState layoutState = ELayoutState.None;
    /// <summary>
    /// Running slide, or null once it ends or is force-finished; OnEnable restarts the slide while
    /// this is non-null.
    /// </summary>
    private Coroutine adjustLayoutCr;

    /// <summary>
    /// Sets layoutState at once, so repeated AdjustLayout calls with the same target don't restart
    /// the slide. The icon and name are centred as a group. With a 120-wide name, the width is 120
    /// + 80 + 20 = 220, the icon goes to -110 + 40 = -70, and the name goes to -110 + 60 + 80 + 20
    /// = 50. Without the name, the width is 80, the icon goes to 0, and the name collapses to x 0
    /// at scale 0.001.
    /// </summary>
    private IEnumerator AdjustLayoutCoroutine(ELayoutState targetLayoutState)
    {
        layoutState = targetLayoutState;

        float sizeAdjust = targetLayoutState == ELayoutState.HasLocationText ? locationText.rectTransform.sizeDelta.x : 0;

        // Locationicon x size
        float diameterSize = 80;

        // Padding in between Icon,Text
        float padding = targetLayoutState == ELayoutState.HasLocationText ? 20 : 0;

        float currentWidth = sizeAdjust + diameterSize + padding;


        // Get positions and scale
        Vector2 iconImgRectAnchor = iconImg.rectTransform.anchoredPosition;
        Vector2 locationTextRectAnchor = locationText.rectTransform.anchoredPosition;
        Vector3 locationTextTransformScale = locationText.transform.localScale;

        // Amount they will change
        float iconTargetX = -currentWidth * 0.5f + diameterSize * 0.5f;
        float textTargetX = targetLayoutState == ELayoutState.HasLocationText ? -currentWidth * 0.5f + sizeAdjust * 0.5f + diameterSize + padding : 0;
        float textScaleTargetX = targetLayoutState == ELayoutState.HasLocationText ? 1 : 0.001f;

        float startIconTargetX = iconImgRectAnchor.x;
        float startTextTargetX = locationTextRectAnchor.x;
        float startTextScaleTargetX = locationTextTransformScale.x;

        // The slide lasts 0.25 s of unscaled time and uses a cubic ease-out: at timer 0.5, t is 1
        // - 0.125 = 0.875.
        float timer = 0;
        float maxTimer = 0.25f;
        while (timer < 1)
        {
            if (!gameObject.activeInHierarchy)
            {
                ForceFinishAdjustLayout(targetLayoutState);
            }

            timer += Time.unscaledDeltaTime / maxTimer;
            timer = Mathf.Min(1, timer);

            float t = 1 - Mathf.Pow(1 - timer, 3);

            iconImgRectAnchor.x = Mathf.Lerp(startIconTargetX, iconTargetX, t);
            locationTextRectAnchor.x = Mathf.Lerp(startTextTargetX, textTargetX, t);
            locationTextTransformScale.x = Mathf.Lerp(startTextScaleTargetX, textScaleTargetX, t);

            iconImg.rectTransform.anchoredPosition = iconImgRectAnchor;
            locationText.rectTransform.anchoredPosition = locationTextRectAnchor;
            locationText.transform.localScale = locationTextTransformScale;

            yield return new WaitForEndOfFrame();
        }

        // The name's object is toggled only after the slide ends, to match the final layout.
        locationText.gameObject.SetActive(targetLayoutState == ELayoutState.HasLocationText);
        adjustLayoutCr = null;
        yield break;
    }

    /// <summary>
    /// Applies the same end positions and scale as the slide at once, stopping any running slide
    /// first.
    /// </summary>
    private void ForceFinishAdjustLayout(ELayoutState targetLayoutState)
    {
        if (adjustLayoutCr != null)
        {
            StopCoroutine(adjustLayoutCr);
        }

        adjustLayoutCr = null;
        layoutState = targetLayoutState;

        float sizeAdjust = targetLayoutState == ELayoutState.HasLocationText ? locationText.rectTransform.sizeDelta.x : 0;

        // Locationicon x size
        float diameterSize = 80;

        // Padding in between Icon,Text
        float padding = targetLayoutState == ELayoutState.HasLocationText ? 20 : 0;

        float currentWidth = sizeAdjust + diameterSize + padding;


        // Get positions and scale
        Vector2 iconImgRectAnchor = iconImg.rectTransform.anchoredPosition;
        Vector2 locationTextRectAnchor = locationText.rectTransform.anchoredPosition;
        Vector3 locationTextTransformScale = locationText.transform.localScale;

        // Amount they will change
        float iconTargetX = -currentWidth * 0.5f + diameterSize * 0.5f;
        float textTargetX = targetLayoutState == ELayoutState.HasLocationText ? -currentWidth * 0.5f + sizeAdjust * 0.5f + diameterSize + padding : 0;
        float textScaleTargetX = targetLayoutState == ELayoutState.HasLocationText ? 1 : 0.001f;

        iconImgRectAnchor.x = iconTargetX;
        locationTextRectAnchor.x = textTargetX;
        locationTextTransformScale.x = textScaleTargetX;

        iconImg.rectTransform.anchoredPosition = iconImgRectAnchor;
        locationText.rectTransform.anchoredPosition = locationTextRectAnchor;
        locationText.transform.localScale = locationTextTransformScale;

        locationText.gameObject.SetActive(targetLayoutState == ELayoutState.HasLocationText);
    }
}
