/*
 * Draws one engagement line from each bound airship to its engaged target, fades the lines in and
 * out, and shows floating text when the first bound ship loses a part. BindShip must run first. It
 * sizes the per-ship arrays, hooks ship events, and computes minimum, optimal and maximum weapon
 * ranges from the first ship's weapons. Engagement events refresh per-line validity flags, and
 * Update reads those flags each frame to place the lines and tint them by how the current distance
 * compares with the three ranges. ShowIndicator restarts a fade coroutine, and global UI
 * visibility changes replay it with the current show flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ShipIndicatorController : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField]
    LineRenderer[] engagementLineArray;
    [SerializeField]
    float indicatorFadeDuration = 0.5f;
    [SerializeField]
    [Header("Parameter")]
    float mainRingAlphaValue = 0.7f;
    Transform[] bindedShipTransform;
    Airship[] bindedShip;
    Coroutine showIndicatorCoroutine;
    Airship[] enemyShip;
    int minimumRangeDistance;
    int optimalRangeDistance;
    int maximumRangeDistance;

    /// <summary>
    /// Keyed by weapon range. It first holds the potency at each range; after the summing pass in
    /// UpdateOptimalDistanceData it holds the potency of all weapons at that range or longer.
    /// </summary>
    Dictionary<int, float> rangeTotalPotencyDict = new Dictionary<int, float>();
    int distanceProperty;
    int startTimeProperty;

    /// <summary>
    /// Set at the start of a show fade but cleared only after a hide fade finishes, so Update keeps
    /// tracking the lines while they fade out.
    /// </summary>
    bool isAllIndicatorsShowing = false;
    /// <summary>
    /// Per ship, true when it has an engaged target and is neither retreating nor in full evasion.
    /// </summary>
    bool[] isEngageUiValid;

    Vector3 yVectorMask = new Vector3(1, 0, 1);
    Quaternion XZaxisAlignRotation = new Quaternion(0.7f, 0, 0, 0.7f);
    bool printDebug;

    /// <summary>
    /// Index 0 acts as the reference ship. Only its part losses, surrender and performance updates
    /// are hooked, and only its weapons set the range thresholds used for every line. An empty list
    /// makes the index-0 access fail.
    /// </summary>
    public void BindShip(List<Airship> ships)
    {
        bindedShipTransform = new Transform[ships.Count];
        bindedShip = new Airship[ships.Count];
        enemyShip = new Airship[ships.Count];
        isEngageUiValid = new bool[ships.Count];

        for (int i = 0; i < ships.Count; i++)
        {
            bindedShipTransform[i] = ships[i].transform;
            bindedShip[i] = ships[i];
            bindedShip[i].ShipEventSystem.onSetEngagedTarget += UpdateEngageUiValidStatusAndSetUiVisibility;
        }

        foreach (var line in engagementLineArray)
        {
            line.gameObject.SetActive(false);
        }
        bindedShip[0].ShipEventSystem.onPartDestroyed += BroadcastPartDestroyedMessage;
        bindedShip[0].ShipEventSystem.onSurrender += UpdateEngageUiValidStatusAndSetUiVisibility;

        bindedShip[0].ShipEventSystem.onPerformanceUpdate += UpdateOptimalDistanceData;
        UpdateOptimalDistanceData();
    }

    /// <summary>
    /// Counts the surviving parts of the destroyed part's type, so two of three power plants intact
    /// shows "(2/3)". Only power plant, command and engine parts set okCount. Weapon, utility and
    /// other types reach default with -1 and show nothing.
    /// </summary>
    void BroadcastPartDestroyedMessage(GenericPart part)
    {
        int okCount = -1;
        int totalCount = 0;

        switch (part.PartType)
        {
            case PartTypes.PowerPlant:
                okCount = 0;
                foreach (var p in bindedShip[0].PartSystem.GetPowerPlantParts())
                {
                    totalCount++;
                    if (!p.IsDestroyedOrReboot()) okCount++;
                }
                goto default;

            case PartTypes.Command:
                okCount = 0;
                foreach (var p in bindedShip[0].PartSystem.GetCommandParts())
                {
                    totalCount++;
                    if (!p.IsDestroyedOrReboot()) okCount++;
                }
                goto default;

            case PartTypes.Engine:
                okCount = 0;
                foreach (var p in bindedShip[0].PartSystem.GetEngineParts())
                {
                    totalCount++;
                    if (!p.IsDestroyedOrReboot()) okCount++;
                }
                goto default;

            case PartTypes.Weapon:
            case PartTypes.Utility:
            default:

                if (okCount == -1)
                {
                    return;
                }

                FloatingTextManager.inst.DisplayStatusEffect(bindedShip[0], StatusEffectFloatingText.TextType.Attack,  //stattype 아무거나... 색만 다르게 하고싶어서 막 지정함
                    string.Format("{0} {1} ({2}/{3})", LocalizationManager.Inst.GetLocalizedValue("shipparts_" + part.PartType.ToString().ToLower()),
                    LocalizationManager.Inst.GetLocalizedValue("battle_floating_destroyed"), okCount, totalCount), FloatingTextManager.inst.GetSpriteFromBrokenPartType(part.PartType), false);
                break;
        }
    }

    /// <summary>
    /// Stopping the previous coroutine first keeps two fades from writing alpha to the same lines.
    /// </summary>
    public void ShowIndicator(bool toShow)
    {
        if (showIndicatorCoroutine != null)
        {
            StopCoroutine(showIndicatorCoroutine);
        }
        showIndicatorCoroutine = StartCoroutine(ShowIndicatorCoroutine(toShow));

        if (toShow)
        {
            // 실행되고 임시로 함수 호출. 이러면 업데이트 함수 안돌아가도 한번은 스폰위치 제대로 됨. 
            Update();
        }
    }

    void Start()
    {
        GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged += OnGlobalUiVisibilityChanged;
        distanceProperty = Shader.PropertyToID("_Distance");
        startTimeProperty = Shader.PropertyToID("_StartTime");
    }

    /// <summary>
    /// The argument is ignored. Replaying ShowIndicator with the current flag lets the coroutine
    /// read the new global visibility and activate or hide lines to match.
    /// </summary>
    void OnGlobalUiVisibilityChanged(bool newVisibility)
    {
        ShowIndicator(isAllIndicatorsShowing);
    }

    void OnDestroy()
    {
        GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged -= OnGlobalUiVisibilityChanged;
    }

    void Update()
    {
        // The bool cast on the Unity object is false when ship 0 is null or destroyed, which stops
        // all tracking.
        if ((bool)bindedShip[0] && isAllIndicatorsShowing)
        {
            Vector3 playerShipPosition = bindedShipTransform[0].position;
            transform.position = playerShipPosition;
            for (int i = 0; i < engagementLineArray.Length; i++)
            {
                if (bindedShip.Length > i && isEngageUiValid[i])
                {
                    var ui = engagementLineArray[i];
                    if (bindedShip[i].IsShipDown())
                    {
                        if (ui.gameObject.activeInHierarchy)
                        {
                            ui.gameObject.SetActive(false);
                        }
                        continue;
                    }

                    if (bindedShip[i].StateController.GetEngagedTarget() != null)
                    {
                        // enemyShip[i] is the target cached by UpdateEngageUiValidStatus, and the
                        // live check above skips ships that currently have no target.
                        Vector3 enemyShipPosition = enemyShip[i].transform.position;
                        float posDistance = Vector3.Distance(bindedShipTransform[i].position, enemyShipPosition);

                        ui.SetPosition(0, bindedShipTransform[i].position);
                        ui.SetPosition(1, enemyShipPosition);

                        Color newColor = ui.startColor;
                        // Each channel is a threshold divided by the current distance, so a
                        // channel equals 1 exactly at that range. With min 4, optimal 6, max 8 at
                        // distance 6, the color is (0.67, 1, 1.33). Alpha is kept from the
                        // existing start color, so the fade is preserved.
                        newColor.r = minimumRangeDistance / posDistance;
                        newColor.g = optimalRangeDistance / posDistance;
                        newColor.b = maximumRangeDistance / posDistance;

                        ui.material.SetFloat(distanceProperty, posDistance);

                        ui.startColor = newColor;
                        ui.endColor = newColor;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lines fade one after another rather than together, because each line's loop yields until its
    /// own fade ends; n lines take about n times indicatorFadeDuration. Unscaled time keeps fades
    /// running when the time scale is zero.
    /// </summary>
    IEnumerator ShowIndicatorCoroutine(bool toShow)
    {
        // Read once, so a visibility change during a fade takes effect only through the restart
        // that OnGlobalUiVisibilityChanged triggers.
        bool globalUiVisibility = GlobalUiVisibilityManager.inst.globalUiVisibility;
        if (toShow) isAllIndicatorsShowing = true;
        // Refreshes targets and validity without toggling objects, since this loop does its own
        // activation.
        UpdateEngageUiValidStatus(false);

        for (int i = 0; i < isEngageUiValid.Length && i < engagementLineArray.Length; i++)
        {
            LineRenderer engagementLine = engagementLineArray[i];
            if (toShow && isEngageUiValid[i]) engagementLine.gameObject.SetActive(globalUiVisibility);

            float t = 0;
            Color lineCol = engagementLine.startColor;
            while (t < 1)
            {
                float a = toShow ? t : 1 - t;
                lineCol.a = a;
                engagementLine.startColor = lineCol;
                engagementLine.endColor = lineCol;

                t += Time.unscaledDeltaTime / indicatorFadeDuration;
                yield return null;
            }
            // Sets alpha exactly to its end value, because t usually overshoots 1 on the last
            // frame.
            lineCol.a = toShow ? 1 : 0;
            engagementLine.startColor = lineCol;
            engagementLine.endColor = lineCol;

            // A line ends inactive when hiding or when it has no valid target; shown valid lines
            // stay active.
            if (!toShow || !isEngageUiValid[i]) engagementLine.gameObject.SetActive(false);
        }

        if (!toShow) isAllIndicatorsShowing = false;
    }

    Quaternion GetYRotationFromRelativePositionWS(Vector3 relPosition)
    {
        // Zeroes the vertical component and normalizes, so the rotation faces the direction on the
        // horizontal plane with world up.
        return Quaternion.LookRotation(Vector3.Normalize(Vector3.Scale(relPosition, yVectorMask)), Vector3.up);
    }

    void UpdateEngageUiValidStatusAndSetUiVisibility()
    {
        UpdateEngageUiValidStatus(true);
    }

    void UpdateEngageUiValidStatus(bool alsoSetVisibility)
    {
        for (int i = 0; i < engagementLineArray.Length; i++)
        {
            if (bindedShip.Length > i)
            {
                // Cached so Update can read the target's position every frame.
                enemyShip[i] = bindedShip[i].StateController.GetEngagedTarget();
                bool isEnemyShipExist = enemyShip[i] != null;
                bool isShipRetreating = bindedShip[i].StateController.IsRetreating;
                bool isShipInFullEvasion = bindedShip[i].StateController.IsFullEvasion;
                bool isUiValid = isEnemyShipExist && !isShipRetreating && !isShipInFullEvasion;
                // Only a change in validity toggles the object. It becomes active only if
                // indicators are showing and global UI is visible.
                if (alsoSetVisibility && isUiValid != isEngageUiValid[i])
                {
                    engagementLineArray[i].gameObject.SetActive(isAllIndicatorsShowing && isUiValid && GlobalUiVisibilityManager.inst.globalUiVisibility);
                }
                isEngageUiValid[i] = isUiValid;
            }
        }
        // 어차피 다음 업데이트에서는 건드려질 수 줄이려 하지 않기 때문에 임시로 함수를 호출해서 바로 정보 받게 임시조치
        if (alsoSetVisibility)
        {
            Update();
        }
    }

    /// <summary>
    /// Serializable so threshold and color pairs can be edited in the Unity inspector.
    /// </summary>
    [System.Serializable]
    public class PotencyColorSetting
    {
        public float threshold;
        public Color color;
    }

    /// <summary>
    /// Derives range thresholds from the first ship's intact weapons. For example, ranges 4, 6 and
    /// 8 with potency 10, 20 and 10 give a total of 40 and suffix sums of 4→40, 6→30 and 8→10, so
    /// min is 4 and max is 8.
    /// </summary>
    void UpdateOptimalDistanceData()
    {
        var comparePriorityList = new List<WeaponPart>();
        comparePriorityList.Clear();

        // 무기 사정거리순 정렬
        List<WeaponPart> weaponParts = bindedShip[0].PartSystem.GetWeaponParts().OrderBy(p => p.FinalRange).ToList();
        rangeTotalPotencyDict.Clear();

        // Dictionary에 사거리별 위력 리스트 초기화
        int currentKey = 0; // 이전 키 초기화 (처음에는 0)
        foreach (var weapon in weaponParts)
        {
            if (weapon.FinalRange != currentKey)
            {
                rangeTotalPotencyDict.Add(weapon.FinalRange, 0);
                currentKey = weapon.FinalRange;
            }
        }
        minimumRangeDistance = 0;
        optimalRangeDistance = 0;
        maximumRangeDistance = 0;

        // 만약 list에 없는 사거리라면 애초에 0
        foreach (var key in rangeTotalPotencyDict.Keys.ToList())
        {
            rangeTotalPotencyDict[key] = 0;
        }

        float allPartTotalPotency = 0;

        // 사거리별로 위력 빼두기
        foreach (var weapon in bindedShip[0].PartSystem.GetWeaponParts())
        {
            // Destroyed or rebooting weapons add nothing, so they lower both the per-range sums
            // and the total.
            if (weapon.IsDestroyedOrReboot()) continue;
            var part = weapon;
            var potency = part.GetPotency();
            rangeTotalPotencyDict[part.FinalRange] += potency;
            allPartTotalPotency += potency;
        }

        if (printDebug)
        {
            print("-------Summary------");
            print("rangeTotalPotencyDict_Raw");
            foreach (var key in rangeTotalPotencyDict)
            {
                print(key.Key + " : " + key.Value);
            }
            print("--------");
        }

        //Dictionary의 Value값 누적합 구하기
        for (int i = 0; i < rangeTotalPotencyDict.Count; i++)
        {
            var item = rangeTotalPotencyDict.ElementAt(i);
            float cumulativeSum = 0;

            for (int j = i; j < rangeTotalPotencyDict.Count; j++)
            {
                var otherItem = rangeTotalPotencyDict.ElementAt(j);
                cumulativeSum += otherItem.Value;
            }

            rangeTotalPotencyDict[item.Key] = cumulativeSum;
        }

        if (printDebug)
        {
            print("rangeTotalPotencyDict");
            foreach (var key in rangeTotalPotencyDict)
            {
                print(key.Key + " : " + key.Value);
            }
            print("--------");
        }

        //값이 반환되는 사거리값만 얻어오기
        List<int> validKeyList = new List<int>();
        foreach (var key in rangeTotalPotencyDict.Keys.ToList())
        {
            // A zero sum means no intact weapon contributes at that range or beyond, so only
            // ranges still backed by potency remain.
            if (rangeTotalPotencyDict[key] > 0)  //0이면 키가 없는거나 똑같아서 거르기
            {
                validKeyList.Add(key);
            }
        }

        if (printDebug)
        {
            print("validKeyList");
            foreach (var key in validKeyList)
            {
                print(key);
            }
            print("--------");
        }

        // Reached when every weapon is destroyed, rebooting or has no potency.
        if (validKeyList.Count == 0) //위력있는 키가 아무것도 없으면 0으로 초기화, 빠르게 반환함
        {
            minimumRangeDistance = 0;
            optimalRangeDistance = 0;
            maximumRangeDistance = 0;
            return;
        }

        minimumRangeDistance = validKeyList[0];
        maximumRangeDistance = validKeyList[validKeyList.Count - 1];

        // In the example, half is 20.
        float fiftiethPotency = allPartTotalPotency * 0.5f; //기준선

        // Walks up to the last range whose sum still reaches half. Range 4 (40) and range 6 (30)
        // qualify and range 8 (10) stops the walk, which gives 6.
        int topBorderRange = minimumRangeDistance;
        for (int i = 0; i < validKeyList.Count; i++)
        {
            int key = validKeyList[i];
            if (rangeTotalPotencyDict[key] < fiftiethPotency)
            {
                break;
            }
            topBorderRange = key;
        }

        // Walks down to the last range whose sum stays at or below half. Range 8 (10) qualifies
        // and range 6 (30) stops the walk, which gives 8.
        int bottomBorderRange = maximumRangeDistance;
        for (int i = validKeyList.Count - 1; i >= 0; i--)
        {
            int key = validKeyList[i];
            if (rangeTotalPotencyDict[key] > fiftiethPotency)
            {
                break;
            }
            bottomBorderRange = key;
        }
        if (printDebug)
        {
            print("allPartTotalPotency : " + allPartTotalPotency);
            print("fiftiethPotency : " + fiftiethPotency);
            print("topBorderRange : " + topBorderRange);
            print("bottomBorderRange : " + bottomBorderRange);
            print("--------");
        }

        //50퍼 보다 큰 놈은 무조건 위력 50퍼를 넘기는데 그 시점을 찾으면 됨. 걔가 시작지점
        //50퍼 보다 작은 놈은 무조건 위력 50퍼 아래로 떨어지는데 그 시점을 찾으면 됨. 걔가 끝지점
        float lerpAlpha = Mathf.InverseLerp(rangeTotalPotencyDict[topBorderRange], rangeTotalPotencyDict[bottomBorderRange], fiftiethPotency); // 이건 range가 6에서 8 이런식이라 정수화 안시켜도 됨. value 기준이니까

        // Interpolates the range where the sum crosses half. InverseLerp(30, 10, 20) gives 0.5, so
        // optimal is Lerp(6, 8, 0.5) = 7. If one range's sum equals half exactly, both borders
        // land on that range and it becomes the result.
        optimalRangeDistance = Mathf.RoundToInt(Mathf.Lerp(topBorderRange, bottomBorderRange, lerpAlpha));
        if (printDebug)
        {
            print("minimumRangeDistance : " + minimumRangeDistance);
            print("optimalRangeDistance : " + optimalRangeDistance);
            print("maximumRangeDistance : " + maximumRangeDistance);
        }
    }
}
