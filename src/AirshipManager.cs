/*
 * Keeps the list of airship prefabs, indexes them by prefab id, and spawns configured copies from
 * ship data. Awake sets the static Inst, letting the newest instance replace any earlier one, and
 * builds the id-to-index dictionary that the lookup and spawn methods rely on. Spawning resolves a
 * frame id to a prefab id, clones that prefab at the origin, then applies material variation, two
 * tint colours and an optional emblem.
 */
using System.Collections.Generic;
using UnityEngine;

public class AirshipManager : MonoBehaviour
{
    public static AirshipManager Inst;

    [SerializeField] private List<Airship> airships;

    [Header("Airship Behavior states")]
    public AirshipState battleState;
    public AirshipState orbitConversationState;
    public AirshipState cruiseState;
    public AirshipState escortCruiseState;
    public AirshipState surrenderedState;
    public AirshipState directPatrolState;
    public AirshipState idleState;

    [Header("Parasite Behavior states")]
    public ParasiteDefaultState parasiteDefaultState;

    // Store airship prefab names (like xA1) and its position in airShip list.
    private Dictionary<string, int> airshipsPrefabName;

    private void Awake()
    {
        Inst = this;
        InitData();
    }

    private void InitData()
    {
        airshipsPrefabName = new Dictionary<string, int>();
        for (int i = 0; i < airships.Count; i++)
        {
            // Dictionary.Add throws if two prefabs share a PrefabId, so ids in the list must be
            // unique.
            airshipsPrefabName.Add(airships[i].PrefabId, i);
        }
    }

    public Airship GetAirshipByPrefabsId(string prefabsId)
    {
        // Unknown ids return null rather than throwing.
        if (airshipsPrefabName.ContainsKey(prefabsId))
        {
            return airships[airshipsPrefabName[prefabsId]];
        }
        return null;
    }

    public int GetShipCount()
    {
        return airships.Count;
    }

    public ShipData GetShipDataByShipId(int shipId)
    {
        // shipId is used directly as an index into the default ship data, so it must be within its
        // range.
        return ShipDefaultDataManager.Inst.Ships[shipId];
    }

        public Airship InstantiateAirship(ShipData shipData, Color emblemColor = default(Color), string emblemId = "", bool isInstantiateForPreview = false, bool keepMaterialVariation = false)
    {
        // Forwards the ship data's frame id and both colours to the frame-id overload.
        return InstantiateAirship(shipData.FrameId, shipData.ShipColor1, shipData.ShipColor2, emblemColor, emblemId, isInstantiateForPreview, keepMaterialVariation);
    }

    public Airship InstantiateAirship(int frameID, Color shipColor, Color shipColor2, Color emblemColor = default(Color), string emblemId = "", bool isInstantiateForPreview = false, bool keepMaterialVariation = false)
    {
        string prefabsId = AirframesManager.Inst.GetPrefabsidByID(frameID);

        Airship fleetRef = Instantiate<Airship>(GetAirshipByPrefabsId(prefabsId));

        fleetRef.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);

        if (fleetRef.airshipMaterial != null)
        {
            // The variant asset is looked up by prefab id under Resources; Resources.Load returns
            // null when nothing exists at that path. keepMaterialVariation is passed negated
            // below.
            AirshipMaterialVariationData variationData = Resources.Load<AirshipMaterialVariationData>($"AirshipMaterialVariant/{prefabsId}");

            fleetRef.airshipMaterial.InitMaterialVariantInstance(variationData, AirframesManager.Inst.GetMaterialByID(frameID),!keepMaterialVariation, isInstantiateForPreview);
            fleetRef.airshipMaterial.SetTint1Color(shipColor);
            fleetRef.airshipMaterial.SetTint2Color(shipColor2);

            // The emblem is applied only when an emblem id is given, so emblemColor is otherwise
            // unused.
            if (!string.IsNullOrEmpty(emblemId))
            {
                fleetRef.airshipMaterial.SetEmblemTex(IconSpriteManager.Inst.GetEmblemTexture(emblemId), emblemColor);
            }
        }

        return fleetRef;
    }
}
