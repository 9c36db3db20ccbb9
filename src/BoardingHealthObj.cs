/*
 * Panel that follows one airship and shows its boarding attack and defense scores. Both scores
 * come from the airship's current crew count through BoardingActionManager's calculations. The
 * panel sits at the collider centre plus the offset passed to Init. Text is only rewritten when
 * the value changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class BoardingHealthObj : MonoBehaviour
{
    [Header("Config")]
    [SerializeField] private Color playerColor;
    [SerializeField] private Color enemyColor;

    [Header("Setup")]
    [SerializeField] private UiTransitionComponent uiTransition;
    [SerializeField] private RectTransform rt;
    [SerializeField] private TextMeshProUGUI atkText;
    [SerializeField] private TextMeshProUGUI defText;

    bool isInit = false;
    private RectTransform parentCanvasRt;
    private BoardingActionUI parentUi;

    private Airship airship;
    private Vector3 offset;

    public void Init(RectTransform inParentCanvasRt, BoardingActionUI inParentUi, Airship inAirship, Vector3 inOffset, bool isPlayerShip)
    {
        isInit = true;
        parentCanvasRt = inParentCanvasRt;
        parentUi = inParentUi;
        this.airship = inAirship;

        offset = inOffset;
    }

    public void Display()
    {
        uiTransition.PlayTransitionIn(null, false);

    }

    public void Hide()
    {
        uiTransition.PlayTransitionOut(null, false);
    }

    public void UpdateStatus()
    {
        // The Unity bool conversion also treats a destroyed airship as missing.
        if (!airship)
        {
            return;
        }

        int crewCount = airship.ResourceSystem.GetCurrentCrew();

        // Both scores are floored, so 7.9 shows as 7.
        int dmgScore = Mathf.FloorToInt(BoardingActionManager.BoardingAction.CalculateBoardingDamage(airship, crewCount));
        int defScore = Mathf.FloorToInt(BoardingActionManager.BoardingAction.CalculateBoardingDefend(airship, crewCount));

        string textStr;
        textStr = dmgScore.ToString();
        if (atkText.text != textStr)
        {
            atkText.SetText(textStr);
        }
        textStr = defScore.ToString();
        if (defText.text != textStr)
        {
            defText.SetText(textStr);
        }
    }

    private void Update()
    {
        if (!isInit)
        {
            return;
        }

        if (airship == null)
        {
            return;
        }

        var canvasPos = BaseFloatingText.WorldToCanvasPosition(parentCanvasRt, CameraManager.Inst.MainCamera, airship.MasterCollider.bounds.center + offset);
        rt.anchoredPosition = canvasPos;
    }

}
