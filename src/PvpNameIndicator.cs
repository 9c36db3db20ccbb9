/*
 * Keeps a player's name plate over their airship on a screen-space canvas. Init stores the ship
 * and the parent canvas, then writes the player and ship names and picks the team colour and
 * sprite. Each frame, Update projects two world points: the ship itself and a point raised by
 * offset1. It places the plate at whichever is higher on the canvas, the raised point or offset2
 * above the ship. The plate is hidden through its canvas group while the ship is behind the
 * camera.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PvpNameIndicator : MonoBehaviour
{
    [SerializeField][Header("Setup")]
    RectTransform rt;
    [SerializeField] TextMeshProUGUI nameText;
    [SerializeField] Image factionImage;
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] Sprite[] factionSprites;
    [SerializeField] Color[] factionColors;
    [SerializeField] float offset1 = 14;
    [SerializeField] float offset2 = 150; // height name plat above ship name

    PVPAirship pvpAirship;

    [HideInInspector] public Airship ownerAirship;
    RectTransform parentCanvasRt;

    [SerializeField][Header("Debug")] bool isInit;

    public void Init(PVPAirship in_ownerAirship, RectTransform in_parentCanvasRt)
    {
        this.pvpAirship = in_ownerAirship;
        this.ownerAirship = pvpAirship.Airship;
        this.parentCanvasRt = in_parentCanvasRt;

        this.isInit = true;

        // The player name is shown larger above the localized ship name. TeamIndex indexes both
        // arrays, so each array needs an entry for every team.
        nameText.text = $"<size=36><color=#ffffff>{in_ownerAirship.PlayerName}</size></color>\n{LocalizationManager.Inst.GetLocalizedValue(in_ownerAirship.Airship.ShipName)}";
        nameText.color = factionColors[((int)in_ownerAirship.TeamIndex)];
        factionImage.sprite = factionSprites[((int)in_ownerAirship.TeamIndex)];
    }

    private void Update()
    {
        if (this.isInit == false)
        {
            return;
        }
        if (this.pvpAirship == false)   
        {
            return;
        }

        Vector3 shootPoint = this.pvpAirship.Airship.transform.position;

        Vector3 uiWorldPointShip = this.pvpAirship.Airship.transform.position;
        uiWorldPointShip.y += this.offset1;

        // A positive camera-space z means the ship is in front of the camera. Points behind it
        // would project to misleading canvas positions.
        if (CameraManager.Inst.MainCamera.transform.InverseTransformPoint(shootPoint).z > 0)
        {
            this.canvasGroup.alpha = 1;

            var targetPositionShip = BaseFloatingText.WorldToCanvasPosition(this.parentCanvasRt, CameraManager.Inst.MainCamera, shootPoint);
            var targetPositionUi = BaseFloatingText.WorldToCanvasPosition(this.parentCanvasRt, CameraManager.Inst.MainCamera, uiWorldPointShip);
            // Example: the ship projects to y 100, the raised point to 180, and offset2 is 150, so
            // y becomes 250. The plate keeps at least offset2 of clearance even when the raised
            // point projects close to the ship.
            targetPositionUi.y = Mathf.Max(targetPositionShip.y + this.offset2, targetPositionUi.y);

            this.rt.anchoredPosition = targetPositionUi;
        }
        else
        {
            this.canvasGroup.alpha = 0;
        }
    }
}
