/*
 * Shows the player ship's speed in knots every frame and feeds its current acceleration to an
 * animator float named AccelRatio.
 */
using UnityEngine;
using UnityEngine.UI;

public class TravelShipStatus : MonoBehaviour
{
    [SerializeField] Text speedText;
    [SerializeField] Animator accelAnimController;
    private Airship playerShip;

    // Start is called before the first frame update
    void Start()
    {
        playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
        // Keeps the animator's state while the object is disabled, so the indicator resumes where
        // it was when re-enabled.
        accelAnimController.keepAnimatorControllerStateOnDisable = true;
    }

    // Update is called once per frame
    void Update()
    {
        speedText.text = convertMPStoKnot(playerShip.MovementSystem.GetMagnitude()) + " knot";
        UpdateAccelIndicator();
    }

    private void UpdateAccelIndicator()
    {
        accelAnimController.SetFloat("AccelRatio", playerShip.MovementSystem.GetCurrentAcceleration());
    }

    /// <summary>
    /// Uses the same 1.9 factor as the status panel, so 10 m/s reads 19 knot.
    /// </summary>
    int convertMPStoKnot(float magnitude)
    {
        return System.Convert.ToInt32(magnitude * 1.9f);
    }
}
