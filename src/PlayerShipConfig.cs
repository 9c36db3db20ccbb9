/*
 * Sets up a one-on-one test airspace. On start it spawns a red enemy airship through
 * AirshipManager and gives it the black faction, enemy AI control and the battle state. Each frame
 * it looks for the first child of the object tagged WhiteFaction. Once that airship appears, it
 * gets a default state and the enemy as its target, both ships are reset to fixed spots, and the
 * enemy targets the player in turn. This setup runs once, because the cached airship is non-null
 * from then on.
 */
using UnityEngine;

public class PlayerShipConfig : MonoBehaviour
{
    public float radius = 360f;

    GameObject playerContainer;
    Airship currentAirship;
    public Airship engagedTarget;
    public PluggableAI.State defaultState;

    // Start is called before the first frame update
    void Start()
    {
        // The tag lookup happens only once, so a container that appears later is never found.
        playerContainer = GameObject.FindGameObjectWithTag("WhiteFaction");

        InitAirspace();
    }

    // Update is called once per frame
    void Update()
    {
        GameObject shipObject = playerContainer != null && playerContainer.transform.childCount > 0 ? playerContainer.transform.GetChild(0).gameObject : null;
        
        if (currentAirship == null && shipObject != null)
        {
            currentAirship = shipObject.GetComponent<Airship>();
            currentAirship.StateController.SetCurrentState(defaultState);
            currentAirship.StateController.SetEngagedTarget(engagedTarget);
            ResetAllAirShips(currentAirship);

            // The two ships are linked only after both exist and have been placed.
            engagedTarget.CreateMasterCollide();
            engagedTarget.StateController.SetEngagedTarget(currentAirship);
        }
    }

    void FixedUpdate()
    {
    }

    void InitAirspace()
    {
        ShipData enemyShipData = new ShipData();
        enemyShipData.FrameId = 1;
        enemyShipData.ShipName = "Test";
        enemyShipData.ShipColor1 = Color.red;
        enemyShipData.ShipColor2 = Color.red;
        // The enemy exists before any player ship is found, so Update can hand it to the player as
        // its target.
        engagedTarget = AirshipManager.Inst.InstantiateAirship(enemyShipData, default(Color), "", false, false);
        engagedTarget.name = "EnemyShip0";
        engagedTarget.tag = "BlackFaction";
        engagedTarget.SetColliderLayer(LayerMask.NameToLayer("BlackAirShip"));
        engagedTarget.NavData.SetShipFaction(Faction.BlackFaction);
        engagedTarget.NavData.SetIsPlayer(false);
        engagedTarget.Init(0);
        engagedTarget.StateController.SetAirshipState(AirshipManager.Inst.battleState);
        engagedTarget.controlMode = AirshipControlMode.EnemyAI;
        engagedTarget.gameObject.AddComponent<MoveAbleObject>();
    }

    void ResetAllAirShips(Airship airship)
    {
        // The enemy starts radius units along +X (360 by default). The player sits at the origin,
        // turned 60 degrees about Y.
        engagedTarget.transform.position = new Vector3(radius, 0f, 0f);
        engagedTarget.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        engagedTarget.ResetAirShip();

        airship.transform.position = Vector3.zero;
        airship.transform.rotation = Quaternion.Euler(0f, 60f, 0f);
    }
}
