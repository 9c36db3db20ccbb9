/*
 * Fills the world map's travel confirmation panel for a chosen location with the ETA, supply
 * details, the detail panel, and a distance with its unit. UpdateLayout places the distance, unit
 * and ETA labels left to right from their measured text widths. It also runs every frame in the
 * editor outside play mode, so the layout can be previewed.
 */
using System;
using TMPro;
using UnityEngine;

[ExecuteInEditMode]
public class WorldMapConfirmationPanel : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI distanceText;
	[SerializeField]
	private TextMeshProUGUI unitText;
	[SerializeField]
	private TextMeshProUGUI etaText;

	[SerializeField]
	private TextMeshProUGUI etaTimerText;
	[SerializeField]
	private TextMeshProUGUI supplyDetailText;

    [SerializeField] private WorldMap worldMap;
    [SerializeField] private LocationDetailPanel locationDetailPanel;
    [SerializeField] private Animator startVoyageLightStreakAnim;
    [SerializeField] private GameObject startVoyageButton;

	[Header("Config")]
	[SerializeField]
	private float distanceEtaStartPos;
	[SerializeField]
	private float distanceEtaSpacing;
	[SerializeField]
	private float distanceEtaLargeGap;
    
	private int resetTriggerHash;
    private static string FLOAT_FORMAT_STRING = "f1";
    private float lastPlayerDistance;
    
    private void Update()
    {
		if (Application.isEditor && !Application.isPlaying)
		{
			UpdateLayout();
		}
	}
    
    private void UpdateLayout()
    {
        // Each label sits at the start position plus the widths and spacing before it, with an
        // extra gap before the ETA label. For example, with start 0, spacing 5 and gap 30, a
        // distance 40 wide and a unit 20 wide place the unit at 45 and the ETA at 100.
        float xBasePos = distanceEtaStartPos;
        float newXPos = 0;
        RectTransform rt = distanceText.rectTransform;
        rt.anchoredPosition = new Vector2(xBasePos + newXPos, rt.anchoredPosition.y);
        newXPos += distanceText.GetPreferredValues(distanceText.text).x + distanceEtaSpacing;

        rt = unitText.rectTransform;
        rt.anchoredPosition = new Vector2(xBasePos + newXPos, rt.anchoredPosition.y);
        newXPos += unitText.GetPreferredValues(unitText.text).x + distanceEtaSpacing;

        newXPos += distanceEtaLargeGap;

        rt = etaText.rectTransform;
        rt.anchoredPosition = new Vector2(xBasePos + newXPos, rt.anchoredPosition.y);
        newXPos += etaText.GetPreferredValues(etaText.text).x + distanceEtaSpacing;

        rt = etaTimerText.rectTransform;
        rt.anchoredPosition = new Vector2(xBasePos + newXPos, rt.anchoredPosition.y);
    }

    void Start()
    {
        // Hash of the animator's Reset trigger, used by both setup methods to restart the light
        // streak.
        resetTriggerHash = Animator.StringToHash("Reset");
    }

    public void SetupPanel(BaseMap.MapLocationData data)
    {
        etaTimerText.SetText(WorldMap.GetEtaText(data));
        supplyDetailText.SetText(WorldMap.GetSupplyDetailText());
        locationDetailPanel.SetupPanel(data);
        startVoyageLightStreakAnim.SetTrigger(resetTriggerHash);

        float distance = WorldMap.GetDistance(data);
        float finalDistance = distance;
        // Distances over 1000 are divided by 1000 and rounded to two places, then shown with one
        // decimal: 1234 becomes 1.23 and is shown as "1.2".
        if (distance > 1000)
        {
            finalDistance = (float)Math.Round(distance / 1000, 2);
        }

        // Text is rewritten only when the shown value changes; the cache starts at 0, so a first
        // distance of 0 keeps the existing text.
        if (lastPlayerDistance != finalDistance)
        {
            lastPlayerDistance = finalDistance;
            string textStr = finalDistance.ToString(FLOAT_FORMAT_STRING);
            Vector2 sizeDelta = unitText.GetPreferredValues(textStr);
            distanceText.text = textStr;
            distanceText.rectTransform.sizeDelta = sizeDelta;
            // The unit is chosen from the raw distance, not the scaled value.
            string newUnitText = WorldMap.GetUnitText(distance);

            if (unitText.text != newUnitText)
            {
                unitText.text = newUnitText;
            }
        }
        // Layout runs after the texts change so the positions follow the new widths.
        UpdateLayout();
    }

    public void SetupPanelInEditor(BaseMap.MapLocationData data)
    {
        locationDetailPanel.SetupPanel(data);
        startVoyageLightStreakAnim.SetTrigger(resetTriggerHash);
    }
    
    public void PlayTransitionIn()
    {
        locationDetailPanel.PlayTransitionIn();
        UpdatePanelPosition();
    }

    public void PlayTransitionOut()
    {
        locationDetailPanel.PlayTransitionOut();
    }

    public void UpdatePanelPosition()
    {
        locationDetailPanel.SetPanelPosition(worldMap.previewPinMarker.refObject.position);
    }

    public void ShowButton(bool toShow)
    {
        startVoyageButton.SetActive(toShow);
    }
}
