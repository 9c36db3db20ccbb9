/*
 * Each frame in the BATTLE scene, puts this object at the player ship and turns PointerObject
 * toward GetEnemyShip(0), when both the airship and that enemy exist.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BattleCameraReference : MonoBehaviour
{
    public Transform PointerObject;
    
    void Start()
    {
        
    }

    void Update()
    {
        var enemyShipObject = GameManager.inst.GetEnemyShip(0);
        if(PlayerManager.Inst.Airship!=null&&enemyShipObject!=null)
        if (SceneManager.GetActiveScene().name == "BATTLE")
        {
            transform.position = PlayerManager.Inst.Airship.GetPlayerShip().Position();
            PointerObject.LookAt( enemyShipObject.transform.position);
        }
    }
}
