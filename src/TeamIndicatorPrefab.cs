/*
 * Places a team marker for an airship on a canvas, clamped within fixed bounds, with an optional
 * status icon. Init picks the ally or enemy sprite by index, forces the status to None so the icon
 * starts hidden, and positions the marker once. Update then repositions it every frame while the
 * ship reference holds. ModifyStatus swaps the icon and also changes the right-hand clamp bound
 * that UpdatePosition uses.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TeamIndicatorPrefab : MonoBehaviour
{
    [SerializeField][Header("Setup")]
    RectTransform rt;
    [SerializeField] Image image;
    [SerializeField] Image statusImage;
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] Sprite[] allySpr;
    [SerializeField] Sprite[] enemySpr;
    [SerializeField] Sprite enemyRetreatSpr;
    [SerializeField] Sprite allyOutOfReachSpr;

    [HideInInspector] public Airship ownerAirship;
    RectTransform parentCanvasRt;

    public enum EStatus
    {
        None,
        EnemyRetreat,
        AllyOutOfReach,
    }

    EStatus currentStatus = EStatus.None;

    [SerializeField] [Header("Debug")] bool isInit;

    public void Init(Airship in_ownerAirship, RectTransform in_parentCanvasRt, bool isAlly,  int index)
    {
        this.ownerAirship = in_ownerAirship;
        this.parentCanvasRt = in_parentCanvasRt;

        this.isInit = true;

        // index must be in range for whichever sprite array is chosen.
        image.sprite = isAlly ? this.allySpr[index] : this.enemySpr[index];
        ModifyStatus(EStatus.None, true);

        UpdatePosition();
    }

    void Update()
    {
        if (this.isInit == false)
        {
            return;
        }
        if(this.ownerAirship == false)
        {
            return;
        }

        UpdatePosition();
    }

    void UpdatePosition()
    {
        Vector3 uiWorldPointShip = this.ownerAirship.transform.position;
        
        // A positive camera-space z means the ship is in front of the camera; otherwise the marker
        // is hidden.
        if (CameraManager.Inst.MainCamera.transform.InverseTransformPoint(uiWorldPointShip).z > 0)
        {
            this.canvasGroup.alpha = 1;

            var targetPositionShip = BaseFloatingText.WorldToCanvasPosition(this.parentCanvasRt, CameraManager.Inst.MainCamera, uiWorldPointShip);     
            // The marker sits 120 canvas units above the ship's projection.
            targetPositionShip.y += 120f;
            var limitY = 120;
            var statusIconOffsetX = currentStatus == EStatus.None ? 0 : 100;
            var systemLimitY = 280; // pvp status on/off offset   
            var systemLimitX = 0;
            // The limits are fixed at ±1920 by ±1080 in anchored units. x stays within
            // -1920..1920, or -1920..1820 while a status icon is shown. y stays within -800..960.
            targetPositionShip.x = Mathf.Clamp(targetPositionShip.x, -1920 + systemLimitX, 1920 - statusIconOffsetX);
            targetPositionShip.y = Mathf.Clamp(targetPositionShip.y, -1080 + systemLimitY, 1080 - limitY);
            rt.anchoredPosition = targetPositionShip;
        }
        else
        {
            this.canvasGroup.alpha = 0;
        }
    }
    
    
    public void ModifyStatus(EStatus status, bool forceSet = false)
    {
        // A repeated status is ignored unless forceSet is true. Init forces it because the field
        // already starts at None.
        if(this.currentStatus == status && forceSet == false)
        {
            return;
        }
        
        this.currentStatus = status;
        switch(this.currentStatus)
        {
            case EStatus.None:
                this.statusImage.sprite = null;
                this.statusImage.gameObject.SetActive(false);
                break;
            case EStatus.EnemyRetreat:
                this.statusImage.sprite = this.enemyRetreatSpr;
                this.statusImage.gameObject.SetActive(true);
                break;
            case EStatus.AllyOutOfReach:
                this.statusImage.sprite = this.allyOutOfReachSpr;
                this.statusImage.gameObject.SetActive(true);
                break;
        }
    }
    
}
