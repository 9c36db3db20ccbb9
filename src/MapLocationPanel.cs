/*
 * Keeps a paged, searchable list of map location entries, each cloned from a hidden template under
 * one parent. AddLocation registers an entry both by location id and by a search key made of the
 * id and the localized name. Adding and removing keep the total and port counters that
 * UpdateMaxPage turns into a page count, and DeInit removes everything. The display mode decides
 * through GetShowOrHideThisButton which entries are active, and the search handler narrows them
 * further by key. Update only counts down a timer after Init; UpdateSideButtonsDistanceAndOrder
 * uses that timer to re-sort entries by tracking and distance at most once per interval unless
 * forced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class MapLocationPanel : MonoBehaviour
{
    [Header("Location Group")]
    [SerializeField]
    private LocationInformation locationTemplate;
    [SerializeField]
    private RectTransform locationParent;
    [SerializeField]
    private WorldMap worldMap;
    [SerializeField]
    private PagingRow pagingRow;
    [SerializeField]
    private SearchInput searchInput;

    /// <summary>
    /// Countdown in seconds. Update lowers it once Init has run, a reorder resets it to
    /// UpdateIntervalTime, and a value at or below zero allows the next reorder.
    /// </summary>
    private float updateDeltaTime;
    private const float UpdateIntervalTime = 5.0f;
    private int maxPage;

    /// <summary>
    /// Entries per page. The last page index is (count − 1) / 10, so 25 entries give 24 / 10 = 2
    /// (pages 0 to 2), and 0 entries give page 0.
    /// </summary>
    private const int MAX_PAGE_LOCATION = 10;

    private bool isInit = false;

    /// <summary>
    /// The key is the id followed by the localized name; the search lowercases both sides, so a
    /// query of digits can match the id part.
    /// </summary>
    private Dictionary<string, LocationInformation> locationNameDict = new Dictionary<string, LocationInformation>();
    /// <summary>
    /// Dictionary.Add throws on a repeated LocationId, so each location can be added once until it
    /// is removed.
    /// </summary>
    private Dictionary<int, LocationInformation> locationInformations = new Dictionary<int, LocationInformation>();
    /// <summary>
    /// Editor-only spectacle entries; they are not in the name dictionary, so search never reaches
    /// them.
    /// </summary>
    private Dictionary<int, LocationInformation> spectacleInformations = new Dictionary<int, LocationInformation>();
    /// <summary>
    /// Entries that matched the last query; while it is non-empty, clearing the query triggers the
    /// search reset.
    /// </summary>
    private List<LocationInformation> filterList = new List<LocationInformation>();
    public SearchInput Search { get { return searchInput; } }

    public Dictionary<int, LocationInformation> LocationInformations { get { return locationInformations; } }

    public Dictionary<int, LocationInformation> SpectacleInformations { get { return spectacleInformations; } }

    /// <summary>
    /// In Port mode only port entries are shown; UpdateMaxPage counts all entries only in Travel
    /// mode.
    /// </summary>
    private BaseMap.EMode currentMode;
    /// <summary>
    /// Counts entries whose point type is PORT, giving page numbers for modes other than Travel.
    /// </summary>
    private int portButtonCount;
    private int totalButtonCount;

    /// <summary>
    /// Hides the template so only clones show. The reset handler reactivates every named entry
    /// that the current mode shows, and then recounts pages by mode.
    /// </summary>
    public void Init()
    {
        this.locationTemplate.gameObject.SetActive(false);
        this.pagingRow.SetupOnUpdatePage(UpdateLocationPageDisplay);
        this.pagingRow.ResetCurrentPage();

        this.isInit = true;
        searchInput.SubToOnReset(() =>
        {
            foreach (var pair in this.locationNameDict)
            {
                if (pair.Value.gameObject != null && !pair.Value.gameObject.activeInHierarchy)
                {
                    pair.Value.gameObject.SetActive(GetShowOrHideThisButton(pair.Value));
                }
            }
            this.pagingRow.ResetCurrentPage();
            this.UpdateMaxPage();
        });
        searchInput.SubToOnValueChanged(OnSearchbarValueChanged);
    }

    /// <summary>
    /// Walks from the last index with a fresh ElementAt each time, because each Remove call shrinks
    /// the dictionary it is iterating.
    /// </summary>
    public void DeInit()
    {
        for (int i = locationInformations.Count - 1; i >= 0; i--)
        {
            RemoveLocation(locationInformations.ElementAt(i).Key);
        }

        for (int i = spectacleInformations.Count - 1; i >= 0; i--)
        {
            RemoveSpectacle(spectacleInformations.ElementAt(i).Key);
        }

        this.isInit = false;
    }

    private void Update()
    {
        if (!this.isInit)
        {
            return;
        }

        this.updateDeltaTime -= Time.deltaTime;
    }

    /// <summary>
    /// An empty query with an active filter first calls the search reset. Then each live entry
    /// whose key contains the query case-insensitively, and which the mode shows, is activated and
    /// collected; all others are hidden. Paging is then sized from the matches.
    /// </summary>
    private void OnSearchbarValueChanged(string value)
    {
        if (filterList.Count > 0 && (value == null || value == "")) { searchInput.OnReset(); }
        filterList.Clear();
        foreach (KeyValuePair<string, LocationInformation> pair in locationNameDict)
        {
            // Skips entries whose object has already been destroyed.
            if (pair.Value.gameObject == null || pair.Value == null) { continue; }
            if (!pair.Key.ToLower().Contains(value.ToLower()) || !GetShowOrHideThisButton(pair.Value))
            {
                pair.Value.gameObject.SetActive(false);
            }
            else
            {
                filterList.Add(pair.Value);
                if (!pair.Value.gameObject.activeInHierarchy)
                {
                    pair.Value.gameObject.SetActive(true);
                }
            }
        }
        pagingRow.ResetCurrentPage();
        // For example, 11 matches give 10 / 10 = 1, so two pages.
        maxPage = Mathf.Max(0, filterList.Count - 1) / MAX_PAGE_LOCATION;
        pagingRow.ReloadMaxpage(maxPage);
    }

    /// <summary>
    /// Clones the template, names it, sets it up with an icon and shows or hides it by mode. It
    /// sets the distance from the player ship only when a ship exists, then registers the entry in
    /// both dictionaries and refreshes the page count.
    /// </summary>
    public LocationInformation AddLocation(AbstractLocationPoint locationPoint)
    {
        LocationInformation newLocation = Instantiate(this.locationTemplate, this.locationParent);
        newLocation.name = locationPoint.LocationName + "_Information";

        newLocation.SetupLocation(locationPoint);

        newLocation.SetLocationIcon(IconSpriteManager.Inst.GetMapIcon(locationPoint));

        newLocation.gameObject.SetActive(GetShowOrHideThisButton(newLocation));
        totalButtonCount++;
        if (newLocation.RefLocationPoint.Type == AbstractLocationPoint.LocationType.PORT)
        {
            portButtonCount++;
        }

        var playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
        if (playerShip != null)
        {
            WorldCoords shipPos = WorldOriginManager.GetWorldCoordsFromScenePos(playerShip.Position());
            newLocation.SetDistance(WorldCoords.Distance(shipPos, locationPoint.WorldCoords));
        }

        locationInformations.Add(locationPoint.LocationId, newLocation);

        // RemoveLocation finds this key by its entry, so a later language change does not matter.
        string name = locationPoint.LocationId.ToString() + LocalizationManager.Inst.GetLocalizedValue(locationPoint.LocationName);
        locationNameDict.Add(name, newLocation);

        this.UpdateMaxPage();
        return newLocation;
    }

    /// <summary>
    /// Editor variant: always active at distance 0, and not added to the name dictionary or to the
    /// port count, so only totalButtonCount grows.
    /// </summary>
    public LocationInformation AddLocationInEditor(AbstractLocationPoint locationPoint)
    {
        LocationInformation newLocation = Instantiate(this.locationTemplate, this.locationParent);
        newLocation.name = locationPoint.LocationName + "_Information";

        newLocation.SetupLocation(locationPoint, true);

        newLocation.SetLocationIcon(IconSpriteManager.Inst.GetMapIcon(locationPoint));

        newLocation.gameObject.SetActive(true);
        totalButtonCount++;
        newLocation.SetDistance(0f);

        locationInformations.Add(locationPoint.LocationId, newLocation);

        this.UpdateMaxPage();

        return newLocation;
    }

    /// <summary>
    /// Like the editor location case, but stored among spectacles; it still adds to
    /// totalButtonCount.
    /// </summary>
    public LocationInformation AddSpectacleInEditor(AbstractLocationPoint locationPoint)
    {
        LocationInformation newLocation = Instantiate(this.locationTemplate, this.locationParent);
        newLocation.name = locationPoint.LocationName + "_Information";

        newLocation.SetupLocation(locationPoint, true);

        newLocation.SetLocationIcon(IconSpriteManager.Inst.GetMapIcon(locationPoint));

        newLocation.gameObject.SetActive(true);
        totalButtonCount++;
       newLocation.SetDistance(0f);

        spectacleInformations.Add(locationPoint.LocationId, newLocation);

        this.UpdateMaxPage();
        
        return newLocation;
    }
    
    /// <summary>
    /// An unknown id removes nothing but still refreshes the page count.
    /// </summary>
    public void RemoveLocation(int locationId)
    {
        if (locationInformations.ContainsKey(locationId))
        {
            LocationInformation location = locationInformations[locationId];
            totalButtonCount--;
            // FirstOrDefault yields a pair with a null Key when nothing matches, as for
            // editor-added entries, hence the null check.
            string nameKey = locationNameDict.FirstOrDefault(pair => pair.Value == location).Key;
            if (nameKey != null) { locationNameDict.Remove(nameKey); }
            if (location.RefLocationPoint.Type == AbstractLocationPoint.LocationType.PORT)
            {
                portButtonCount--;
            }
            Destroy(location.gameObject);
            this.locationInformations.Remove(locationId);
        }
        
        this.UpdateMaxPage();
    }

    public void RemoveSpectacle(int locationId)
    {
        if (spectacleInformations.ContainsKey(locationId))
        {
            Destroy(spectacleInformations[locationId].gameObject);
            this.spectacleInformations.Remove(locationId);
        }
        this.UpdateMaxPage();
    }

    /// <summary>
    /// Sorts by distance, then runs a second, stable OrderBy that puts ports whose BaseId is in the
    /// saved tracking list first. Ties therefore stay in distance order. Every entry gets its
    /// sibling index from its sorted position. Only active entries are told whether their slot
    /// falls on the current page; for page 1 that is slots 10 to 19.
    /// </summary>
    public void UpdateSideButtonsDistanceAndOrder(bool forceUpdate = false)
    {
        if (this.updateDeltaTime <= 0 || forceUpdate)
        {
            int currentSlot = 0;
            List<int> saveTracking = PlayerManager.Inst.Profile.SaveTrackingPortIDList;
            foreach (var element in this.locationInformations.OrderBy(pair => pair.Value.Distance).OrderBy(pair => { return pair.Value.RefLocationPoint is PortLocationPoint ? (saveTracking.Contains(pair.Value.RefLocationPoint.BaseId) ? 0 : 1) : 1; }))
            {
                if (element.Value.gameObject.activeInHierarchy)
                {
                    // The slot range starts at page × page size.
                    element.Value.UpdateDistance(currentSlot >= pagingRow.CurrentPage * MAX_PAGE_LOCATION && currentSlot < pagingRow.CurrentPage * MAX_PAGE_LOCATION + MAX_PAGE_LOCATION);
                }
                // Slots count hidden entries too, so the sibling order covers the whole list.
                element.Value.transform.SetSiblingIndex(currentSlot);
                currentSlot++;
            }
            this.UpdateLocationPageDisplay();
            this.updateDeltaTime = UpdateIntervalTime;
        }
    }

    public void UpdatePortLocationInfo()
    {
        foreach (var element in this.locationInformations.Values)
        {
            element.UpdatePortLocationInfo();
        }
    }

    /// <summary>
    /// Moves the parent up by 1510 units per page index, for example page 2 gives y = 3020.
    /// </summary>
    private void UpdateLocationPageDisplay()
    {
        locationParent.anchoredPosition = new Vector2(0, this.pagingRow.CurrentPage * 1510);
    }
    
    /// <summary>
    /// For example, in Port mode with 4 ports among 30 entries, (4 − 1) / 10 = 0, so there is one
    /// page.
    /// </summary>
    private void UpdateMaxPage()
    {
        int maxList = currentMode == BaseMap.EMode.Travel ? totalButtonCount : portButtonCount;
        maxPage = Mathf.Max(0, maxList - 1) / MAX_PAGE_LOCATION;
        this.pagingRow.ReloadMaxpage(maxPage);
    }

    /// <summary>
    /// Reapplies visibility to every location entry under the new mode, then returns to the first
    /// page and recounts.
    /// </summary>
    public void SwitchDisplayMode(BaseMap.EMode inMode)
    {
        currentMode = inMode;
        for (int i = 0; i < this.locationInformations.Count; i++)
        {
            LocationInformation information = this.locationInformations.ElementAt(i).Value;
            information.gameObject.SetActive(GetShowOrHideThisButton(information));
        }
        this.pagingRow.ResetCurrentPage();
        this.UpdateMaxPage();
    }

    /// <summary>
    /// Returns false only for a non-port entry in Port mode; every other case shows the entry.
    /// </summary>
    private bool GetShowOrHideThisButton(LocationInformation location)
    {
        bool showMe = false;
        if (currentMode == BaseMap.EMode.Port && location.RefLocationPoint.Type != AbstractLocationPoint.LocationType.PORT)
        {
            showMe = false;
        }
        else
        {
            showMe = true;
        }
        return showMe;
    }
}
