/*
 * Shows one of two objects to match a UI toggle's on or off state, through a listener that Awake
 * adds to the toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipInfoTabToggle : MonoBehaviour
{
    [SerializeField]
    private Toggle toggle;
    [SerializeField]
    private GameObject activeObj;
    [SerializeField]
    private GameObject inactiveObj;

    public int tabIndex;

    private void Awake()
    {
        toggle.onValueChanged.AddListener(OnToggle);
    }

    private void OnToggle(bool isOn)
    {
        activeObj.SetActive(isOn);
        inactiveObj.SetActive(!isOn);
    }
}
