/*
 * Marks a crew slider handle as pressed. A pointer press sets Holding and asks the CrewRefillGroup
 * to clear the other handles, and Holding then stays true until SetHolding(false) is called. Start
 * makes the required Button non-interactable, and the optional pin leg is toggled separately.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class OnCrewHandleClicked : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private CrewRefillGroup crewRefillGroup;
    private Button button;
    [field: SerializeField] public bool Holding { get; private set; }
    [SerializeField] private GameObject pinLeg;

    private void Start()
    {
        Holding = false;
        button = GetComponent<Button>();
        if (button != null)
        {
            button.interactable = false;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Holding = true;
        crewRefillGroup.DisableOtherOnClick(this);
    }

    public void SetHolding(bool hold)
    {
        Holding = hold;
    }

    public void TogglePinLeg(bool enable)
    {
        if (pinLeg)
        {
            pinLeg.SetActive(enable);
        }
    }
}
