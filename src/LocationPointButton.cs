/*
 * Drives one clickable map icon for a location point, as a Unity UI component that needs a Button
 * on the same object. The icon starts as the location's regular sprite from InitIcon, with a
 * type-based tint. ChangeToQuestIcon can then swap it for a quest guide or officer sprite, and a
 * priority table decides which quest icon type wins. isUsingQuestSprite, currentQuestMapIconID and
 * currentVisualID carry that quest state between InitIcon, ChangeToQuestIcon and SetButtonDimmed.
 * ReferenceLocationPoint must be assigned before InitIcon, UpdatePosition or a hover, because each
 * of them dereferences it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public partial class LocationPointButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Cached map-plane offset of the location from currentCenter; Vector3.zero counts as not yet
    /// computed, so UpdatePosition recomputes it on each call while it is zero.
    /// </summary>
    private Vector3 refPos;
    private Vector3 currentCenter;
    [SerializeField] protected Image locationIcon = null;

    private AbstractLocationPoint referenceLocationPoint = null;

    private Button button = null;

    private bool isQuestMarker = false;

    /// <summary>
    /// True while a quest or officer sprite is shown; it keeps SetButtonDimmed from greying that
    /// sprite and lets InitIcon restore the regular icon of a quest marker.
    /// </summary>
    private bool isUsingQuestSprite = false;

    private string cacheName = "";

    private readonly Color dimmedColor = new Color(.5f, .5f, .5f, 1);

    public AbstractLocationPoint ReferenceLocationPoint { get => referenceLocationPoint; set => referenceLocationPoint = value; }
    public bool IsQuestMarker { get => isQuestMarker; set => isQuestMarker = value; }
    public string CacheName => cacheName;

    [HideInInspector]
    public WorldMap worldMap;
    [HideInInspector]
    public WorldMapModule module;

    /// <summary>
    /// Remembered quest icon type and officer visual ID, so the parameterless ChangeToQuestIcon can
    /// reapply them; -1 means no officer visual.
    /// </summary>
    protected GuideMapIconType currentQuestMapIconID = GuideMapIconType.None;
    protected int currentVisualID = -1;

    [SerializeField]
    protected Image vfxMapIcon;

    private void Awake()
    {
        isQuestMarker = false;
        EnableVFXImage(false);
    }
    /// <summary>
    /// The Button is looked up on first use and cached, here and in the other methods, so none of
    /// them depends on another having run first.
    /// </summary>
    public void SetButtonUnInteractable()
    {
        if (button == null)
        {
            button = GetComponent<Button>();
        }

        button.interactable = false;
    }

    public void SetButtonDimmed(bool toDim)
    {
        if (button == null)
        {
            button = GetComponent<Button>();
        }

        // A quest sprite is never dimmed: toDim true with isUsingQuestSprite true still gives
        // white.
        button.image.color = (toDim && !isUsingQuestSprite) ? dimmedColor : Color.white;
    }

    public void SetName(string name)
    {
        cacheName = name;
    }

    public void AddListener(UnityEngine.Events.UnityAction callback)
    {
        if (button == null)
        {
            button = GetComponent<Button>();
        }
        button.onClick.AddListener(callback);
    }

    /// <summary>
    /// Tooltips only appear once worldMap is assigned; the text is the localized value keyed by the
    /// referenced point's name.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if(worldMap != null)
        {
            GlobalTooltipPanel.inst.HideTooltip();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (worldMap != null)
        {
            GlobalTooltipPanel.inst.ShowToolTip(LocalizationManager.Inst.GetLocalizedValue(referenceLocationPoint.name));
        }
    }

    /// <summary>
    /// Refuses, with an error log and no other change, when an icon is already set on a quest
    /// marker that is not showing a quest sprite. Otherwise it restores the regular sprite and
    /// tint. When retainSomeDataToRevertBackToQuestIcon is true, the quest state is kept so
    /// ChangeToQuestIcon() can bring the quest icon back.
    /// </summary>
    public virtual void InitIcon(bool retainSomeDataToRevertBackToQuestIcon = false)
    {
        if(locationIcon.sprite != null && isQuestMarker && !isUsingQuestSprite)
        {
            Debug.LogError("Rejected".InColor(Color.red));
            return;
        }

        EnableVFXImage(false);

        locationIcon.sprite = IconSpriteManager.Inst.GetMapIcon(referenceLocationPoint);
        locationIcon.SetNativeSize();

        if (button == null)
        {
            button = GetComponent<Button>();
        }

        // ColorBlock is a struct, so the copy is edited and then assigned back to the button.
        ColorBlock cb = button.colors;
        Color tempColor = new Color(1f, 1f, 1f);

        // Only a scripted encounter whose marker icon is "pir" gets a red tint; every other type
        // keeps white. The cast assumes scripted encounters are EncounterLocationPoint instances.
        switch (referenceLocationPoint.Type)
        {
            case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
                if (((EncounterLocationPoint)referenceLocationPoint).EncounterData.Markericon == "pir")
                {
                    tempColor = new Color(.96f, .22f, .14f);
                }
                break;
            case AbstractLocationPoint.LocationType.UNKNOWN:
                break;
            case AbstractLocationPoint.LocationType.PORT:
                break;
            case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
                break;
            case AbstractLocationPoint.LocationType.RESOURCE:
                break;
            case AbstractLocationPoint.LocationType.ENVIRONMENT:
                break;
        }

        // Normal and disabled colours match, so a button made uninteractable keeps the same tint.
        cb.normalColor = tempColor;
        cb.disabledColor = tempColor;
        button.colors = cb;

        if (!retainSomeDataToRevertBackToQuestIcon)
        {
            isUsingQuestSprite = false;
            currentQuestMapIconID = GuideMapIconType.None;
            currentVisualID = -1;
        }
    }

    public void ForceSetIsQuestSprite(bool enable)
    {
        isUsingQuestSprite = enable;
    }
    
    /// <summary>
    /// Reapplies the stored quest icon and visual ID. It returns early while a quest sprite whose
    /// name contains "MSQ" is shown.
    /// </summary>
    public void ChangeToQuestIcon()
    {
        if(isUsingQuestSprite && locationIcon.sprite.name.Contains("MSQ"))
        {
            // just to sure that this location if use MSQ icon will show smaller icon
            return;
        }

        if (locationIcon.sprite == null)
            InitIcon();

        ChangeToQuestIcon(currentQuestMapIconID, currentVisualID);
    }

    public void ChangeToQuestIcon(GuideMapIconType mapIconID, int visualID)
    {
        if (isUsingQuestSprite && locationIcon.sprite.name.Contains("MSQ"))
        {
            // just to sure that this location if use MSQ icon will show smaller icon
            return;
        }

        if (locationIcon.sprite == null)
            InitIcon();

        // Skips redundant work when the type, the sprite name and the visual ID all already match.
        if(mapIconID == currentQuestMapIconID && locationIcon.sprite.name.Contains(mapIconID.ToString()) && visualID == currentVisualID)
        {
            return;
        }

        // The visual ID is stored before the priority check. The sprite key is the winning type,
        // which can be an older one: with OQ current, a new SQ returns OQ, so the key is "OQ".
        currentVisualID = visualID;
        string spriteKey = PrioritiseQuestIconImportance(mapIconID).ToString();
        Sprite questIcon = IconSpriteManager.Inst.GetQuestGuideIcon(spriteKey);

        // A visual ID other than -1 replaces the guide icon with the officer's quest icon.
        if (visualID != -1)
            questIcon = OfficersManager.LoadOfficerQuestIcon(visualID);

        // When no sprite is found, the shown sprite and isUsingQuestSprite stay as they were.
        if (questIcon != null)
        {
            locationIcon.sprite = questIcon;
            locationIcon.SetNativeSize();
            isUsingQuestSprite = true;

            SetButtonDimmed(false);
        }
    }

    /// <summary>
    /// MSQ, AQ, SAQ, HTQ and GAQ always take over. OQ yields to MSQ; SQ yields to MSQ and OQ; HTQP
    /// yields to MSQ, OQ and SQ; LOQ yields to those and HTQP; GQ yields to MSQ, HTQ, AQ and OQ.
    /// The VFX overlay turns on only for MSQ, AQ and SQ. Example: MSQ current, HTQP new, so MSQ is
    /// returned. Unlisted types leave the state unchanged.
    /// </summary>
    private GuideMapIconType PrioritiseQuestIconImportance(GuideMapIconType newIconType)
    {
        switch (newIconType)
        {
            case GuideMapIconType.MSQ:
                currentQuestMapIconID = newIconType;
                EnableVFXImage(true);
                break;
            case GuideMapIconType.AQ:
                currentQuestMapIconID = newIconType;
                EnableVFXImage(true);
                break;
            case GuideMapIconType.OQ:
                if (currentQuestMapIconID != GuideMapIconType.MSQ)
                {
                    currentQuestMapIconID = newIconType;
                    EnableVFXImage(false);
                }
                break;
            case GuideMapIconType.SQ:
                if (currentQuestMapIconID != GuideMapIconType.MSQ && currentQuestMapIconID != GuideMapIconType.OQ)
                {
                    currentQuestMapIconID = newIconType;
                    EnableVFXImage(true);
                }
                break;
            case GuideMapIconType.SAQ:
                currentQuestMapIconID = newIconType;
                EnableVFXImage(false);
                break;
            case GuideMapIconType.HTQ:
                currentQuestMapIconID = newIconType;
                EnableVFXImage(false);
                break;
            case GuideMapIconType.HTQP:
                if (currentQuestMapIconID != GuideMapIconType.MSQ && currentQuestMapIconID != GuideMapIconType.OQ && currentQuestMapIconID != GuideMapIconType.SQ)
                {
                    currentQuestMapIconID = newIconType;
                    EnableVFXImage(false);
                }
                break;
            case GuideMapIconType.LOQ:
                if (currentQuestMapIconID != GuideMapIconType.MSQ && currentQuestMapIconID != GuideMapIconType.OQ && currentQuestMapIconID != GuideMapIconType.SQ && currentQuestMapIconID != GuideMapIconType.HTQP)
                {
                    currentQuestMapIconID = newIconType;
                    EnableVFXImage(false);
                }
                break;
            case GuideMapIconType.GQ:
                if (currentQuestMapIconID != GuideMapIconType.MSQ && currentQuestMapIconID != GuideMapIconType.HTQ && currentQuestMapIconID != GuideMapIconType.AQ && currentQuestMapIconID != GuideMapIconType.OQ)
                {
                    currentQuestMapIconID = newIconType;
                    EnableVFXImage(false);
                }
                break;
            case GuideMapIconType.GAQ:
                currentQuestMapIconID = newIconType;
                EnableVFXImage(false);
                break;
        }

        return currentQuestMapIconID;
    }

    /// <summary>
    /// World x and z become map x and y relative to center. Example: a point at (1000, 0, -500)
    /// with a zero center, mapScale 0.1 and compensateScale 2 gives a local position of (200, -100,
    /// 0) and a scale of 2.
    /// </summary>
    internal void UpdatePosition(float mapScale, Vector3 center = new Vector3(), float compensateScale = 1f)
    {
        if (refPos == Vector3.zero || currentCenter != center)
        {
            Vector3 temp = referenceLocationPoint.WorldCoords.ToWorldPos();
            temp -= center;

            refPos = new Vector3(temp.x, temp.z);
            currentCenter = center;
        }

        transform.localPosition = refPos * mapScale * compensateScale;
        transform.localScale = Vector3.one * compensateScale;

        // Encounter icons follow the point's availability; all other types follow whether the
        // point's component is active and enabled.
        if(ReferenceLocationPoint.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER || ReferenceLocationPoint.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
            gameObject.SetActive(referenceLocationPoint.IsLocationAvailable);
        else
            gameObject.SetActive(referenceLocationPoint.isActiveAndEnabled);
    }

    // Only map icons of encounters carry a spawn range image.
    public virtual void ActiveSpawnRangeImg()
    {
    }

    /// <summary>
    /// The VFX image is optional; without it this does nothing.
    /// </summary>
    public void EnableVFXImage(bool enable)
    {
        if(vfxMapIcon)
        {
            vfxMapIcon.gameObject.SetActive(enable);
        }
    }
}
