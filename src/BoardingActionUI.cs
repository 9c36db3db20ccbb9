/*
 * Overlay for boarding actions with two kinds of element. Each player/hostile airship pair gets
 * one gauge, and each airship gets one crew health panel. DisplayBoarding creates both from
 * prefabs on first use and reuses them afterwards. Hide methods only run the hide transition,
 * while ClearAirship destroys everything. AddAirship must have registered both airships first,
 * because health panels read their vertical offset from cacheOffsetDict.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardingActionUI : MonoBehaviour
{
    [SerializeField] private Canvas canvas;
    [SerializeField] private Transform gaugeParent;
    [SerializeField] private Transform healthParent;

    [SerializeField] private BoardingGaugeObj boardingGaugePrefab;
    [SerializeField] private BoardingHealthObj boardingHealthPrefab;
    private RectTransform cacheCanvasRt;
    /// <summary>
    /// Per-airship offset that puts the health panel above the collider centre.
    /// </summary>
    private Dictionary<Airship, Vector3> cacheOffsetDict = new Dictionary<Airship, Vector3>();

    /// <summary>
    /// Keyed by player airship first and hostile airship second; every lookup must use the same
    /// order.
    /// </summary>
    private Dictionary<Airship, Dictionary<Airship, BoardingGaugeObj>> boardingGuageDict;
    private Dictionary<Airship, BoardingHealthObj> boardingHealthDict;

    void Awake()
    {
        if (!cacheCanvasRt)
        {
            cacheCanvasRt = canvas.GetComponent<RectTransform>();
        }

        boardingGuageDict = new Dictionary<Airship, Dictionary<Airship, BoardingGaugeObj>>();
        boardingHealthDict = new Dictionary<Airship, BoardingHealthObj>();
    }

    public void AddAirship(Airship airship)
    {
        if (!cacheOffsetDict.ContainsKey(airship))
        {
            // Scaling by Vector3.up keeps only the vertical half-height. For example, extents (4,
            // 2, 6) become (0, 2, 0). Repeated calls for the same airship keep the first value.
            cacheOffsetDict.Add(airship, Vector3.Scale(airship.MasterCollider.bounds.extents, Vector3.up));
        }
    }

    public void ClearAirship()
    {
        cacheOffsetDict.Clear();
        // Every spawned object is destroyed before the dictionaries are cleared. Clearing inside
        // the foreach would invalidate the enumerator.
        foreach (var passiveKvp in boardingGuageDict)
        {
            foreach (var kvp in passiveKvp.Value)
            {
                Destroy(kvp.Value.gameObject);
            }
        }

        boardingGuageDict.Clear();

        foreach (var kvp in boardingHealthDict)
        {
            Destroy(kvp.Value.gameObject);
        }

        boardingHealthDict.Clear();
    }

    /// <summary>
    /// Called repeatedly while boarding is in progress. Each call replays the show transition and
    /// refreshes opacity, fill ratio and both crew panels.
    /// </summary>
    public void DisplayBoarding(Airship playerAirship, Airship hostileAirship, float boardingMeterRatio, float gaugeOpacity)
    {
        if (!boardingGuageDict.ContainsKey(playerAirship))
        {
            boardingGuageDict.Add(playerAirship, new Dictionary<Airship, BoardingGaugeObj>());
        }

        if (!boardingGuageDict[playerAirship].ContainsKey(hostileAirship))
        {
            boardingGuageDict[playerAirship].Add(hostileAirship, Instantiate(boardingGaugePrefab, gaugeParent));
            boardingGuageDict[playerAirship][hostileAirship].Init(cacheCanvasRt, this, playerAirship, hostileAirship);
        }

        var boardingGauge = boardingGuageDict[playerAirship][hostileAirship];

        boardingGauge.Display();
        boardingGauge.SetOpacity(gaugeOpacity);

        boardingGauge.UpdateBoardingGaugeIndicator(boardingMeterRatio);


        if (!boardingHealthDict.ContainsKey(playerAirship))
        {
            boardingHealthDict.Add(playerAirship, Instantiate(boardingHealthPrefab, healthParent));
            // Throws KeyNotFoundException if AddAirship was not called for this airship first.
            boardingHealthDict[playerAirship].Init(cacheCanvasRt, this, playerAirship, cacheOffsetDict[playerAirship], true);
        }

        // If the hostile airship is also a key in this dictionary, its existing panel is reused.
        // The isPlayerShip value it was created with stays unchanged.
        if (!boardingHealthDict.ContainsKey(hostileAirship))
        {
            boardingHealthDict.Add(hostileAirship, Instantiate(boardingHealthPrefab, healthParent));
            boardingHealthDict[hostileAirship].Init(cacheCanvasRt, this, hostileAirship, cacheOffsetDict[hostileAirship], false);
        }

        var boardingHealthPlayer = boardingHealthDict[playerAirship];

        boardingHealthPlayer.Display();
        boardingHealthPlayer.UpdateStatus();

        var boardingHealthHostile = boardingHealthDict[hostileAirship];

        boardingHealthHostile.Display();
        boardingHealthHostile.UpdateStatus();
    }

    public void HideBoardingGauge(Airship playerAirship, Airship hostileAirship)
    {
        if (boardingGuageDict.ContainsKey(playerAirship) && boardingGuageDict[playerAirship].ContainsKey(hostileAirship))
        {
            boardingGuageDict[playerAirship][hostileAirship].Hide();
        }
    }

    public void HideBoardingHealth(Airship airship)
    {
        if (boardingHealthDict.ContainsKey(airship))
        {
            boardingHealthDict[airship].Hide();
        }
    }

    public void HideAllBoarding()
    {
        foreach (var passiveKvp in boardingGuageDict)
        {
            var passiveAirship = passiveKvp.Key;
            foreach (var kvp in passiveKvp.Value)
            {
                var boarding = kvp.Value;
                boarding.Hide();
            }
        }

        foreach (var kvp in boardingHealthDict)
        {
            var healthObj = kvp.Value;
            healthObj.Hide();
        }
    }

    /// <summary>
    /// Returns false when no gauge exists for the pair, or when the gauge's transition is not in
    /// the In state.
    /// </summary>
    public bool IsBoardingDisplaying(Airship playerAirship, Airship hostileAirship)
    {
        return boardingGuageDict.ContainsKey(playerAirship) && boardingGuageDict[playerAirship].ContainsKey(hostileAirship) && boardingGuageDict[playerAirship][hostileAirship].IsDisplaying();
    }
}
