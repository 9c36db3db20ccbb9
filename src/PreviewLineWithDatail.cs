/*
 * Draws a route preview as stacked UI bars along a direction, showing how far fuel, then supply
 * crates, then morale will carry the ship, and where it runs out. Each setup method rotates the
 * pivot to the direction and turns stock amounts into travel distances. It then sets each bar's
 * height as a fraction of the full preview length, so the bars end at cumulative points. The
 * private helpers place icons at those points, drawing extra crate icons from a pool that grows on
 * demand. Only the supply-and-morale setup refreshes currentMorale, which the morale icon helper
 * reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreviewLineWithDatail : MonoBehaviour
{
    // Line
    public Transform linePivot;

    public RectTransform outOfMoraleLine;

    /// <summary>
    /// In the supply-and-morale preview the heights are cumulative from the start: the supply bar
    /// ends where fuel runs out, the crate bar where crates run out, and the morale bar where
    /// morale runs out; every bar takes its width from outOfMoraleLine.
    /// </summary>
    public RectTransform consumeMoraleLine;
    public RectTransform consumeSupplyCrateLine;
    public RectTransform consumeSupplyLine;

    // Icon 1st one is the last and others are followed
    public GameObject firstSupplyCrateIcon;
    public GameObject continueSupplyCrateIconTemplate;
    /// <summary>
    /// Pool of crate icons after the first; SetContinueSupplyCrate grows it to the needed count and
    /// hides surplus entries instead of destroying them.
    /// </summary>
    public List<GameObject> continueSupplyCrateIconList;
    public GameObject moraleIcon;

    public GameObject outOfMoraleIcon;
    public GameObject IconGrp;

    private int currentSupplyCrate;
    /// <summary>
    /// Cached resource values from the last supply-and-morale setup; SetMoraleIcon reads
    /// currentMorale.
    /// </summary>
    private float currentMorale;

    private void Awake()
    {
        // Makes sure the pool exists before SetContinueSupplyCrate reads its Count.
        if (continueSupplyCrateIconList == null)
        {
            continueSupplyCrateIconList = new List<GameObject>();
        }
    }

    public void SetupPreviewLineWithDetail(float distanceM, Vector3 lineDirection, float sizeDeltaYFromDistance, float iconScaleFactor)
    {
        // Keeps the pivot's forward axis on +Z and turns its up axis toward lineDirection, so the
        // pivot's local Y follows the route.
        linePivot.localRotation = Quaternion.LookRotation(new Vector3(0, 0, 1), lineDirection);


        float CruisingCost = PlayerManager.Inst.Airship.CruisingProcesser.GetCruisingCost();

        // Since the cost is subtracted here, the later test remainingFleetFuel > CruisingCost
        // holds only when current fuel exceeds twice the cruising cost.
        float remainingFleetFuel = PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel - CruisingCost;
        float distanceToReceiveMoraleCuzOfFuel = 0;


        // Fills distanceToReceiveMoraleCuzOfFuel with the distance the fuel covers; when that is
        // zero or less, nothing below runs and the bars keep their previous sizes.
        WorldMap.GetCruisingFuelETAWithDistanceCoverage(distanceM, out distanceToReceiveMoraleCuzOfFuel);
        
        if (distanceToReceiveMoraleCuzOfFuel >0)
        {
            if (distanceM <= distanceToReceiveMoraleCuzOfFuel)
            {
                // The route is within fuel reach, so only the crate bar is drawn, at full length,
                // with the crate icon at the route's end when fuel allows.
                consumeSupplyLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, 0);
                consumeSupplyCrateLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistance);
                consumeMoraleLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, 0);
                outOfMoraleLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, 0);


                 SetSupplyCrateIcon(lineDirection, sizeDeltaYFromDistance, iconScaleFactor, (remainingFleetFuel > CruisingCost));

            }
            else
            {
                // Fraction of the route the fuel covers, e.g. 300 / 1200 = 0.25, which ends the
                // crate bar and places the crate icon a quarter of the way along.
                float percenEnoughFleetFuel = distanceToReceiveMoraleCuzOfFuel / distanceM;
         

                consumeSupplyLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, 0);

                if (remainingFleetFuel > CruisingCost)
                {
                    consumeSupplyCrateLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistance * (percenEnoughFleetFuel));
                }
                else
                {
                    consumeSupplyCrateLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, 0);
                }
              

                consumeMoraleLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, 0);
                outOfMoraleLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistance);

                SetSupplyCrateIcon(lineDirection, sizeDeltaYFromDistance * (percenEnoughFleetFuel), iconScaleFactor, (remainingFleetFuel > CruisingCost));


                moraleIcon.SetActive(false);
                outOfMoraleIcon.SetActive(false);

            }

        }

       
    }

    public void SetupPreviewLineWithDetailWithSupplyAndMorale(float distanceM, Vector3 lineDirection, float sizeDeltaYFromDistane, float iconScaleFactor)
    {
        linePivot.localRotation = Quaternion.LookRotation(new Vector3(0, 0, 1), lineDirection);

        // Speed is fixed at 190 in simulation; every distance below scales linearly with it.
        float cpsSpeedMpsSec = PlayerManager.Inst.isSimulation ? 190 : (PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.FinalForwardPropulsion);
        float consumeSupplyHour = PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.GetSupplyConsumePerHour();

        // fuel consume
        float cruisingCost = PlayerManager.Inst.Airship.CruisingProcesser.TotalFleetFuelConsumption;
        int minutes = ServerTime.Inst.GetEraDateTime().Minute;
        // Deducts the fuel already burnt in the current hour, e.g. a cost of 60 per hour at minute
        // 15 removes 15; the result is clamped at zero below.
        float currentFleetFuel = PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel - ((cruisingCost / 60f) * minutes);
        if (currentFleetFuel < 0)
        {
            currentFleetFuel = 0;
        }

        currentSupplyCrate = PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.GetSupplyCrateAmount();
        float supplyPerCrate = PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.SupplyPerCrate;

        currentMorale = PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.GetCurrentMorale();

        // Each resource is turned into distance as amount / its consumption per hour * speed, e.g.
        // 50 / 10 * 190 = 950.
        float distanceMostShipCanTravelFromFuel = (currentFleetFuel / cruisingCost) * cpsSpeedMpsSec;
        // One crate's supply as a distance; this is the spacing between extra crate icons.
        float distanceFromOneCrate = (supplyPerCrate / consumeSupplyHour)  * cpsSpeedMpsSec;
        float maxDustanceWithSupplyAll = currentSupplyCrate * supplyPerCrate / (consumeSupplyHour)* cpsSpeedMpsSec;
        // Morale is divided by the supply rate, so it lasts as long as the same amount of supply
        // would.
        float distanceFromMorale = (currentMorale / consumeSupplyHour) * cpsSpeedMpsSec;
     
        // Case 1: fuel alone reaches the target, so only the supply bar shows, at full length, and
        // every icon is hidden.
        if (distanceMostShipCanTravelFromFuel > 0 && distanceM <= distanceMostShipCanTravelFromFuel)
        {
            consumeSupplyLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistane);
            consumeSupplyCrateLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, 0);
            consumeMoraleLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, 0);
            outOfMoraleLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, 0);

            firstSupplyCrateIcon.SetActive(false);
            SetContinueSupplyCrate(0, Vector3.zero, 0, 0, 0);
            moraleIcon.SetActive(false);
            outOfMoraleIcon.SetActive(false);
        }
        else if (maxDustanceWithSupplyAll > 0 && distanceM <= distanceMostShipCanTravelFromFuel + maxDustanceWithSupplyAll)
        {

            // Case 2: crates are needed. The first crate icon goes where the fuel runs out, and
            // the crate bar spans the whole route.
            float distanceWithFuelPercent = distanceMostShipCanTravelFromFuel / (distanceM);
      

            consumeSupplyLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistane * (distanceWithFuelPercent));
            consumeSupplyCrateLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistane);
            consumeMoraleLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, 0);
            outOfMoraleLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, 0);

            SetSupplyCrateIcon(lineDirection, sizeDeltaYFromDistane * (distanceWithFuelPercent), iconScaleFactor, true);

            // Counts crates opened after the first. With route 1000, fuel 400 and one crate 250,
            // floor(600 / 250) = 2 extra icons at 650 and 900, each scaled by
            // sizeDeltaYFromDistane / distanceM.
            int ableToTravelCount = Mathf.FloorToInt((distanceM - distanceMostShipCanTravelFromFuel) / distanceFromOneCrate);
            SetContinueSupplyCrate(ableToTravelCount, lineDirection, sizeDeltaYFromDistane * (distanceWithFuelPercent), sizeDeltaYFromDistane * (distanceFromOneCrate / distanceM), iconScaleFactor);

            moraleIcon.SetActive(false);
            outOfMoraleIcon.SetActive(false);

        }
        else if (distanceFromMorale > 0 && distanceM <= distanceMostShipCanTravelFromFuel + maxDustanceWithSupplyAll + distanceFromMorale)
        {
            // Case 3: crates run out before the target but morale covers the rest, so the bars end
            // at the fuel and crate boundaries and the morale bar spans the route.
            float distanceWithFuelPercent = distanceMostShipCanTravelFromFuel / (distanceM);
            float distanceFromSupplyCratePercent = maxDustanceWithSupplyAll / (distanceM);

            consumeSupplyLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistane * (distanceWithFuelPercent));
            consumeSupplyCrateLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistane * (distanceWithFuelPercent+ distanceFromSupplyCratePercent));
            consumeMoraleLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistane);
            outOfMoraleLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, 0);

            SetSupplyCrateIcon(lineDirection, sizeDeltaYFromDistane * (distanceWithFuelPercent), iconScaleFactor, true);

            
            // Every crate but the first gets an extra icon, because SetSupplyCrateIcon draws the
            // first.
            SetContinueSupplyCrate(currentSupplyCrate - 1, lineDirection, sizeDeltaYFromDistane * (distanceWithFuelPercent), sizeDeltaYFromDistane * (distanceFromOneCrate / distanceM), iconScaleFactor);
            // The morale icon marks the point where the crates run out.
            SetMoraleIcon(lineDirection, sizeDeltaYFromDistane * (distanceWithFuelPercent + distanceFromSupplyCratePercent), iconScaleFactor);
            outOfMoraleIcon.SetActive(false);

        }
        else
        {
            // Case 4: even morale falls short, so outOfMoraleLine spans the route and the
            // out-of-morale icon marks where morale ends.
            float distanceWithFuelPercent = distanceMostShipCanTravelFromFuel / (distanceM);
            float distanceFromSupplyCratePercent = maxDustanceWithSupplyAll / (distanceM);
            float distanceFromMoralePercent = distanceFromMorale / (distanceM);

            consumeSupplyLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistane * (distanceWithFuelPercent));
            consumeSupplyCrateLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistane * (distanceWithFuelPercent + distanceFromSupplyCratePercent));
            consumeMoraleLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistane * (distanceWithFuelPercent + distanceFromSupplyCratePercent + distanceFromMoralePercent));
            outOfMoraleLine.sizeDelta = new Vector2(outOfMoraleLine.sizeDelta.x, sizeDeltaYFromDistane);

            SetSupplyCrateIcon(lineDirection, sizeDeltaYFromDistane * (distanceWithFuelPercent), iconScaleFactor, true);

            SetContinueSupplyCrate(currentSupplyCrate - 1, lineDirection, sizeDeltaYFromDistane * (distanceWithFuelPercent), sizeDeltaYFromDistane * (distanceFromOneCrate / distanceM), iconScaleFactor);
            SetMoraleIcon(lineDirection, sizeDeltaYFromDistane * (distanceWithFuelPercent + distanceFromSupplyCratePercent), iconScaleFactor);
            SetOutOfMoraleIcon(lineDirection, sizeDeltaYFromDistane * (distanceWithFuelPercent + distanceFromSupplyCratePercent + distanceFromMoralePercent), iconScaleFactor);

        }

    
    }

  

    /// <summary>
    /// Places the first crate icon at distane along the normalized direction in local space, or
    /// hides it when enoughFuel is false.
    /// </summary>
    private void SetSupplyCrateIcon(Vector3 lineDirection, float distane, float iconScaleFactor, bool enoughFuel)
    {
        if (enoughFuel)
        {
            firstSupplyCrateIcon.SetActive(true);
            firstSupplyCrateIcon.transform.localPosition = lineDirection.normalized * (distane);
        }
        else
        {
            firstSupplyCrateIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Shows Amount pooled icons. Icon i sits at distaneStart + distaneCont * (i + 1), so the first
    /// extra icon lands one spacing past the first crate icon.
    /// </summary>
    private void SetContinueSupplyCrate(int Amount, Vector3 lineDirection, float distaneStart,  float distaneCont, float iconScaleFactor)
    {
        if (Amount > 0)
        {
            // The pool grows only by the shortfall; existing entries are reused.
            int amountToexpand = Amount - continueSupplyCrateIconList.Count;
            if (amountToexpand > 0)
            {
                for (int i = 0; i < amountToexpand; i++)
                {
                    GameObject newGo = Instantiate(continueSupplyCrateIconTemplate);

                    // Passing false keeps the template's local transform relative to IconGrp
                    // instead of its world placement.
                    newGo.transform.SetParent(IconGrp.transform, false);
                    
                    continueSupplyCrateIconList.Add(newGo);
                    // New icons start hidden and are shown by the loop below if they fall within
                    // Amount.
                    newGo.SetActive(false);
                }
            }

            for (int i = 0; i < continueSupplyCrateIconList.Count; i++)
            {
                if (i < Amount)
                {
                    continueSupplyCrateIconList[i].SetActive(true);
                    continueSupplyCrateIconList[i].transform.localPosition = lineDirection.normalized * (distaneStart + (distaneCont*(i+1))) ;

                }
                else
                {
                    continueSupplyCrateIconList[i].SetActive(false);
                }

            }
        }
        else
        {
            // Zero or a negative Amount hides the whole pool.
            foreach (var item in continueSupplyCrateIconList)
            {
                item.SetActive(false);
            }
        }
    }

    private void SetMoraleIcon(Vector3 lineDirection, float distane, float iconScaleFactor)
    {
        // Uses currentMorale from the last supply-and-morale setup; with no morale or a
        // non-positive distance the icon is hidden.
        if (currentMorale > 0 && distane > 0)
        {
            moraleIcon.SetActive(true);
            moraleIcon.transform.localPosition = lineDirection.normalized * (distane);
        }
        else
        {
            moraleIcon.SetActive(false);
        }
    }


    private void SetOutOfMoraleIcon(Vector3 lineDirection, float distane, float iconScaleFactor)
    {
        // Both branches show the icon; for a non-positive distance it stays at its last position.
        if (distane > 0)
        {
            outOfMoraleIcon.SetActive(true);
            outOfMoraleIcon.transform.localPosition = lineDirection.normalized * (distane);
        }
        else
        {
            outOfMoraleIcon.SetActive(true);
        }
    }
}
