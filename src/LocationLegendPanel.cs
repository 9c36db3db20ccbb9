/*
 * Links legend toggles to map marker filters: each toggle change calls
 * WorldMapModule.ToggleLegendType with that toggle's marker type, InitLegendMarker syncs the
 * toggle states from a flag set, and ToggleDropDown plays the dropdown transition in or out.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocationLegendPanel : MonoBehaviour
{
    [SerializeField] private UiTransitionComponent dropDownUiTransition;
    [SerializeField] private WorldMapModule worldMapModule;
    [SerializeField,Header("Setup Toggles")] private List<LocationLegendToggle> locationLegendToggleList;
    
    
    public void Start()
    {
        foreach (LocationLegendToggle locationLegendToggle in locationLegendToggleList)
        {
            locationLegendToggle.GetToggle().onValueChanged.AddListener(isOn =>
            {
                // The foreach variable is a fresh one per iteration, so each listener uses its own
                // toggle's type.
                worldMapModule.ToggleLegendType(locationLegendToggle.LegendMarkerType, isOn);

            });
        }
    }
    

    public void InitLegendMarker(WorldMapModule.LegendMarkerTypes legendMarker)
    {
        foreach (var locationLegendToggle in locationLegendToggleList)
        {
            var legendMarkerType = locationLegendToggle.LegendMarkerType;
            // SetIsOnWithoutNotify keeps this sync from firing the listeners, so the map is not
            // told to toggle anything.
            locationLegendToggle.GetToggle().SetIsOnWithoutNotify(legendMarker.HasFlag(legendMarkerType));
        }
    }

    public void ToggleDropDown(bool isOn)
    {
        if (isOn)
        {
            dropDownUiTransition.PlayTransitionIn();
        }
        else
        {
            dropDownUiTransition.PlayTransitionOut();
        }
    }
}
