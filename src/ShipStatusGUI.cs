/*
 * Builds a status panel for the player airship: a performance text block plus one collapsible
 * section per part type. Start creates the sections in enum order. UpdateGUI does nothing until
 * Start has run and the panel is active; after that it rebuilds every text from the airship's
 * movement, performance, resource and part systems. SetPlayerAirship must be called before the
 * first UpdateGUI. Each section header is coloured by VerifyPartTypeState from the power and
 * integrity of that type's parts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShipStatusGUI : MonoBehaviour
{

    public PartElementGUI PartElementPrefab;
    public Text shipPerformanceText;
    public Text shipPartText;
    public Transform ShipPartStatusContent;
    private Airship playerAirship;
    /// <summary>
    /// Keeps UpdateGUI from running until Start has built the section list.
    /// </summary>
    private bool isInit = false;

    /// <summary>
    /// Holds one section per PartTypes value, at the index equal to that value's integer.
    /// </summary>
    private List<PartElementGUI> partElements;
    void Start()
    {
        shipPerformanceText.text = "shipPerformanceText";
        shipPartText.supportRichText = true;
        shipPartText.text = "shipPartText";

        partElements = new List<PartElementGUI>();

        PartElementGUI partElement;
        // Enum.GetValues returns values in ascending order, and UpdateGUI indexes this list with
        // (int)_partType. The pairing therefore holds only while PartTypes values are consecutive
        // and start at 0.
        foreach (PartTypes _partType in System.Enum.GetValues(typeof(PartTypes)))
        {
            partElement = Instantiate(PartElementPrefab, ShipPartStatusContent).GetComponent<PartElementGUI>();
            partElement.HeaderText.text = _partType.ToString() + " parts";
            partElements.Add(partElement);
        }
        isInit = true;
    }

    public void ToggleVisibleUI()
    {
        // Flips the panel's active state; UpdateGUI returns early while it is inactive, so a
        // hidden panel builds no text.
        gameObject.SetActive(!gameObject.activeInHierarchy);
    }
    public void UpdateGUI()
    {
        // Requires SetPlayerAirship to have been called already, since playerAirship is
        // dereferenced right below.
        if (!gameObject.activeInHierarchy || !isInit)
            return;

        Vector3 shipLocalVelocity = playerAirship.MovementSystem.GetShipLocalVelocity();
        Vector3 shipLocalAngularVelocity = playerAirship.MovementSystem.GetShipLocalAngularVelocity();

        // Speeds go through convertMPStoKnot, so 10 m/s shows as 19 Knot.
        string textPerformance =
            "Current Speed :" + convertMPStoKnot(playerAirship.MovementSystem.GetMagnitude()) + "Knot. ";
        textPerformance += "/Maximum Speed : " + convertMPStoKnot(playerAirship.PerformanceSystem.GetMaxForwardSpeed()) + "Knot." + "\n";

        // The angular magnitude is in radians per second. Multiplying by Mathf.Rad2Deg converts it to
        // degrees.
        textPerformance += "Current Turn Speed : " + (playerAirship.MovementSystem.GetAngularMagnitude() * Mathf.Rad2Deg).ToString("F0") + "°/s²" + "\n";
        textPerformance += "Maximum Turn Speed : " + (playerAirship.PerformanceSystem.GetMaxTurn()).ToString("F0") + "°/s²." + "\n";
        // A local z velocity of exactly zero reports Backward, and an angular y of exactly zero
        // reports Port.
        textPerformance += "Current Direction : " + (shipLocalVelocity.z > 0f ? "Forward" : "Backward") + "\n";
        textPerformance += "Current Turn : " + (shipLocalAngularVelocity.y > 0f ? "Starboard" : "Port") + "\n";
        // Heading comes from the world-space rigidbody velocity, not from the local velocity used
        // above.
        textPerformance += "Current Heading : " + convertVelocityToHeading(playerAirship.ShipRigidbody.velocity) + "\n";



        textPerformance += ("Power :" + playerAirship.ResourceSystem.GetCurrentPower()) + "/" + (playerAirship.PerformanceSystem.GetTotalPowerStorage()) + "\n";
        textPerformance += "Power Generation :" + (playerAirship.PerformanceSystem.GetCurrentPowerRefill()) + "/s" + "\n";
        textPerformance += "Officer Morale/Total Morale/" + "Morale Generation Speed" + "\n";
        textPerformance += ("Current Ammo :" + playerAirship.ResourceSystem.GetCurrentAmmo()) + "/" + (playerAirship.PerformanceSystem.GetTotalAmmoStorage()) + "\n";
        textPerformance += "Ammo Generation :" + (playerAirship.PerformanceSystem.GetCurrentAmmoGeneration()) + "/s" + "\n";
        textPerformance += "Current Integrity/Total Integrity" + "\n";




        shipPerformanceText.text = textPerformance;

        string partText = "";
        // The switch resets this for every type. The Utility case leaves an empty list, so its
        // header colour comes from the empty-list path in VerifyPartTypeState.
        List<GenericPart> parts = new List<GenericPart>();

        foreach (PartTypes _partType in System.Enum.GetValues(typeof(PartTypes)))
        {
            // Cleared for each type because the assignment after the switch writes partText to
            // every section, expanded or not. A collapsed section therefore ends with empty
            // content.
            partText = "";
            switch (_partType)
            {
                case PartTypes.Weapon:
                    parts = playerAirship.PartSystem.GetWeaponParts().Cast<GenericPart>().ToList();
                    // Part text is built only for expanded sections, but the header colour below
                    // is computed for every type.
                    if (partElements[(int)_partType].IsExpand())
                    {
                        foreach (WeaponPart weapon in playerAirship.PartSystem.GetWeaponParts())
                        {
                            partText += GetStringGenericPart(weapon);
                            partText += "Firing State : " + weapon.GetFiringState() + "\n";
                            partText += "\n";
                        }
                        partElements[(int)_partType].ContentText.text = partText;
                    }
                    break;

                case PartTypes.PowerPlant:
                    parts = playerAirship.PartSystem.GetPowerPlantParts().Cast<GenericPart>().ToList();
                    if (partElements[(int)_partType].IsExpand())
                    {
                        foreach (PowerPlantPart powerPlant in playerAirship.PartSystem.GetPowerPlantParts())
                        {
                            partText += GetStringGenericPart(powerPlant);
                            partText += "Power Stored : ??? %\n";
                            // A part at 0 integrity shows +0 generation; any other part shows its
                            // BasePowerGeneration.
                            partText += "Power Generation : +" + (powerPlant.IntegrityPercentage > 0 ? powerPlant.BasePowerGeneration : 0) + "/s" + "\n";
                            partText += "\n";
                        }
                    }
                    break;

                case PartTypes.Engine:
                    parts = playerAirship.PartSystem.GetEngineParts().Cast<GenericPart>().ToList();
                    if (partElements[(int)_partType].IsExpand())
                    {
                        foreach (EnginePart engine in playerAirship.PartSystem.GetEngineParts())
                        {
                            partText += GetStringGenericPart(engine);
                            partText += "\n";
                        }
                    }

                    break;

                case PartTypes.Protection:
                    parts = playerAirship.PartSystem.GetProtectionParts().Cast<GenericPart>().ToList();
                    if (partElements[(int)_partType].IsExpand())
                    {
                        foreach (ProtectionPart protection in playerAirship.PartSystem.GetProtectionParts())
                        {
                            partText += GetStringGenericPart(protection);
                            partText += "\n";
                        }
                    }
                    break;

                case PartTypes.Command:
                    parts = playerAirship.PartSystem.GetCommandParts().Cast<GenericPart>().ToList();
                    if (partElements[(int)_partType].IsExpand())
                    {
                        foreach (CommandPart command in playerAirship.PartSystem.GetCommandParts())
                        {
                            partText += GetStringGenericPart(command);
                            partText += "Officer name : Dude\n";
                            partText += "\n";
                        }
                    }
                    break;

                case PartTypes.Storage:
                    parts = playerAirship.PartSystem.GetStorageParts().Cast<GenericPart>().ToList();
                    if (partElements[(int)_partType].IsExpand())
                    {
                        foreach (StoragePart storage in playerAirship.PartSystem.GetStorageParts())
                        {
                            partText += GetStringGenericPart(storage);
                        }
                    }
                    break;
                // Utility has no parts to read, so it shows "None" and passes an empty list on for
                // colouring.
                case PartTypes.Utility:
                    parts = new List<GenericPart>();
                    partText = "None";
                    break;
            }

            Color headerColor = VerifyPartTypeState(parts);
            partElements[(int)_partType].HeaderText.color = headerColor;
            partElements[(int)_partType].ContentText.text = partText;
        }
    }

    public void SetPlayerAirship(Airship airship)
    {
        playerAirship = airship;
    }

    /// <summary>
    /// Converts metres per second to whole km/h, for example 10 m/s × 3.6 = 36.
    /// </summary>
    int convertMPStoKMH(float magnitude)
    {
        return System.Convert.ToInt32(magnitude * 3.6f);
    }

    /// <summary>
    /// Multiplies by 1.9 and rounds with Convert.ToInt32, which sends halves to the nearest even
    /// number; 10 m/s gives 19.
    /// </summary>
    int convertMPStoKnot(float magnitude)
    {
        return System.Convert.ToInt32(magnitude * 1.9f);
    }

    private string GetStringGenericPart(GenericPart part)
    {
        string text = "";
        text += "Part : " + part.Name + "\n";
        text += "Integrity : " + part.IntegrityPercentage + "%" + "\n";
        text += "Power : " + ((part.IsPowered) ? "Powered" : "No Power") + "\n";
        // Status reflects whether the part's GameObject is active in the hierarchy, not its
        // integrity.
        text += "Status : " + ((part.gameObject.activeInHierarchy) ? "Active" : "Inactive") + "\n";
        return text;
    }

    /// <summary>
    /// Power outranks damage: any unpowered part decides the colour before integrity is looked at.
    /// Example: three powered parts at 100, 50 and 0 integrity count 2 damaged and 1 destroyed,
    /// giving orange. All at 0 gives red, and all at 100 gives green.
    /// </summary>
    private Color VerifyPartTypeState(List<GenericPart> parts)
    {

        List<GenericPart> noPowerParts = parts.FindAll((GenericPart m) => m.IsPowered == false);
        int powerLoss = noPowerParts.Count;
        // Returns black when every part lacks power and gray when only some do.
        if (powerLoss > 0)
        {
            if (powerLoss == parts.Count)
            {
                return Color.black; // black = no power at all
            }
            return Color.gray; // gray = partly lost power
        }

        int noHealthPartNum = 0;
        int damgePartNum = 0;

        foreach (GenericPart part in parts)
        {
            if (part.IntegrityPercentage < 100)
                damgePartNum++;
            if (part.IntegrityPercentage == 0)
                noHealthPartNum++;
        }

        // An empty list also lands here, since 0 destroyed equals a count of 0, so a type with no
        // parts shows red.
        if (noHealthPartNum == parts.Count)
        { // Color.red all part have been destroyed
            return Color.red;
        }
        else if (damgePartNum > 0)
        {
            if (noHealthPartNum == 0)
                // Color.yellow = partly damaged the module
                return Color.yellow;
            else
                //Orange = partly destroyed
                return new Color(1f, 0.65f, 0f);
        }
        return Color.green;
    }

    /// <summary>
    /// Treats +z as north and +x as east and splits the plane into eight 45° sectors using
    /// tan(22.5°).
    /// </summary>
    private string convertVelocityToHeading(Vector3 velocity)
    {
        const float sectorRatio = 0.41421356f; // tan(22.5°), half of a 45° compass sector
        // In the north half, z must exceed |x|·0.414. For (1,0,3), 3 > 0.414, and then 1 < 3·0.414
        // ≈ 1.24, so the result is N. For (2,0,3), 2 is not below 1.24 and x > 0, so the result is
        // NE.
        if (velocity.z > Mathf.Abs(velocity.x) * sectorRatio)
        {
            if (Mathf.Abs(velocity.x) < velocity.z * sectorRatio)
                return "N";
            else if (velocity.x > 0)
                return "NE";
            else if (velocity.x < 0)
                return "NW";

        }
        else if (velocity.z < -Mathf.Abs(velocity.x) * sectorRatio)
        {
            if (Mathf.Abs(velocity.x) < -velocity.z * sectorRatio)
                return "S";
            else if (velocity.x > 0)
                return "SE";
            else if (velocity.x < 0)
                return "SW";
        }
        else
        {
            // Reached for mostly sideways motion. A zero vector has x = 0, matches none of the
            // branches and returns Idle.
            if (velocity.x > 0)
                return "E";
            else if (velocity.x < 0)
                return "W";
        }
        return "Idle";
    }
}
