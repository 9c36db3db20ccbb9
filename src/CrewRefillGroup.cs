/*
 * Drives a crew-refill popup in which one main slider sets the fleet's total crew and up to three
 * stacked handle sliders split that total among the flagship and two escort ships. Each handle
 * sits at a cumulative position: the flagship handle at the flagship's crew, the first escort's at
 * flagship plus its own crew, and the last at the total. Moving the main slider spreads the change
 * across ships in OnUpdateAmountData, while dragging a held handle moves crew between ships and
 * keeps the total fixed. Per-ship counts live in the *CurrentCrew fields and reach the ships only
 * through ApplyCrewAmountChangeOnPay or, when the total is unchanged, through OnClosePopup.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CrewRefillGroup : SupplyRefillGroup
{
    [FormerlySerializedAs("flagShipCrewAmount")] [Header("Flagship slider's handle data")] [SerializeField]
    private TextMeshProUGUI flagShipCrewAmountTxt;

    [FormerlySerializedAs("flagShipMaxCrewAmount")] [SerializeField]
    private TextMeshProUGUI flagShipMaxCrewAmountTxt;

    [SerializeField] private Slider flagShipCrewSlider;
    /// <summary>
    /// Press state of the flagship handle; flagship slider changes move crew between ships only
    /// while its Holding is true.
    /// </summary>
    public OnCrewHandleClicked HoldingFlag;

    [FormerlySerializedAs("posOneCrewAmount")] [Header("Pos one slider's handle data")] [SerializeField]
    private TextMeshProUGUI posOneCrewAmountTxt;

    [FormerlySerializedAs("posOneMaxCrewAmount")] [SerializeField]
    private TextMeshProUGUI posOneMaxCrewAmountTxt;

    [SerializeField] private Slider posOneShipCrewSlider;
    public OnCrewHandleClicked HoldingPosOne;

    [FormerlySerializedAs("posTwoCrewAmount")] [Header("Pos two slider's handle data")] [SerializeField]
    private TextMeshProUGUI posTwoCrewAmountTxt;

    [FormerlySerializedAs("posTwoMaxCrewAmount")] [SerializeField]
    private TextMeshProUGUI posTwoMaxCrewAmountTxt;

    [SerializeField] private Slider PosTwoShipCrewSlider;
    public OnCrewHandleClicked HoldingPosTwo;
    [SerializeField] private Airship flagship;
    [SerializeField] private Airship posOne;
    [SerializeField] private Airship posTwo;
    /// <summary>
    /// Last handle value written by InitShipCrewData or the Update*SliderValue methods; the change
    /// handlers compare against it to tell a real drag from a value that was synced in code.
    /// </summary>
    private int tempFlagshipSliderVal;
    private int tempPosOneSliderVal;
    private int tempPosTwoSliderVal;
    /// <summary>
    /// Lower bounds per ship; InitShipCrewData sets each to 1 so no ship can be emptied.
    /// </summary>
    private int minFlagCrew;
    private int minPosOneCrew;
    private int minPosTwoCrew;

    /// <summary>
    /// Per-ship capacities from PerformanceSystem.TotalCrewCapacity; OnUpdateAmountData fills any
    /// that are still zero.
    /// </summary>
    private int maxFlagCrew;
    private int maxPosOneCrew;
    private int maxPosTwoCrew;

    /// <summary>
    /// Working crew count per ship; an absent escort holds 0 so sums over all three stay correct.
    /// </summary>
    private int flagCurrentCrew;
    private int posOneCurrentCrew;
    private int posTwoCurrentCrew;
    /// <summary>
    /// Crew that could still be added when the popup opened (fleet capacity minus fleet crew); it
    /// caps each change in OnUpdateAmountData.
    /// </summary>
    private int initialDiffCap;
    
    private void Start()
    {
        // Handles are zeroed first, then each present ship is set up with the crew of the ships
        // before it as its offset, so the handles stack: a flagship with 10 and a first escort
        // with 5 put the escort handle at 15.
        OnInitSliderValue = () =>
        {
            flagShipCrewSlider.value = 0;
            posOneShipCrewSlider.value = 0;
            PosTwoShipCrewSlider.value = 0;
            InitShipCrewData(flagship, ref flagShipCrewSlider, ref tempFlagshipSliderVal, ref minFlagCrew,
                ref maxFlagCrew, ref flagShipMaxCrewAmountTxt, ref flagShipCrewAmountTxt, 0, ref flagCurrentCrew);

            //remember to init the squadron data before escort pointers
            var escortShipPointers = PlayerManager.Inst.Airship.GetEscortShipsPointer();
            // Escort handles start hidden; InitShipCrewData shows only those whose escort slot is
            // filled.
            posOneShipCrewSlider.gameObject.SetActive(false);
            PosTwoShipCrewSlider.gameObject.SetActive(false);
            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                posOne = escortShipPointers[0].GetShip();
                InitShipCrewData(posOne, ref posOneShipCrewSlider, ref tempPosOneSliderVal, ref minPosOneCrew,
                    ref maxPosOneCrew, ref posOneMaxCrewAmountTxt, ref posOneCrewAmountTxt, flagCurrentCrew,
                    ref posOneCurrentCrew);
            }
            else
            {
                // An empty slot gets zero crew so SumAllShipSliderValue and the second escort's
                // offset stay correct.
                posOne = null;
                posOneCurrentCrew = 0;
            }

            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                posTwo = escortShipPointers[1].GetShip();
                InitShipCrewData(posTwo, ref PosTwoShipCrewSlider, ref tempPosTwoSliderVal, ref minPosTwoCrew,
                    ref maxPosTwoCrew, ref posTwoMaxCrewAmountTxt, ref posTwoCrewAmountTxt,
                    flagCurrentCrew + posOneCurrentCrew, ref posTwoCurrentCrew);
            }
            else
            {
                posTwo = null;
                posTwoCurrentCrew = 0;
            }

            // The pin leg shows on the first escort's handle only when a second escort follows it.
            if (posTwo)
            {
                HoldingPosTwo.TogglePinLeg(false);
                HoldingPosOne.TogglePinLeg(true);
            }
            else
            {
                HoldingPosOne.TogglePinLeg(false);
            }

            
            // A handle can be dragged only when a ship follows it to trade crew with; the last
            // handle always equals the total, so it is never draggable.
            flagShipCrewSlider.interactable = posOne != null;
            posOneShipCrewSlider.interactable = posTwo != null;
            PosTwoShipCrewSlider.interactable = false;
        };
    }

    /// <summary>
    /// Runs the base close logic, then, only when the main slider still equals minCapAmount (no
    /// crew added), writes each present ship's tracked count back to that ship wherever the two
    /// differ.
    /// </summary>
    public override void OnClosePopup()
    {
        base.OnClosePopup();
        //revert crew value to the original one.
        if ((int)slider.value == minCapAmount)
        {
            if (flagCurrentCrew != flagship.ResourceSystem.GetCurrentCrew())
            {
                flagship.ResourceSystem.SetCrew(flagCurrentCrew, false);
            }

            if (posOne && posOneCurrentCrew != posOne.ResourceSystem.GetCurrentCrew())
            {
                posOne.ResourceSystem.SetCrew(posOneCurrentCrew, false);
            }

            if (posTwo && posTwoCurrentCrew != posTwo.ResourceSystem.GetCurrentCrew())
            {
                posTwo.ResourceSystem.SetCrew(posTwoCurrentCrew, false);
            }
        }
    }

    /// <summary>
    /// GetFleetCrewData runs before the base initialisation so minCapAmount and the slider's range
    /// already hold the fleet totals, which InitShipCrewData copies into each handle's maxValue.
    /// </summary>
    public override void InitSliderValue()
    {
        GetFleetCrewData();
        base.InitSliderValue();
    }

    /// <summary>
    /// Sums current crew and capacity over the flagship and every non-null escort; the main slider
    /// spans that range and starts at the current total. Example: a flagship at 10 of 20 and one
    /// escort at 5 of 10 give minCapAmount 15, maxValue 30, value 15 and initialDiffCap 15.
    /// </summary>
    private void GetFleetCrewData()
    {
        flagship = PlayerManager.Inst.Airship.GetPlayerShip();
        var crewAmount = flagship.ResourceSystem.GetCurrentCrew();
        var maxCrewCapacity = flagship.PerformanceSystem.TotalCrewCapacity;
        foreach (var escort in PlayerManager.Inst.Airship.GetEscortShipsPointer())
        {
            if (escort.GetShip() == null)
            {
                continue;
            }

            crewAmount += escort.GetShip().ResourceSystem.GetCurrentCrew();
            maxCrewCapacity += escort.GetShip().PerformanceSystem.TotalCrewCapacity;
        }

        minCapAmount = crewAmount;
        slider.maxValue = maxCrewCapacity;
        slider.value = minCapAmount;
        initialDiffCap = (int)slider.maxValue - minCapAmount;
    }

    /// <summary>
    /// Shows the ship's handle and gives it the fleet-wide maxValue so all handles share one scale.
    /// It also stores the ship's current crew, capacity and a minimum of 1 in the ref fields. topUp
    /// is the crew of the ships before this one, so the handle lands at its cumulative position.
    /// </summary>
    public void InitShipCrewData(Airship ship, ref Slider targetSlider, ref int temp, ref int min,
        ref int max, ref TextMeshProUGUI maxCrew, ref TextMeshProUGUI crewTxt, int topUp, ref int crewTemp)
    {
        if (!targetSlider.gameObject.activeInHierarchy)
        {
            targetSlider.gameObject.SetActive(true);
        }

        var currentCrew = ship.ResourceSystem.GetCurrentCrew();
        targetSlider.maxValue = slider.maxValue;
        temp = currentCrew;
        min = 1;

        max = ship.PerformanceSystem.TotalCrewCapacity;
        maxCrew.SetText(max.ToString());

        crewTxt.SetText(currentCrew.ToString());
        crewTemp = currentCrew;
        targetSlider.value = currentCrew + topUp;
    }

    /// <summary>
    /// Settles any gap between the main slider and the tracked per-ship sum before paying. The gap
    /// goes to the flagship, overflow fills the first escort, and the rest goes to the second.
    /// Example: a flagship at 18 of 20 with a gap of 5 gives remainCrew |20-18-5| = 3, so the
    /// flagship becomes 20 and the first escort gains 3 if it has room. If no branch fits, the
    /// tracked counts stay unchanged. Each present ship then receives its count and a morale
    /// refill.
    /// </summary>
    public void ApplyCrewAmountChangeOnPay()
    {
        var sum = SumAllShipSliderValue();
        if (sum != (int)slider.value)
        {
            var diff = Mathf.Abs((int)slider.value - sum);
            if (flagCurrentCrew + diff <= maxFlagCrew)
            {
                flagCurrentCrew += diff;
            }
            else
            {
                var remainCrew = Mathf.Abs(maxFlagCrew - flagCurrentCrew - diff);
                if (posOne != null)
                {
                    if (posOneCurrentCrew + remainCrew <= maxPosOneCrew)
                    {
                        flagCurrentCrew = maxFlagCrew;
                        posOneCurrentCrew += remainCrew;
                    }
                    else if (posTwo != null)
                    {
                        // Whatever exceeds the first escort's free room goes to the second escort;
                        // for example, remainCrew 3 with 1 free slot leaves 2 for it.
                        var diff_One = remainCrew - Mathf.Abs(maxPosOneCrew - posOneCurrentCrew);
                        flagCurrentCrew = maxFlagCrew;
                        posOneCurrentCrew = maxPosOneCrew;
                        posTwoCurrentCrew += diff_One;
                    }
                }
            }
        }

        flagship.ResourceSystem.SetCrew(flagCurrentCrew, false);
        flagship.ResourceSystem.ReFillMorale();

        if (posOne)
        {
            posOne.ResourceSystem.SetCrew(posOneCurrentCrew, false);
            posOne.ResourceSystem.ReFillMorale();
        }

        if (posTwo)
        {
            posTwo.ResourceSystem.SetCrew(posTwoCurrentCrew, false);
            posTwo.ResourceSystem.ReFillMorale();
        }
    }

    /// <summary>
    /// Handles changes to the flagship handle. When the handle isn't held the change came from
    /// code, so only the label is refreshed. A held drag moves diff crew out of or into the
    /// flagship, clamped to its 1..max range, and the escorts absorb or supply the difference.
    /// Example: a flagship at 10 dragged to 7 gives diff 3, which the first escort takes if it has
    /// room; otherwise it spills to the second escort.
    /// </summary>
    public void OnFlagshipAmountChange()
    {
        if (!HoldingFlag.Holding)
        {
            flagShipCrewAmountTxt.SetText(flagCurrentCrew.ToString());
            return;
        }

        // Comparing with the last synced value skips the change caused when
        // UpdateFlagshipSliderValue sets the handle.
        if (flagShipCrewSlider.value != tempFlagshipSliderVal)
        {
            var diff = Mathf.Abs((int)flagShipCrewSlider.value - flagCurrentCrew); // remaining crew
            // Handle crew limit
            if ((int)flagShipCrewSlider.value < flagCurrentCrew && flagCurrentCrew - diff < minFlagCrew)
            {
                diff = Mathf.Abs(flagCurrentCrew - minFlagCrew);
            }

            if (flagCurrentCrew + diff > maxFlagCrew)
            {
                diff = Mathf.Abs(maxFlagCrew - flagCurrentCrew);
            }

            if ((int)flagShipCrewSlider.value < flagCurrentCrew)
            {
                // Unable to remove the last crew
                HandleMoveCrewFromTargetShipToAllies(ref flagCurrentCrew, diff, minFlagCrew, ref posOneCurrentCrew, maxPosOneCrew,
                    posTwo, ref posTwoCurrentCrew, maxPosTwoCrew);
            }
            else
            {
                HandleMoveCrewFromAlliesToTargetShip(ref flagCurrentCrew, diff, maxFlagCrew, ref posOneCurrentCrew, minPosOneCrew,
                    posTwo, ref posTwoCurrentCrew, minPosTwoCrew);
            }

            // Both refreshes set the handles back to the tracked counts, so a clamped or refused
            // move snaps the handle back.
            UpdateAlliesSliderValue();
            UpdateFlagshipSliderValue();
        }
    }

    /// <summary>
    /// Uses the same scheme for the first escort's handle, whose value is cumulative, so the
    /// escort's own share is the value minus the flagship's crew. Example: a flagship at 10 and an
    /// escort at 5 with the handle dragged to 12 give a share of 2 and diff 3. The flagship is the
    /// first ally to receive those 3 if it has room; otherwise the second escort is tried.
    /// </summary>
    public void OnPosOneAmountChange()
    {
        if (posOne == null)
        {
            return;
        }

        if (!HoldingPosOne.Holding)
        {
            posOneCrewAmountTxt.SetText(posOneCurrentCrew.ToString());
            return;
        }

        if (posOneShipCrewSlider.value != tempFlagshipSliderVal)
        {
            var diff = Mathf.Abs((int)posOneShipCrewSlider.value - flagCurrentCrew - posOneCurrentCrew);
            // Handle crew limit
            if ((int)posOneShipCrewSlider.value - flagCurrentCrew < posOneCurrentCrew && posOneCurrentCrew - diff < minPosOneCrew)
            { 
                diff = Mathf.Abs(posOneCurrentCrew - minPosOneCrew);
            }

            if (posOneCurrentCrew + diff > maxPosOneCrew)
            {
                diff = Mathf.Abs(maxPosOneCrew - posOneCurrentCrew);
            }

            if ((int)posOneShipCrewSlider.value - flagCurrentCrew < posOneCurrentCrew)
            {
                // Unable to remove the last crew
                HandleMoveCrewFromTargetShipToAllies(ref posOneCurrentCrew, diff, minPosOneCrew, ref flagCurrentCrew, maxFlagCrew,
                    posTwo, ref posTwoCurrentCrew, maxPosTwoCrew);
            }
            else
            {
                HandleMoveCrewFromAlliesToTargetShip(ref posOneCurrentCrew, diff, maxPosOneCrew, ref flagCurrentCrew, minFlagCrew,
                    posTwo, ref posTwoCurrentCrew, minPosTwoCrew);
            }

            UpdateAlliesSliderValue();
            UpdateFlagshipSliderValue();
        }
    }

    public void OnPosTwoAmountChange()
    {
    }

    /// <summary>
    /// Total of the tracked counts; absent escorts add 0.
    /// </summary>
    public int SumAllShipSliderValue()
    {
        return flagCurrentCrew + posOneCurrentCrew + posTwoCurrentCrew;
    }

    /// <summary>
    /// Called when a handle is pressed; clears Holding on the other two handles so only one handle
    /// moves crew at a time.
    /// </summary>
    public void DisableOtherOnClick(OnCrewHandleClicked target)
    {
        if (target == HoldingFlag)
        {
            HoldingPosOne.SetHolding(false);
            HoldingPosTwo.SetHolding(false);
        }

        if (target == HoldingPosOne)
        {
            HoldingFlag.SetHolding(false);
            HoldingPosTwo.SetHolding(false);
        }

        if (target == HoldingPosTwo)
        {
            HoldingFlag.SetHolding(false);
            HoldingPosOne.SetHolding(false);
        }
    }

    /// <summary>
    /// Moves wantedRemove crew off the target ship. It goes to the first ally when that fits under
    /// the ally's max; otherwise the first ally is filled and the rest goes to the second ally,
    /// provided that ship exists and has room. In any other case nothing moves. Example:
    /// wantedRemove 5 with the first ally at 8 of 10 fits 2 there, so the second ally gains 3 and
    /// the target loses 5.
    /// </summary>
    private void HandleMoveCrewFromTargetShipToAllies(ref int targetShipCrew, int wantedRemove, int minTarget,
        ref int allyOneCrew,
        int maxAllyOne, Airship allyTwoShip, ref int allyTwoCrew, int maxAllyTwo)
    {
        if (targetShipCrew < minTarget)
        {
            targetShipCrew = minTarget;
        }

        if (allyOneCrew + wantedRemove <= maxAllyOne)
        {
            allyOneCrew += wantedRemove;
            targetShipCrew -= wantedRemove;
        }
        else if (allyTwoShip != null)
        {
            // Use allyOne remain capacity to subtract wanted remove
            var allyOneRemainCapacity = maxAllyOne - allyOneCrew;
            var remainAfterSubtract = Mathf.Abs(wantedRemove - allyOneRemainCapacity);
            if (allyTwoCrew + remainAfterSubtract <= maxAllyTwo)
            {
                //set first ally to maximum
                allyOneCrew = maxAllyOne;
                //add crew points to second ally
                allyTwoCrew += remainAfterSubtract;
                targetShipCrew -= wantedRemove;
            }
        }
    }

    /// <summary>
    /// Mirrors the removal: takes wantedAmount from the first ally down to its minimum, then the
    /// rest from the second ally, and commits only when the whole amount is covered. Example:
    /// wantedAmount 4 with the first ally at 3 (minimum 1) takes 2 from it and 2 from the second
    /// ally.
    /// </summary>
    private void HandleMoveCrewFromAlliesToTargetShip(ref int targetShipCrew, int wantedAmount, int maxTarget,
        ref int allyOneCrew,
        int minAllyOne, Airship allyTwoShip, ref int allyTwoCrew, int minAllyTwo)
    {
        if (targetShipCrew > maxTarget)
        {
            targetShipCrew = maxTarget;
        }

        if (allyOneCrew - wantedAmount >= minAllyOne)
        {
            allyOneCrew -= wantedAmount;
            targetShipCrew += wantedAmount;
        }
        else if (allyTwoShip != null)
        {
            var allyOneRemainCapacity = allyOneCrew - minAllyOne;
            var remainAfterSubtract = Mathf.Abs(wantedAmount - allyOneRemainCapacity);
            if (allyTwoCrew - remainAfterSubtract >= minAllyTwo)
            {
                //set first ally to minimum
                allyOneCrew = minAllyOne;
                //take crew points from second ally
                allyTwoCrew -= remainAfterSubtract;
                targetShipCrew += wantedAmount;
            }
        }
    }


    /// <summary>
    /// Spreads a main-slider change across the ships. The gap between the slider and the tracked
    /// sum, capped at initialDiffCap, is shared out in passes over the present ships in the order
    /// second escort, first escort, flagship. Each ship takes its share, or only whatever room (or
    /// surplus over its minimum) it has left. The handles are re-synced afterwards, and the base
    /// update runs last.
    /// </summary>
    protected override void OnUpdateAmountData()
    {
        if (slider.value == tempSliderValue)
        {
            return;
        }

        var reduce = slider.value < tempSliderValue;
        
        // Capacities are filled here for ships whose InitShipCrewData hasn't set them.
        if (maxFlagCrew == 0)
        {
            maxFlagCrew = flagship.PerformanceSystem.TotalCrewCapacity;
        }

        if (posOne && maxPosOneCrew == 0)
        {
            maxPosOneCrew = posOne.PerformanceSystem.TotalCrewCapacity;
        }

        if (posTwo && maxPosTwoCrew == 0)
        {
            maxPosTwoCrew = posTwo.PerformanceSystem.TotalCrewCapacity;
        }

        var sum = SumAllShipSliderValue();
        var diff = Mathf.Abs((int)slider.value - sum);

        if (diff > initialDiffCap)
        {
            diff = initialDiffCap;
        }

        // Counts the flagship plus each present escort; the amount is split by this number.
        var numberOfAlly = 1;
        if (posOne != null)
        {
            numberOfAlly++;
        }

        if (posTwo != null)
        {
            numberOfAlly++;
        }

        var amount = diff;
        if (reduce)
        {
            if (flagCurrentCrew == minFlagCrew && posOneCurrentCrew == minPosOneCrew && posTwoCurrentCrew == minPosTwoCrew)
            {
                reduce = false;
            }

            if (Mathf.Abs(amount - slider.value) < minCapAmount)
            {
                amount = Mathf.Abs((int)slider.value - sum);
            }
        }
        else
        {
            if (flagCurrentCrew == maxFlagCrew && posOneCurrentCrew == maxPosOneCrew && posTwoCurrentCrew == maxPosTwoCrew)
            {
                reduce = true;
            }

            // Keeps the added amount from pushing the total past the main slider's maximum; for
            // example, sum 28, max 30 and amount 5 become amount 2.
            if (Mathf.Abs(amount + sum) > slider.maxValue)
            {
                amount = Mathf.Abs((int)slider.maxValue - sum);
            }
        }

        if (!reduce)
        {
            do
            {
                // Each ship's share per pass is floored when above 1 and raised to 1 when it is a
                // fraction below 1, so every pass makes progress. Example with both escorts:
                // amount 7 over 3 ships gives 2 each and leaves 1. The next pass gives ceil(0.33)
                // = 1, the second escort takes it, and the loop ends.
                var diffF = (float)amount / numberOfAlly;
                var finalDiff = diffF > 1 ? Mathf.FloorToInt(diffF) : Mathf.CeilToInt(diffF);

                if (posTwo != null)
                {
                    if (posTwoCurrentCrew + finalDiff <= maxPosTwoCrew)
                    {
                        posTwoCurrentCrew += finalDiff;
                        amount -= finalDiff;
                    }
                    else
                    {
                        // A ship without room for the full share takes only what fits, so amount
                        // drops by less than finalDiff.
                        var diffPosTwo = maxPosTwoCrew - posTwoCurrentCrew;
                        amount -= diffPosTwo;
                        posTwoCurrentCrew = maxPosTwoCrew;
                    }
                }

                if (posOne != null && amount > 0)
                {
                    if (posOneCurrentCrew + finalDiff <= maxPosOneCrew)
                    {
                        posOneCurrentCrew += finalDiff;
                        amount -= finalDiff;
                    }
                    else
                    {
                        var diffPosOne = maxPosOneCrew - posOneCurrentCrew;
                        amount -= diffPosOne;
                        posOneCurrentCrew = maxPosOneCrew;
                    }
                }

                if (flagCurrentCrew + finalDiff <= maxFlagCrew && amount > 0)
                {
                    flagCurrentCrew += finalDiff;
                    amount -= finalDiff;
                }
                else if (amount > 0)
                {
                    var diffFlag = maxFlagCrew - flagCurrentCrew;
                    amount -= diffFlag;
                    flagCurrentCrew = maxFlagCrew;
                }

                // The main slider stays locked while crew is distributed and is re-enabled after
                // the handles are synced.
                slider.interactable = false;
                // Stops once everything is placed or when the tracked total plus the rest would
                // exceed the slider maximum; this also ends the loop when every ship is full.
                if (amount <= 0 || StopIncreasingCrewConditions(amount))
                {
                    break;
                }
            } while (true);
        }
        else
        {
            do
            {
                slider.interactable = false;
                // Uses the same share rule as the increase loop, here removing crew down to each
                // ship's minimum.
                var diffF = (float)amount / numberOfAlly;
                var finalDiff = diffF > 1 ? Mathf.FloorToInt(diffF) : Mathf.CeilToInt(diffF);
                if (posTwo != null)
                {
                    if (posTwoCurrentCrew - finalDiff >= minPosTwoCrew)
                    {
                        posTwoCurrentCrew -= finalDiff;
                        amount -= finalDiff;
                    }
                    else
                    {
                        var diffPosTwo = posTwoCurrentCrew - minPosTwoCrew;
                        amount -= diffPosTwo;
                        posTwoCurrentCrew = minPosTwoCrew;
                    }
                }

                if (posOne != null && amount > 0)
                {
                    if (posOneCurrentCrew - finalDiff >= minPosOneCrew)
                    {
                        posOneCurrentCrew -= finalDiff;
                        amount -= finalDiff;
                    }
                    else
                    {
                        var diffPosOne = posOneCurrentCrew - minPosOneCrew;
                        amount -= diffPosOne;
                        posOneCurrentCrew = minPosOneCrew;
                    }
                }

                if (flagCurrentCrew - finalDiff >= minFlagCrew && amount > 0)
                {
                    flagCurrentCrew -= finalDiff;
                    amount -= finalDiff;
                }
                else if (amount > 0)
                {
                    var diffFlag = flagCurrentCrew - minFlagCrew;
                    amount -= diffFlag;
                    flagCurrentCrew = minFlagCrew;
                }

                // Nothing more can be taken once every ship is at its minimum.
                if (flagCurrentCrew == minFlagCrew && (posOne == null || posOneCurrentCrew == minPosOneCrew) &&
                    (posTwo == null || posTwoCurrentCrew == minPosTwoCrew))
                {
                    break;
                }
            } while (amount > 0 && !StopReducingCrewConditions(amount));
        }

        // Handles and their labels follow the new counts before the base class processes the main
        // slider change.
        UpdateAlliesSliderValue();
        UpdateFlagshipSliderValue();
        slider.interactable = true;
        base.OnUpdateAmountData();
    }

    /// <summary>
    /// True when taking the remaining crew would drop the total below minCapAmount, the crew the
    /// fleet had when the popup opened.
    /// </summary>
    private bool StopReducingCrewConditions(int remainingCrew)
    {
        //reduce 
            var truCrewAfterSub = flagCurrentCrew + posOneCurrentCrew + posTwoCurrentCrew;
            return truCrewAfterSub - remainingCrew < minCapAmount;
    }

    /// <summary>
    /// True when adding the remaining crew would push the total past the main slider's maximum, the
    /// fleet capacity.
    /// </summary>
    private bool StopIncreasingCrewConditions(int remainingCrew)
    {
        var truCrewAfterPlus = flagCurrentCrew + posOneCurrentCrew + posTwoCurrentCrew;
        return remainingCrew + truCrewAfterPlus > (int)slider.maxValue;
    }

    /// <summary>
    /// Puts the flagship handle at the flagship's crew and records that value, so
    /// OnFlagshipAmountChange sees no difference for this change.
    /// </summary>
    private void UpdateFlagshipSliderValue()
    {
        flagShipCrewSlider.value = flagCurrentCrew;
        tempFlagshipSliderVal = (int)flagShipCrewSlider.value;
        flagShipCrewAmountTxt.SetText(flagCurrentCrew.ToString());
    }

    /// <summary>
    /// Places escort handles at cumulative positions. The first escort's handle goes at flagship
    /// plus its own crew when a second escort follows, otherwise at the main slider's total; the
    /// second escort's handle always goes at the total.
    /// </summary>
    private void UpdateAlliesSliderValue()
    {
        if (posOne)
        {
            if (posTwo == null)
            {
                posOneShipCrewSlider.value = slider.value;
            }
            else
            {
                posOneShipCrewSlider.value = posOneCurrentCrew + flagCurrentCrew;
            }

            tempPosOneSliderVal = (int)posOneShipCrewSlider.value;
            posOneCrewAmountTxt.SetText(posOneCurrentCrew.ToString());
        }

        if (posTwo)
        {
            PosTwoShipCrewSlider.value = slider.value;
            tempPosTwoSliderVal = (int)PosTwoShipCrewSlider.value;
            posTwoCrewAmountTxt.SetText(posTwoCurrentCrew.ToString());
        }
    }
}
